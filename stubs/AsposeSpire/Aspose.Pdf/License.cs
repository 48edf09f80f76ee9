// Stand-in for Aspose.Pdf's License: there is no licence here, so SetLicense always refuses.
using System;

namespace Aspose.Pdf
{
    public class License
    {
        public void SetLicense(string path)
        {
            throw new InvalidOperationException("No Aspose.Pdf licence is available; " + path + " was not applied.");
        }
    }
}
