/*
 * A modal notice owned by the main window that shows the text it is given and reports the user's
 * choice through DialogResult, which ShowDialog returns.
 */
using System.Windows;
using System.Windows.Media;

namespace OFD_Prisabex.StaticForm
{
    /// <summary>
    /// 会员到期提示，with the server's text. Renew gives true, close gives false.
    /// </summary>
    public partial class VIPExpiredWindow : Window
    {
        public VIPExpiredWindow(string overTime)
        {
            InitializeComponent();
            Owner = App.mainWindow;
            // Rounded 10-pixel corners, clipped once the window has its size.
            Loaded += (s, e) => WindowBorder.Clip = new RectangleGeometry(new Rect(0, 0, ActualWidth, ActualHeight), 10, 10);
            txtOverTime.Text = overTime;
        }

        private void Button_RenewClick(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult also closes the dialog.
            DialogResult = true;
        }

        private void Button_CloseClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
