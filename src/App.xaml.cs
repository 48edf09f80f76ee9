using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;

namespace OFD_Prisabex
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Set by MainWindow's constructor; dialogs use it as their owner.
        /// </summary>
        public static MainWindow mainWindow;

        public static void setMainWindow(MainWindow window)
        {
            mainWindow = window;
        }

        /// <summary>
        /// Called from conversion tasks too, so it only writes the error log.
        /// </summary>
        public static void LogException(Exception ex)
        {
            LogHelpBase.LogException(ex, "error_log");
        }

        /// <summary>
        /// A modal hint with no cancel button, shown on the UI thread; a worker thread waits
        /// until it is closed.
        /// </summary>
        public static void hint(string message)
        {
            Current.Dispatcher.Invoke(new Action(() =>
            {
                HintWindow hintWindow = new HintWindow(mainWindow);
                hintWindow.setMessage(message);
                hintWindow.hideCancelButton();
                hintWindow.ShowDialog();
            }));
        }

        /// <summary>
        /// The number that ends a control's name: "bdrOption3" gives 3. A name without one gives
        /// -1, which selects no option.
        /// </summary>
        public static int ExtractNumberFromButtonName(string name)
        {
            Match match = Regex.Match(name, @"\d+$");
            return match.Success ? int.Parse(match.Value) : -1;
        }

        /// <summary>
        /// 设置Aspose授权。No licence file ships, so each library refuses; the refusal is only
        /// logged and conversion goes on.
        /// </summary>
        public static void APoseLisence()
        {
            string licensePath = Path.Combine(AssemblyInfoHelpBase.BaseDirectory, "Aspose.Total.lic");
            Action[] setLicenses =
            {
                () => new Aspose.Pdf.License().SetLicense(licensePath),
                () => new Aspose.Words.License().SetLicense(licensePath),
                () => new Aspose.Cells.License().SetLicense(licensePath),
                () => new Aspose.Slides.License().SetLicense(licensePath),
                () => new Aspose.Imaging.License().SetLicense(licensePath),
            };
            foreach (Action setLicense in setLicenses)
            {
                try
                {
                    setLicense();
                }
                catch (Exception ex)
                {
                    LogException(ex);
                }
            }
        }
    }
}
