/*
 * Shows a progress window owned by the main window, which covers the main window with its overlay
 * while a conversion runs. Callers get the IProgress<int> from GetProgress to move the progress
 * bar. They then call setSuccess to swap the bar for the success state and the button that opens
 * the output location. Both closing buttons remove the overlay before the window closes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Media;

namespace OFD_Prisabex
{
    /// <summary>
    /// SuccessWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SuccessWindow : Window
    {
        private MainWindow m_MainWindow;
        private IProgress<int> m_Progress;
        private string m_OutputPath;

        /// <summary>
        /// The output-location button stays hidden until setSuccess. The outputPath may name either
        /// a directory or a file.
        /// </summary>
        public SuccessWindow(MainWindow mainWindow, string outputPath)
        {
            InitializeComponent();
            m_MainWindow = mainWindow;
            Owner = mainWindow;
            Loaded += OnLoaded;
            m_Progress = new Progress<int>(value =>
            {
                progressBar.Value = value;
            });
            btnOutputDir.Visibility = Visibility.Collapsed;
            m_OutputPath = outputPath;
            m_MainWindow.ShowOverlay();
        }

        public IProgress<int> GetProgress()
        {
            return m_Progress;
        }

        public void setSuccess()
        {
            hintMessage.Text = "转换完成";
            m_Progress.Report(100);
            dockProgress.Visibility = Visibility.Collapsed;
            btnOutputDir.Visibility = Visibility.Visible;
            bdrSuccess.Visibility = Visibility.Visible;
            success.Visibility = Visibility.Visible;
            btnClose.Visibility = Visibility.Visible;
            m_MainWindow.HideOverlay();
        }

        /// <summary>
        /// Clips the border to a rounded rectangle with radius 10, sized to the window when it
        /// loads. The clip is set only here, so it does not follow any later resize.
        /// </summary>
        void OnLoaded(object sender, RoutedEventArgs e)
        {
            var cornerRadius = 10.0;
            WindowBorder.Clip = new RectangleGeometry(
                new Rect(0, 0, ActualWidth, ActualHeight), cornerRadius, cornerRadius
            );
            m_MainWindow.ShowOverlay();
        }

        private void Button_Close(object sender, RoutedEventArgs e)
        {
            m_MainWindow.HideOverlay();
            Close();
        }

        /// <summary>
        /// A directory opens in Explorer directly. For a file, Explorer opens its folder with the
        /// file selected, and the path is quoted so spaces survive. If neither exists, the window
        /// just closes.
        /// </summary>
        private void Button_OutputDirClick(object sender, RoutedEventArgs e)
        {
            string outputPath = m_OutputPath;
            if (Directory.Exists(outputPath))
            {
                Process.Start("explorer.exe", outputPath);
            }
            else if (File.Exists(outputPath))
            {
                Process.Start("explorer.exe", "/select,\"" + outputPath + "\"");
            }
            m_MainWindow.HideOverlay();
            Close();
        }
    }
}
