// Stand-in for Aspose.Words' License: there is no licence here, so SetLicense always refuses.
using System;

namespace Aspose.Words
{
    public class License
    {
        /// <summary>
        /// Always throws; the app only logs the refusal and converts without a licence.
        /// </summary>
        public void SetLicense(string licenseName)
        {
            throw new InvalidOperationException("No Aspose.Words licence is available: " + licenseName);
        }
    }
}
