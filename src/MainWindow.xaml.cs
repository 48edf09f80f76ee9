/*
 * Main application window that hosts the home and convert pages in MainFrame and draws its own
 * title bar, maximize and rounded-corner clip instead of the standard window chrome. The
 * constructor registers the instance with App and with the static Current field, then two Loaded
 * handlers run in subscription order: MainWindow_Loaded first checks the stored session, then the
 * lambda builds the pages. Login and VIP state live in AssemblyInfoHelpBase.UserConfig and
 * SettingsDefaultHelpBase.IsLogin, which BtnLogin_Click, SetLoginUIViewItem and the logout
 * handlers all read and write. Each modal dialog is wrapped in ShowOverlay and HideOverlay so the
 * main window is dimmed while it is open.
 */
using Newtonsoft.Json;
using OFD_Prisabex.MvvM.Models;
using OFD_Prisabex.StaticForm;
using OFD_Prisabex.MvvM.View.Logins;
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace OFD_Prisabex
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Set in the constructor so other code can reach the window, and used as the Owner of the
        /// login dialog in BtnLogin_Click.
        /// </summary>
        public static MainWindow Current;
        private HomePage _homePage;
        private ConvertPage _convertPage;
        /// <summary>
        /// Position and size saved just before the manual maximize; only meaningful while isMaxSize
        /// is true.
        /// </summary>
        private Rect _restoreBounds;
        /// <summary>
        /// Tracks the manual maximize toggle, because Button_Maximize resizes the window to the
        /// work area and never sets WindowState.Maximized.
        /// </summary>
        bool isMaxSize;
        bool IsVIPExpired = false;//记录付费期限是否有效
        public MainWindow()
        {
            InitializeComponent();
            Current = this;

            App.setMainWindow(this);

            App.APoseLisence();

            this.Loaded += MainWindow_Loaded;
            this.Closed += MainWindow_Closed;

            // This handler is added after MainWindow_Loaded, so it runs second; _homePage and
            // _convertPage stay null until it runs, so setOption, setPage and Button_Maximize must
            // not be used before Loaded.
            this.Loaded += (s, e) =>
            {

                _homePage = new HomePage(this);
                _convertPage = new ConvertPage(this);
                _convertPage.setSelectFilePage();
                // updateMaxSize is also called from both branches of Button_Maximize, so the
                // convert page is told about every size change.
                _convertPage.updateMaxSize();
                this.setPage(1);

                // The home page is shown first, so the return button stays hidden until setPage(2)
                // shows it.
                btnReturnHome.Visibility = Visibility.Hidden;

                // ActualWidth and ActualHeight are only valid once the window is loaded, so the
                // first clip is built here.
                this.UpdateBorderClip();
            };
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                //检测OC是否增加史上第一条记录
                if (AssemblyInfoHelpBase.ConfigurationIni.Read_ini("OCPost", "Node") != "1")
                {
                    // The OCPost flag is written only after a post, so when the OC value is blank
                    // nothing is recorded and the check runs again on the next start; once written
                    // as "1" the post is not repeated.
                    if (!string.IsNullOrWhiteSpace(AssemblyInfoHelpBase.ConfigurationIni.Read_ini("OC", "Node")))
                    {
                        //首次运行OC数据需要上传
                        HttpHelper.Post360SEMOcpc();
                        AssemblyInfoHelpBase.ConfigurationIni.Write_ini("OCPost", "1", "Node");
                    }
                }
                //判断是否登录成功了
                if (AssemblyInfoHelpBase.UserConfig != null)
                {
                    // Re-validates the stored credentials; a null result counts as a failed login,
                    // while a result copies isreg and expiretime from it into UserConfig.
                    var loginStateModel = AssemblyInfoHelpBase.GetUserInfo(AssemblyInfoHelpBase.UserConfig.openid, AssemblyInfoHelpBase.UserConfig.username, AssemblyInfoHelpBase.UserConfig.logintype);
                    if (loginStateModel != null)
                    {
                        //登录成功
                        SettingsDefaultHelpBase.IsLogin = true;
                        AssemblyInfoHelpBase.UserConfig.isreg = loginStateModel.isreg;
                        AssemblyInfoHelpBase.UserConfig.expiretime = loginStateModel.expiretime;
                    }
                    else
                    {
                        //登录失败
                        SettingsDefaultHelpBase.IsLogin = false;
                    }
                    // Called for both outcomes; SetLoginUIViewItem changes nothing unless IsLogin
                    // is true, so a failed check leaves the default login UI.
                    SetLoginUIViewItem();
                }
                // A non-blank OpenVipGuid sends BtnLogin_Click down its first branch, which opens
                // the login dialog straight away.
                if (!string.IsNullOrWhiteSpace(SettingsDefaultHelpBase.OpenVipGuid))
                {
                    //检测到用户提交了codekey,则直接点击登录
                    BtnLogin_Click(null, null);
                }

            }
            catch (Exception ex)
            {
                // Any exception in the startup checks is only logged, so the window still opens.
                LogHelpBase.LogException(ex, "error_log");
            }
        }


        private void MainWindow_Closed(object sender, EventArgs e)
        {
        }

        public void UpdateBorderClip( )
        {
            
            // The same radius is used for X and Y, giving circular 10-unit corners.
            double radius = 10;
            // The clip covers the current actual size, so it has to be rebuilt after each size
            // change, as Button_Maximize does.
            WindowBorder.Clip = new RectangleGeometry(
                new Rect(0, 0, this.ActualWidth, this.ActualHeight),
                radius,
                radius
            );
        }

        private void TitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                // A double click toggles maximize; the pressed-button check below still runs for
                // the same click.
                this.Button_Maximize(null, null);
            }

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.Activate();
                // DragMove requires the left button to be down, which is why it sits inside the
                // pressed-state check.
                this.DragMove();
            }
        }

        private void Button_Close(object sender, RoutedEventArgs e)
        {
            var hintWindow = new HintWindow(App.mainWindow);
            hintWindow.setMessage("是否退出客户端?");
            bool? dialogResult = hintWindow.ShowDialog();
            // Only an explicit false cancels; any other result goes on to close.
            if (dialogResult == false)
            {
                return;
            }

            this.Close();
            // Shutdown ends the whole application, not just this window.
            Application.Current.Shutdown();
        }



        private void Button_Maximize(object sender, RoutedEventArgs e)
        {
            if (!isMaxSize)
            {
                _restoreBounds = new Rect(this.Left, this.Top, this.Width, this.Height);
                // WorkArea is the primary screen minus the taskbar; for example on a 1920x1080
                // screen with a 40-unit bottom taskbar the window becomes 0,0,1920,1040.
                Rect workArea = SystemParameters.WorkArea;
                this.Left = workArea.Left;
                this.Top = workArea.Top;
                this.Width = workArea.Width;
                this.Height = workArea.Height;
                isMaxSize = true;
                _convertPage.updateMaxSize();
                UpdateBorderClip();
            }
            else
            {
                // Restores the bounds saved by the previous maximize, so toggling twice returns
                // the window to where it was.
                this.Left = _restoreBounds.Left;
                this.Top = _restoreBounds.Top;
                this.Width = _restoreBounds.Width;
                this.Height = _restoreBounds.Height;
                isMaxSize = false;
                _convertPage.updateMaxSize();
                UpdateBorderClip();
            }

        }

        private void Button_Minimize(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }
        public void setOption(int option)
        {
            // The option is stored before the buttons are refreshed so setOptionButton sees the
            // new value.
            this._convertPage.setSelectedOption(option);
            this._convertPage.setOptionButton();
        }
        public void setPage(int page)
        {
            // Page 1 shows the home page and page 2 the convert page; any other number is ignored
            // and MainFrame keeps its content.
            switch (page)
            {
                case 1:
                    this.MainFrame.Content = this._homePage;
                    break;
                case 2:
                    this.MainFrame.Content = this._convertPage;
                    this.btnReturnHome.Visibility = Visibility.Visible;
                    // Both bars are tinted for the convert page; Button_returnHomePage sets them
                    // back to white.
                    this.dockTitlle.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#F4F7FA"));
                    this.dockBottombar.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#F4F7FA"));
                    break;
            }
        }

        private void Button_returnHomePage(object sender, RoutedEventArgs e)
        {

            // Confirmation is asked only when the convert list holds files; clearAll runs in every
            // case that is not cancelled.
            if (_convertPage.HasFile())
            {
                var hintWindow = new HintWindow(App.mainWindow);
                hintWindow.setMessage("返回首页将清除当前列表，请确认是否返回？");
                bool? dialogResult = hintWindow.ShowDialog();
                if (dialogResult == false)
                {
                    return;
                }
            }
            _convertPage.clearAll();

            this.setPage(1);
            this.btnReturnHome.Visibility = Visibility.Hidden;
            this.dockTitlle.Background = new SolidColorBrush(Color.FromRgb(255, 255, 255));
            this.dockBottombar.Background = new SolidColorBrush(Color.FromRgb(255, 255, 255));
        }


        /// <summary>
        /// Each dialog opened in this window is preceded by ShowOverlay and followed by a matching
        /// HideOverlay.
        /// </summary>
        public void ShowOverlay()
        {
            Overlay.Visibility = Visibility.Visible;
        }
        public void HideOverlay()
        {
            Overlay.Visibility = Visibility.Hidden;
        }
        private void BtnLogin_Click(object sender, RoutedEventArgs e)
        {
            // A pending OpenVipGuid always opens the login dialog, owned by the application's main
            // window, whatever the stored user state.
            if (!string.IsNullOrWhiteSpace(SettingsDefaultHelpBase.OpenVipGuid))
            {
                ShowOverlay();
                var loginWindow = new LoginWindow
                {
                    Owner = Application.Current?.MainWindow,
                };
                loginWindow.ShowDialog();
                SetLoginUIViewItem();
                HideOverlay();
                return;
            }
            // Without a stored user or openid the login dialog is shown; after it closes
            // SetLoginUIViewItem reflects whatever state it left.
            if (AssemblyInfoHelpBase.UserConfig == null || string.IsNullOrWhiteSpace(AssemblyInfoHelpBase.UserConfig.openid))
            {
                ShowOverlay();
                //显示登录窗体
                var loginWindow = new LoginWindow
                {
                    Owner = MainWindow.Current,
                };
                loginWindow.ShowDialog();
                SetLoginUIViewItem();
                HideOverlay();
                return;
            }
            // isreg 0 shows the join-membership wording and isreg 1 the renewal wording; any other
            // value keeps the previous text but the popup still toggles.
            if (AssemblyInfoHelpBase.UserConfig == null || AssemblyInfoHelpBase.UserConfig.isreg == 0)
            {
                tbxPopupTitme.Text = "开通会员尊享特权";
                btnPopupOpenVIP.Content = "开通会员";
            }
            else if (AssemblyInfoHelpBase.UserConfig?.isreg == 1)
            {
                tbxPopupTitme.Text = "会员尊享特权";
                btnPopupOpenVIP.Content = "续费";
            }

            // Toggling means a second click on the button closes the popup.
            popupVipInfo.IsOpen = !popupVipInfo.IsOpen;
        }
        public void SetLoginUIViewItem()
        {
            // Nothing is updated unless a user config exists and the login was confirmed.
            if (AssemblyInfoHelpBase.UserConfig != null && SettingsDefaultHelpBase.IsLogin)
            {
                //获取用户等级
                UserConfingModel userInfo = AssemblyInfoHelpBase.UserConfig;
                TbkUserName.Text = AssemblyInfoHelpBase.UserConfig.username;
                if (!string.IsNullOrWhiteSpace(SettingsDefaultHelpBase.OpenVipGuid))
                {
                    // With a pending OpenVipGuid the button shows at most five characters, so
                    // "abcdefgh" becomes "abcde" and "abc" stays as is.
                    if (!string.IsNullOrWhiteSpace(AssemblyInfoHelpBase.UserConfig.username) && AssemblyInfoHelpBase.UserConfig.username.Length > 5)
                    {
                        BtnLogin.Content = AssemblyInfoHelpBase.UserConfig.username.Substring(0, 5);
                    }
                    else
                    {
                        BtnLogin.Content = AssemblyInfoHelpBase.UserConfig.username;
                    }
                }
                else
                {
                    BtnLogin.Content = AssemblyInfoHelpBase.UserConfig.username;
                }
                //判断用户是否已经是VIP用户或者潜力用户
                if (userInfo.isreg == 1)
                {
                    this.RunVipService.Text = "已开通";
                    this.RunVipMaturityTime.Text = userInfo.expiretime?.ToString() ?? "未购买";
                    this.BtnOpenVipVis.Visibility = Visibility.Hidden;
                    // FindResource throws if the key is missing, and the as cast yields null if
                    // the resource is not a Brush.
                    this.RunVipMaturityTime.Foreground = Application.Current.FindResource("VipBrush6") as Brush;
                }
                else
                {
                    this.RunVipService.Text = "未开通";
                    this.RunVipMaturityTime.Text = "无";
                    this.BtnOpenVipVis.Visibility = Visibility.Visible;
                    this.RunVipMaturityTime.Foreground = Application.Current.FindResource("Primary_TextBrush") as Brush;
                }
                //获取头像
                if (userInfo.logintype == "2")
                {
                    try
                    {
                        var headPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), AssemblyInfoHelpBase.LocalData, "LogoAvatar", userInfo.openid + ".png");
                        if (FileHelperBase.FileExists(headPath))
                        {
                            LoginImagePath.Source = new BitmapImage(new Uri(headPath));
                        }
                        else
                        {
                            LoginImagePath.Source = new BitmapImage(new Uri("pack://application:,,,/Images/UserHead.png", UriKind.RelativeOrAbsolute));
                        }
                    }
                    catch
                    {
                        LoginImagePath.Source = new BitmapImage(new Uri("pack://application:,,,/Images/UserHead.png", UriKind.RelativeOrAbsolute));
                    }
                }
                else
                {
                    LoginImagePath.Source = new BitmapImage(new Uri("pack://application:,,,/Images/UserHead.png", UriKind.RelativeOrAbsolute));
                }
                TbkUserOpenId.Text = userInfo.openid;
                // Tag carries the avatar image source here, while OutLogin puts a pack URI string
                // into it instead.
                BtnLogin.Tag = LoginImagePath.Source;
                if (userInfo.expiretime != null)
                {
                    // The server check runs only when expiretime is set and its string form parses
                    // as a date.
                    if (DateTime.TryParse(userInfo.expiretime?.ToString(), out DateTime date1))
                    {
                        var overTime = HttpHelper.GetExpireDate(userInfo.openid, AssemblyInfoHelpBase.Ptype);
                        // ToLower makes the comparison case-insensitive, so any answer other than
                        // the pdf360_null marker is passed to VIPExpiredWindow as the text to
                        // show.
                        if (overTime.ToLower() != "pdf360_null")
                        {
                            IsVIPExpired = true;
                            ShowOverlay();
                            //设置已过期
                            var VIPO = new VIPExpiredWindow(overTime);
                            bool? dialogResult = VIPO.ShowDialog();
                            // On true the purchase window's Closed handler hides the overlay, so
                            // the method returns before the HideOverlay below.
                            if (dialogResult == true)
                            {
                                //弹窗不管
                                OpenVIPWindow openVIPWindow = new OpenVIPWindow();
                                openVIPWindow.Closed += (s, e) =>
                                {
                                    this.HideOverlay();
                                };
                                openVIPWindow.ShowDialog();
                                return;
                            }
                            HideOverlay();
                        }
                    }
                }
            }
        }

        private void Button_OpenVipVisClick(object sender, RoutedEventArgs e)
        {
            if (!SettingsDefaultHelpBase.IsLogin)
            {
                this.ShowOverlay();
                //显示登录窗体
                var loginWindow = new LoginWindow
                {
                    Owner = App.mainWindow,
                };
                loginWindow.ShowDialog();
                SetLoginUIViewItem();
                HideOverlay();

            }
            // Checked again because the user may close the login dialog without logging in.
            if (!SettingsDefaultHelpBase.IsLogin)
            {
                HideOverlay();
                return;
            }

            try
            {
                // Any exception from the purchase window is swallowed.
                ShowOverlay();
                OpenVIPWindow openVIPWindow = new OpenVIPWindow();
                openVIPWindow.ShowDialog();
                HideOverlay();
            }
            catch
            {

            }
        }

        private void btnOutLogin_Click(object sender, RoutedEventArgs e)
        {
            // Stores an encrypted JSON config with empty user fields, keeping only the previous
            // logintype, then OutLogin clears the in-memory state.
            UserConfigHelperBase.SetUserData(EncryptionHelperBase.Encrypt(JsonConvert.SerializeObject(new UserConfingModel()
            {
                username = string.Empty,
                logintype = AssemblyInfoHelpBase.UserConfig?.logintype,
                openid = string.Empty,
                code = string.Empty,
                isreg = 0,
                expiretime = null
            })));
            OutLogin();
            //退出登录
            popupVipInfo.IsOpen = false;
        }
        private void OutLogin()
        {
            // Clearing UserConfig and IsLogin makes the next BtnLogin_Click open the login dialog.
            AssemblyInfoHelpBase.UserConfig = null;
            SettingsDefaultHelpBase.IsLogin = false;
            BtnLogin.Content = "登录";
            BtnLogin.Tag = "pack://application:,,,/Images/NotLogin.png";
            this.BtnOpenVipVis.Visibility = Visibility.Visible;
        }
        private void btnCopyText_Click(object sender, RoutedEventArgs e)
        {
            //复制OpenVIPG_uid到粘贴板
            string code = SettingsDefaultHelpBase.OpenVipGuid;// 你想要复制到剪切板的文本
            // Clipboard access can fail, for instance while another process holds it, so failures
            // are logged instead of shown.
            try
            {
                // 将文本存储在剪切板中
                System.Windows.Clipboard.SetDataObject(code);
                HintWindow hintWindow = new HintWindow(this);
                hintWindow.setMessage("已复制到粘贴板,可在其它地方直接粘贴使用");
                hintWindow.ShowDialog();        
            }
            catch (Exception ex)
            {
                App.LogException(ex);
            }
        }


        private void BtnAuthority_Click(object sender, RoutedEventArgs e)
        {
            // Opens the configured official website address through LinkHelperBase.
            LinkHelperBase.OpenLink(AssemblyInfoHelpBase.OfficialWebsite);
        }


        private void btnAI_MouseEnter(object sender, MouseEventArgs e)
        {
            // The AI popup is open only while the pointer is over the button; MouseLeave closes
            // it.
            PopupAI.IsOpen = true;
        }

        private void btnAI_MouseLeave(object sender, MouseEventArgs e)
        {
            PopupAI.IsOpen = false;
        }
    }
}
