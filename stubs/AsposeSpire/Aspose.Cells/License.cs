// Stand-in for Aspose.Cells' License: there is no licence here, so SetLicense always refuses.
using System;

namespace Aspose.Cells
{
    public class License
    {
        /// <summary>
        /// Always throws; the app only logs the refusal and converts without a licence.
        /// </summary>
        public void SetLicense(string licenseName)
        {
            throw new InvalidOperationException("No Aspose.Cells licence is available: " + licenseName);
        }
    }
}
