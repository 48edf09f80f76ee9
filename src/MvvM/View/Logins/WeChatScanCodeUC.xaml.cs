/*
 * Runs WeChat QR-code login inside a WPF control through two hosted Gecko browsers. The
 * constructor starts the Gecko runtime, sets up the browsers and copies a certificate database
 * into the Gecko profile. On Loaded, CreateQR sends the first browser to the QR login page with a
 * fresh random state. That browser's handler reads the QR image link and shows it in the second,
 * hosted browser. When a load reaches the redirect URI, HandleWeChatCallback checks the state,
 * trades the code for a token and profile, registers with the users service, stores an encrypted
 * config and raises the success or failure event. The shared fields state, src and IsScanCode link
 * these steps.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Security.Cryptography;
using Newtonsoft.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Microsoft.Win32;
using OFD_Prisabex.MvvM.Models;
using Gecko;
using System.Windows.Forms.Integration;
using System.Text.RegularExpressions;

namespace OFD_Prisabex.MvvM.View.Logins
{
    public partial class WeChatScanCodeUC : UserControl
    {
        /// <summary>
        /// Sent both in the QR login request and in the code-for-token exchange, so the two
        /// requests use the same app.
        /// </summary>
        private const string AppID = "YOUR_WECHAT_APP_ID";

        private const string AppSecret = "YOUR_WECHAT_APP_SECRET";

        /// <summary>
        /// Both DocumentCompleted handlers test each loaded URL against this prefix to detect the
        /// callback, and CreateQR sends it escaped as redirect_uri.
        /// </summary>
        private const string RedirectUri = "http://www.converter-service.example/pdfweixin/index.html";

        /// <summary>
        /// 登录成功后
        /// </summary>
        public event ScanCodeSuccessEventHandler ScanCodeSuccessChange;

        /// <summary>
        /// 登录失败后
        /// </summary>
        public event FailureEventHandler FailureChange;

        /// <summary>
        /// Set fresh for each QR by CreateQR, and HandleWeChatCallback rejects a callback whose
        /// state is not an exact ordinal match or when this is still null or empty.
        /// </summary>
        private string state;
        /// <summary>
        /// 是否已经扫码
        /// </summary>
        private bool IsScanCode = false;

        /// <summary>
        /// Whether browser_wxcode's DocumentCompleted handler has been added; Loaded runs again
        /// each time the control is shown, and one handler is kept.
        /// </summary>
        private bool IsDocumentCompletedAdded = false;

        /// <summary>
        /// The Gecko runtime is loaded from the xulrunner subfolder of this directory.
        /// </summary>
        private readonly string app_dir = System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);

        /// <summary>
        /// Loads the QR login page, and its handler pulls the QR image link from it and watches for
        /// the redirect.
        /// </summary>
        private GeckoWebBrowser browser_wxcode;

        /// <summary>
        /// Shows only the QR image and is the browser placed in windowsFormsHost.
        /// </summary>
        private GeckoWebBrowser browser_wxcode2;

        public WeChatScanCodeUC()
        {
            InitializeComponent();

            // Xpcom has to be initialized before the GeckoWebBrowser instances below are created.
            Xpcom.Initialize(System.IO.Path.Combine(app_dir, "xulrunner"));

            browser_wxcode = new GeckoWebBrowser()
            {
                Dock = System.Windows.Forms.DockStyle.Fill,
                Name = "browser_wxcode",
            };
            browser_wxcode2 = new GeckoWebBrowser()
            {
                Dock = System.Windows.Forms.DockStyle.Fill,
            };
            // Once the QR page has a Document, each img is forced to 200x188 and the loading grid
            // gives way to the browser host. A completed load without a Document is instead
            // checked for the redirect.
            browser_wxcode2.DocumentCompleted += (s,e)=>
            {
                if (browser_wxcode2.Document != null)
                {
                    GeckoElementCollection imgs = browser_wxcode2.Document.GetElementsByTagName("img");
                    foreach (GeckoHtmlElement img in imgs)
                    {
                        img.Style.SetPropertyValue("width", "200px");
                        img.Style.SetPropertyValue("height", "188px");
                    }
                    windowsFormsHost.Visibility = Visibility.Visible;
                    gridLoading.Visibility = Visibility.Collapsed;
                }
                else
                {
                    if (e.Uri.ToString().StartsWith(RedirectUri))
                    {
                        IsScanCode = true;
                        HandleWeChatCallback(e.Uri.ToString());
                    }
                }
            };

            // Gecko browsers are WinForms controls, so they sit in a WinForms panel that becomes
            // the child of the WPF host.
            System.Windows.Forms.Panel panel = new System.Windows.Forms.Panel();
            panel.Controls.Add(browser_wxcode2);

            // Builds the target path of the certificate database inside Gecko's default profile
            // under local app data.
            string localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            string profileCertFile = @"Geckofx\DefaultProfile\cert8.db";
            string profileCertPath = System.IO.Path.Combine(localAppData, profileCertFile);
            string bundledCertPath = AssemblyInfoHelpBase.BaseDirectory;
            bundledCertPath = System.IO.Path.Combine(bundledCertPath, "cert8.db");
            // The exists check chooses the overwriting form of File.Copy, because the plain form
            // throws IOException when the target exists. Both forms throw if the profile folder is
            // missing.
            if (System.IO.File.Exists(profileCertPath))
            {
                System.IO.File.Copy(bundledCertPath, profileCertPath, true);
            }
            else
            {
                System.IO.File.Copy(bundledCertPath, profileCertPath);
            }
            windowsFormsHost.Child = panel;
            // The loading grid stays up until browser_wxcode2 finishes loading the QR image.
            gridLoading.Visibility = Visibility.Visible;
            this.Loaded += WeChatScanCodeUC_Loaded;
        }

        /// <summary>
        /// A new QR is made when none has been read yet (src empty) or the last one was scanned.
        /// Otherwise, when the control is shown again, the QR already on screen is kept.
        /// </summary>
        private void WeChatScanCodeUC_Loaded(object sender, RoutedEventArgs e)
        {
            if (IsScanCode || string.IsNullOrEmpty(src))
            {
                CreateQR();
            }

            if (IsDocumentCompletedAdded)
            {
                return;
            }
            IsDocumentCompletedAdded = true;
            // Runs on every completed load of the login page. While src is empty it looks for the
            // QR image, and once src is set it only checks for the redirect.
            browser_wxcode.DocumentCompleted += (s,eg) =>
            {
                try
                {
                    if (string.IsNullOrWhiteSpace(src))
                    {
                        // Only the first image on the page is taken as the QR code, and its
                        // relative src is prefixed with the WeChat open-platform host.
                        if (browser_wxcode.Document != null && browser_wxcode.Document.Images.Length > 0)
                        {
                            var imageHtml = browser_wxcode.Document.Images[0].OuterHtml;
                            if (!string.IsNullOrEmpty(imageHtml))
                            {
                                string[] imageUrls = GetHtmlImageUrlList(imageHtml);
                                if (imageUrls != null && imageUrls.Length > 0)
                                {
                                    //获取链接二维码
                                    src = "https://open.weixin.qq.com" + imageUrls[0];
                                    //显示二维码图片
                                    browser_wxcode2.Navigate(src);
                                }
                            }
                        }
                    }
                    else
                    {
                        if (eg.Uri.ToString().StartsWith(RedirectUri))
                        {
                            IsScanCode = true;
                            HandleWeChatCallback(eg.Uri.ToString());
                        }
                    }
                }
                catch (Exception)
                {
                    // Any exception in this handler, including ones from the full login chain in
                    // HandleWeChatCallback, becomes a warning box shown through the application
                    // dispatcher.
                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        System.Windows.MessageBox.Show("网络异常", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }));
                }
            };
        }

        /// <summary>
        /// Starts a fresh attempt with a new 32-hex-digit state (Guid format N) and a cleared src.
        /// It then points the first browser at the QR connect page, and that browser's
        /// DocumentCompleted handler carries the flow on.
        /// </summary>
        private void CreateQR()
        {
            state = Guid.NewGuid().ToString("N");
            // The QR code of the new state is read again from the page that loads.
            src = "";
            string uri = $"https://open.weixin.qq.com/connect/qrconnect?appid={AppID}&redirect_uri={Uri.EscapeDataString(RedirectUri)}&response_type=code&scope=snsapi_login&state={state}#wechat_redirect";
            try
            {
                browser_wxcode.Navigate(uri);
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// URL of the QR image now shown. Empty means none has been read, which makes Loaded create
        /// a QR and the login-page handler search for one.
        /// </summary>
        private string src = "";

        //接口：access_token
        private void HandleWeChatCallback(string url)
        {
            Uri u = new Uri(url);
            var query = HttpUtility.ParseQueryString(u.Query);
            string code = query.Get("code");
            string returnedState = query.Get("state");
            // The state is checked before anything else, so a missing, stale or foreign state
            // raises FailureChange before the code is redeemed.
            if (string.IsNullOrEmpty(state) || !string.Equals(returnedState, state, StringComparison.Ordinal))
            {
                FailureChange?.Invoke();
                return;
            }
            if (!string.IsNullOrEmpty(code))
            {
                // Redeems the one-time code for an access token and openid. Only code is escaped,
                // and the other values are inserted as they are.
                string tokenReply = HttpHelper.Get($"https://api.weixin.qq.com/sns/oauth2/access_token?appid={AppID}&secret={AppSecret}&code={Uri.EscapeDataString(code)}&grant_type=authorization_code", null);
                if (!string.IsNullOrEmpty(tokenReply))
                {
                    OAuth_Token token = JsonConvert.DeserializeObject<OAuth_Token>(tokenReply);
                    // A token reply without an openid counts as failure, so the profile request is
                    // skipped.
                    if (string.IsNullOrWhiteSpace(token.openid))
                    {
                        FailureChange?.Invoke();
                        return;
                    }
                    // The profile request reuses the access token and openid from the reply just
                    // parsed.
                    string userInfoReply = HttpHelper.Get($"https://api.weixin.qq.com/sns/userinfo?access_token={token.access_token}&openid={token.openid}", null);
                    if (!string.IsNullOrEmpty(userInfoReply))
                    {
                        OAuth_UserInfo userInfo = JsonConvert.DeserializeObject<OAuth_UserInfo>(userInfoReply);
                        string deviceCode = AssemblyInfoHelpBase.DeviceCode;
                        // This form goes to the users service. logintype 2 marks a WeChat login,
                        // matching the note on UserConfingModel.
                        var form = new Dictionary<string, string>
                        {
                            { "openid", userInfo.openid },
                            { "code", deviceCode },
                            { "username", userInfo.nickname },
                            { "logintype", "2" },
                            { "key", "YOUR_USERS_API_KEY"},
                            { "by", "15"},
                            { "ptype", AssemblyInfoHelpBase.Ptype},
                        };
                        //存在传入openid【判断是否注册过】
                        if (!string.IsNullOrWhiteSpace(SettingsDefaultHelpBase.OpenVipGuid))
                        {
                            // When an OpenVipGuid is saved, the first users call goes out under
                            // that id instead of the WeChat openid.
                            form["openid"] = SettingsDefaultHelpBase.OpenVipGuid;
                        }
                        var body = HttpHelper.ToFormUrlEncodedString(form);
                        var usersReply = HttpHelper.PostFormUrlEncoded("http://www.converter-service.example/newproject/users.ashx", body);

                        // An empty reply deserializes to null, which the null test catches, and
                        // 200 is the only result value taken as success.
                        LoginStateModel loginState = JsonConvert.DeserializeObject<LoginStateModel>(usersReply);
                        if (loginState != null && loginState.result == 200)
                        {
                            UserConfingModel config = new UserConfingModel()
                            {
                                username = userInfo.nickname,
                                logintype = "2",
                                openid = userInfo.openid,
                                code = deviceCode,
                                isreg = loginState.isreg,
                                expiretime = loginState.expiretime
                            };

                            //存在传入openid【判断是否注册过】 更新openid
                            if (!string.IsNullOrWhiteSpace(SettingsDefaultHelpBase.OpenVipGuid))
                            {
                                // When an old id was saved, the account is moved to the WeChat
                                // openid and the saved id is cleared in storage and in memory. The
                                // users call is then repeated under the new openid, and config is
                                // rebuilt from that second reply. Clearing first means a later
                                // login takes the plain path.
                                string loginUidBody = HttpHelper.ToFormUrlEncodedString(new Dictionary<string, string>
                                {
                                  { "key","YOUR_LOGIN_UID_API_KEY"},
                                  { "newUserid",userInfo.openid},
                                  { "oldUserid",SettingsDefaultHelpBase.OpenVipGuid},
                                  { "ptype",AssemblyInfoHelpBase.Ptype},
                                  { "username",userInfo.nickname}
                                });
                                HttpHelper.PostFormUrlEncoded("http://www.converter-service.example/newproject/loginuid.ashx", loginUidBody);
                                OpenVipGuidHelperBase.SetOpenVipGuidData(string.Empty);
                                SettingsDefaultHelpBase.OpenVipGuid = string.Empty;
                                form["openid"] = userInfo.openid;
                                var newBody = HttpHelper.ToFormUrlEncodedString(form);
                                var newUsersReply = HttpHelper.PostFormUrlEncoded("http://www.converter-service.example/newproject/users.ashx", newBody);
                                LoginStateModel newLoginState = JsonConvert.DeserializeObject<LoginStateModel>(newUsersReply);

                                config = new UserConfingModel()
                                {
                                    username = userInfo.nickname,
                                    logintype = "2",
                                    openid = userInfo.openid,
                                    code = deviceCode,
                                    isreg = newLoginState.isreg,
                                    expiretime = newLoginState.expiretime,
                                };
                            }

                            // The config is saved encrypted and set as the in-memory login state
                            // before ScanCodeSuccessChange fires, so handlers already see the new
                            // UserConfig.
                            var json = JsonConvert.SerializeObject(config);
                            string encrypted = EncryptionHelperBase.Encrypt(json);
                            UserConfigHelperBase.SetUserData(encrypted);
                            //记录登录状态
                            AssemblyInfoHelpBase.UserConfig = config;
                            ScanCodeSuccessChange?.Invoke();
                        }
                        else
                        {
                            FailureChange?.Invoke();
                        }
                    }
                    else
                    {
                        FailureChange?.Invoke();
                    }
                }
                else
                {
                    FailureChange?.Invoke();
                }
            }
            else
            {
                FailureChange?.Invoke();
            }
        }

        ///<summary> 
        ///获取html中所有图片URL的列表(不发起图片GET请求) 
        ///</summary>
        ///<param name="htmlText">给定的html文本</param>
        ///<returns>html图片链接的URL列表</returns>
        public static string[] GetHtmlImageUrlList(string htmlText)
        {
            // Returns one entry per matching img tag in document order, or null if matching
            // throws, for example on null input. Quotes around src are optional, and an unquoted
            // value ends at whitespace, a quote or an angle bracket. For example, <img class="q"
            // src='/a/b'> gives {"/a/b"}, and src="" gives an empty entry.
            try
            {
                //定义正则表达式用来匹配 img 标签
                Regex regImg = new Regex(@"<img\b[^<>]*?\bsrc[\s\t\r\n]*=[\s\t\r\n]*[""']?[\s\t\r\n]*(?<imgUrl>[^\s\t\r\n""'<>]*)[^<>]*?/?[\s\t\r\n]*>", RegexOptions.IgnoreCase);
                MatchCollection matches = regImg.Matches(htmlText);
                int i = 0;
                // The array is sized from the match count, so the index stays in range.
                string[] sUrlList = new string[matches.Count];
                // 取得匹配项列表
                foreach (Match match in matches)
                    sUrlList[i++] = match.Groups["imgUrl"].Value;
                return sUrlList;
            }
            catch
            { }
            return null;
        }

        public delegate void FailureEventHandler();

        /// <summary>
        /// Neither event carries data, so success handlers read the saved login from
        /// AssemblyInfoHelpBase.UserConfig.
        /// </summary>
        public delegate void ScanCodeSuccessEventHandler();
    }
}

namespace OFD_Prisabex.MvvM.Models
{
    /// <summary>
    /// Reply shape of the users service. A login counts only when result is 200, and isreg and
    /// expiretime are copied into UserConfingModel.
    /// </summary>
    public class LoginStateModel
    {
        public object code { get; set; }
        public int isreg { get; set; }
        public object expiretime { get; set; }
        public long result { get; set; }
    }

    /// <summary>
    /// Login record that HandleWeChatCallback serializes, encrypts and stores. It sets only
    /// username, logintype, openid, code, isreg and expiretime, so key, by and ptype keep the
    /// defaults below.
    /// </summary>
    public class UserConfingModel
    {
        public string key { get; set; } = "YOUR_USERS_API_KEY";

        //1=本地免费用户 9=服务器IPA 15.微信 
        public string by { get; set; } = "1";

        public string ptype { get; set; } = "18";

        public string openid { get; set; }

        public string code { get; set; }

        public string username { get; set; }
        //扫码登录（1=客户端 2=微信） 
        public string logintype { get; set; }
        public int isreg { get; set; }

        public object expiretime { get; set; }
    }
}
