using System.Windows;
using System.Windows.Media;

namespace OFD_Prisabex.StaticForm
{
    /// <summary>
    /// 非会员转换提示：shown before each batch. Continue gives true, close gives false.
    /// </summary>
    public partial class NoVIPWindow : Window
    {
        public NoVIPWindow(int convertCount)
        {
            InitializeComponent();
            Owner = App.mainWindow;
            Loaded += (s, e) => WindowBorder.Clip = new RectangleGeometry(new Rect(0, 0, ActualWidth, ActualHeight), 10, 10);
            if (convertCount >= 5)
            {
                // Nothing is left to use, so there is no way on and ShowDialog ends false.
                txtMessage.Text = "免费转换次数(5次)已用完，开通会员后可继续转换";
                btnContinue.Visibility = Visibility.Collapsed;
            }
            else
            {
                txtMessage.Text = $"非会员仅转换文件的前3页，免费转换次数已使用 {convertCount}/5 次";
            }
        }

        private void Button_ContinueClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void Button_CloseClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
