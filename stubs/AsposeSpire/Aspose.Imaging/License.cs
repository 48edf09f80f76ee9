// Stand-in for Aspose.Imaging's License: there is no licence here, so SetLicense always refuses.
using System;

namespace Aspose.Imaging
{
    public class License
    {
        /// <summary>
        /// Always throws; the app only logs the refusal and converts without a licence.
        /// </summary>
        public void SetLicense(string licenseName)
        {
            throw new InvalidOperationException("No Aspose.Imaging licence is available: " + licenseName);
        }
    }
}
