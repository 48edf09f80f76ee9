using System.Windows;
using System.Windows.Media;

namespace OFD_Prisabex.StaticForm
{
    /// <summary>
    /// 开通会员：payment is made on the product's site. The app sets no membership; that comes
    /// only from the server's reply at sign-in.
    /// </summary>
    public partial class OpenVIPWindow : Window
    {
        public OpenVIPWindow()
        {
            InitializeComponent();
            Owner = App.mainWindow;
            Loaded += (s, e) => WindowBorder.Clip = new RectangleGeometry(new Rect(0, 0, ActualWidth, ActualHeight), 10, 10);
            txtUserId.Text = "用户ID：" + AssemblyInfoHelpBase.UserConfig?.openid;
        }

        private void Button_OpenVipClick(object sender, RoutedEventArgs e)
        {
            LinkHelperBase.OpenLink(AssemblyInfoHelpBase.OfficialWebsite);
        }

        private void Button_CloseClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
