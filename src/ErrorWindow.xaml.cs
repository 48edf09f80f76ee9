/*
 * Lists failed files, each group under a red reason line. Callers create the window, call
 * AddErrorItem once per group and then show it. The window is owned by the main window and hides
 * that window's overlay when it closes, so an overlay shown through ShowOverlay is removed by the
 * close.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace OFD_Prisabex
{
    /// <summary>
    /// ErrorWindow.xaml 的交互逻辑：lists groups of files, each under its reason.
    /// </summary>
    public partial class ErrorWindow : Window
    {
        private MainWindow m_MainWindow;

        /// <summary>
        /// Shows nothing by itself; closing the window hides the main window's overlay.
        /// </summary>
        public ErrorWindow(MainWindow mainWindow)
        {
            InitializeComponent();
            m_MainWindow = mainWindow;
            Owner = mainWindow;
            // Clips the border to the window's size with 10-pixel round corners, once the size is
            // known after loading.
            Loaded += (s, e) => WindowBorder.Clip = new RectangleGeometry(new Rect(0, 0, ActualWidth, ActualHeight), 10, 10);
            Closed += (s, e) => m_MainWindow.HideOverlay();
        }

        /// <summary>
        /// 添加一组错误：原因在上，文件路径在下
        /// </summary>
        public void AddErrorItem(string reason, List<string> files)
        {
            panelErrorItems.Children.Add(new TextBlock
            {
                Text = reason,
                FontSize = 14,
                Foreground = Brushes.Red,
                Margin = new Thickness(0, 6, 0, 4)
            });
            foreach (string file in files)
            {
                // Each path is indented, cut with an ellipsis when too long, and shown in full as
                // a tooltip.
                panelErrorItems.Children.Add(new TextBlock
                {
                    Text = file,
                    ToolTip = file,
                    TextTrimming = TextTrimming.CharacterEllipsis,
                    Margin = new Thickness(10, 0, 0, 2)
                });
            }
        }

        public void ShowOverlay()
        {
            m_MainWindow.ShowOverlay();
        }

        private void Button_CloseClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
