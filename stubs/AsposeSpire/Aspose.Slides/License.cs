// Stand-in for Aspose.Slides' License: there is no licence here, so SetLicense always refuses.
using System;

namespace Aspose.Slides
{
    public class License
    {
        /// <summary>
        /// Always throws; the app only logs the refusal and converts without a licence.
        /// </summary>
        public void SetLicense(string licenseName)
        {
            throw new InvalidOperationException("No Aspose.Slides licence is available: " + licenseName);
        }
    }
}
