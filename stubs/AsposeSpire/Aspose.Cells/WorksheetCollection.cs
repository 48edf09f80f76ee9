// Stand-in for Aspose.Cells' WorksheetCollection: the workbook's sheets, of which the app reads
// only the count.
using System.Collections.Generic;

namespace Aspose.Cells
{
    public class WorksheetCollection
    {
        // Each sheet's name and its rows of cell text.
        internal List<(string Name, List<List<string>> Rows)> Sheets { get; } = new List<(string Name, List<List<string>> Rows)>();

        public int Count
        {
            get { return Sheets.Count; }
        }
    }
}
