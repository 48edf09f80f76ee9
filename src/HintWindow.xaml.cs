/*
 * Modal hint dialog tied to the main window: callers set the message, optionally collapse the
 * cancel button, and read DialogResult after it closes. Each button sets that result, hides the
 * main window's overlay and closes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace OFD_Prisabex
{
    /// <summary>
    /// HintWindow.xaml 的交互逻辑
    /// </summary>
    public partial class HintWindow : Window
    {
        public MainWindow m_MainWindow;

        public HintWindow(MainWindow mainWindow)
        {
            InitializeComponent();
            this.m_MainWindow = mainWindow;
            this.Owner = mainWindow;
            // ActualWidth and ActualHeight are zero until layout, so the rounded clip waits for
            // Loaded.
            Loaded += OnLoaded;
        }

        void OnLoaded(object sender, RoutedEventArgs e)
        {
            double cornerRadius = 10.0;
            this.WindowBorder.Clip = new RectangleGeometry(new Rect(0.0, 0.0, this.ActualWidth, this.ActualHeight), cornerRadius, cornerRadius);
        }

        public void setMessage(string text)
        {
            this.txtHintMessage.Text = text;
        }

        public void hideCancelButton()
        {
            // Collapsed, unlike Hidden, also frees the button's layout space.
            this.btnCancel.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void Button_CancelClick(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult needs a window opened with ShowDialog.
            this.DialogResult = false;
            this.m_MainWindow.HideOverlay();
            this.Close();
        }

        private void Button_SureClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.m_MainWindow.HideOverlay();
            this.Close();
        }
    }
}
