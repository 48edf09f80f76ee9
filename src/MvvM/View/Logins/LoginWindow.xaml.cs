using System;
using System.Windows;

namespace OFD_Prisabex.MvvM.View.Logins
{
    /// <summary>
    /// 登录窗体：shows the WeChat QR code. Success closes it with true; a failure is told and it
    /// stays open; the close button gives false.
    /// </summary>
    public partial class LoginWindow : Window
    {
        public LoginWindow()
        {
            InitializeComponent();
            weChatScanCode.ScanCodeSuccessChange += () => Dispatcher.Invoke(new Action(() =>
            {
                SettingsDefaultHelpBase.IsLogin = true;
                DialogResult = true;
            }));
            weChatScanCode.FailureChange += () => Dispatcher.Invoke(new Action(() =>
            {
                HintWindow hintWindow = new HintWindow(App.mainWindow);
                hintWindow.Owner = this;
                hintWindow.setMessage("登录失败，请重新扫码登录");
                hintWindow.hideCancelButton();
                hintWindow.ShowDialog();
            }));
        }

        private void Button_CloseClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
