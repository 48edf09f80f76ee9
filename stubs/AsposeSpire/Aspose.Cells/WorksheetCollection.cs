// Stand-in for Aspose.Cells' WorksheetCollection: the workbook's sheets, read when it is saved.
using System.Collections.Generic;

namespace Aspose.Cells
{
    public class WorksheetCollection
    {
        // Each sheet's name and its rows of cell text.
        internal List<(string Name, List<List<string>> Rows)> Sheets { get; } = new List<(string Name, List<List<string>> Rows)>();
    }
}
