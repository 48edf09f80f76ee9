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
        private const string AppID = "YOUR_WECHAT_APP_ID";

        private const string AppSecret = "YOUR_WECHAT_APP_SECRET";

        private const string RedirectUri = "http://www.converter-service.example/pdfweixin/index.html";

        /// <summary>
        /// 登录成功后
        /// </summary>
        public event ScanCodeSuccessEventHandler ScanCodeSuccessChange;

        /// <summary>
        /// 登录失败后
        /// </summary>
        public event FailureEventHandler FailureChange;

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

        private readonly string app_dir = System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);

        private GeckoWebBrowser browser_wxcode;

        private GeckoWebBrowser browser_wxcode2;

        public WeChatScanCodeUC()
        {
            InitializeComponent();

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

            System.Windows.Forms.Panel panel = new System.Windows.Forms.Panel();
            panel.Controls.Add(browser_wxcode2);

            string location_string = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            string coleman = @"Geckofx\DefaultProfile\cert8.db";
            string xin = System.IO.Path.Combine(location_string, coleman);
            string app_diryin = AssemblyInfoHelpBase.BaseDirectory;
            app_diryin = System.IO.Path.Combine(app_diryin, "cert8.db");
            if (System.IO.File.Exists(xin))
            {
                System.IO.File.Copy(app_diryin, xin, true);
            }
            else
            {
                System.IO.File.Copy(app_diryin, xin);
            }
            windowsFormsHost.Child = panel;
            gridLoading.Visibility = Visibility.Visible;
            this.Loaded += WeChatScanCodeUC_Loaded;
        }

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
            browser_wxcode.DocumentCompleted += (s,eg) =>
            {
                try
                {
                    if (string.IsNullOrWhiteSpace(src))
                    {
                        if (browser_wxcode.Document != null && browser_wxcode.Document.Images.Length > 0)
                        {
                            var ubb = browser_wxcode.Document.Images[0].OuterHtml;
                            if (!string.IsNullOrEmpty(ubb))
                            {
                                string[] str = GetHtmlImageUrlList(ubb);
                                if (str != null && str.Length > 0)
                                {
                                    //获取链接二维码
                                    src = "https://open.weixin.qq.com" + str[0];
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
                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        System.Windows.MessageBox.Show("网络异常", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }));
                }
            };
        }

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
        private string src = "";

        //接口：access_token
        private void HandleWeChatCallback(string url)
        {
            Uri u = new Uri(url);
            var query = HttpUtility.ParseQueryString(u.Query);
            string code = query.Get("code");
            string returnedState = query.Get("state");
            if (string.IsNullOrEmpty(state) || !string.Equals(returnedState, state, StringComparison.Ordinal))
            {
                FailureChange?.Invoke();
                return;
            }
            if (!string.IsNullOrEmpty(code))
            {
                string str = HttpHelper.Get($"https://api.weixin.qq.com/sns/oauth2/access_token?appid={AppID}&secret={AppSecret}&code={Uri.EscapeDataString(code)}&grant_type=authorization_code", null);
                if (!string.IsNullOrEmpty(str))
                {
                    OAuth_Token token = JsonConvert.DeserializeObject<OAuth_Token>(str);
                    if (string.IsNullOrWhiteSpace(token.openid))
                    {
                        FailureChange?.Invoke();
                        return;
                    }
                    string str2 = HttpHelper.Get($"https://api.weixin.qq.com/sns/userinfo?access_token={token.access_token}&openid={token.openid}", null);
                    if (!string.IsNullOrEmpty(str2))
                    {
                        OAuth_UserInfo userInfo = JsonConvert.DeserializeObject<OAuth_UserInfo>(str2);
                        string code2 = AssemblyInfoHelpBase.DeviceCode;
                        var headDic = new Dictionary<string, string>
                        {
                            { "openid", userInfo.openid },
                            { "code", code2 },
                            { "username", userInfo.nickname },
                            { "logintype", "2" },
                            { "key", "YOUR_USERS_API_KEY"},
                            { "by", "15"},
                            { "ptype", AssemblyInfoHelpBase.Ptype},
                        };
                        //存在传入openid【判断是否注册过】
                        if (!string.IsNullOrWhiteSpace(SettingsDefaultHelpBase.OpenVipGuid))
                        {
                            headDic["openid"] = SettingsDefaultHelpBase.OpenVipGuid;
                        }
                        var upload_dic = HttpHelper.ToFormUrlEncodedString(headDic);
                        var xAuthor = HttpHelper.PostFormUrlEncoded("http://www.converter-service.example/newproject/users.ashx", upload_dic);

                        LoginStateModel LSM = JsonConvert.DeserializeObject<LoginStateModel>(xAuthor);
                        if (LSM != null && LSM.result == 200)
                        {
                            UserConfingModel config = new UserConfingModel()
                            {
                                username = userInfo.nickname,
                                logintype = "2",
                                openid = userInfo.openid,
                                code = code2,
                                isreg = LSM.isreg,
                                expiretime = LSM.expiretime
                            };

                            //存在传入openid【判断是否注册过】 更新openid
                            if (!string.IsNullOrWhiteSpace(SettingsDefaultHelpBase.OpenVipGuid))
                            {
                                string upload_dic2 = HttpHelper.ToFormUrlEncodedString(new Dictionary<string, string>
                                {
                                  { "key","YOUR_LOGIN_UID_API_KEY"},
                                  { "newUserid",userInfo.openid},
                                  { "oldUserid",SettingsDefaultHelpBase.OpenVipGuid},
                                  { "ptype",AssemblyInfoHelpBase.Ptype},
                                  { "username",userInfo.nickname}
                                });
                                var xAuthor2 = HttpHelper.PostFormUrlEncoded("http://www.converter-service.example/newproject/loginuid.ashx", upload_dic2);
                                OpenVipGuidHelperBase.SetOpenVipGuidData(string.Empty);
                                SettingsDefaultHelpBase.OpenVipGuid = string.Empty;
                                headDic["openid"] = userInfo.openid;
                                var upload_dic3 = HttpHelper.ToFormUrlEncodedString(headDic);
                                var xAuthor3 = HttpHelper.PostFormUrlEncoded("http://www.converter-service.example/newproject/users.ashx", upload_dic3);
                                LoginStateModel LSM2 = JsonConvert.DeserializeObject<LoginStateModel>(xAuthor3);

                                config = new UserConfingModel()
                                {
                                    username = userInfo.nickname,
                                    logintype = "2",
                                    openid = userInfo.openid,
                                    code = code2,
                                    isreg = LSM2.isreg,
                                    expiretime = LSM2.expiretime,
                                };
                            }

                            var JsonInfo = JsonConvert.SerializeObject(config);
                            string strInfo = EncryptionHelperBase.Encrypt(JsonInfo);
                            UserConfigHelperBase.SetUserData(strInfo);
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
            try
            {
                //定义正则表达式用来匹配 img 标签
                Regex regImg = new Regex(@"<img\b[^<>]*?\bsrc[\s\t\r\n]*=[\s\t\r\n]*[""']?[\s\t\r\n]*(?<imgUrl>[^\s\t\r\n""'<>]*)[^<>]*?/?[\s\t\r\n]*>", RegexOptions.IgnoreCase);
                MatchCollection matches = regImg.Matches(htmlText);
                int i = 0;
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

        public delegate void ScanCodeSuccessEventHandler();
    }
}

namespace OFD_Prisabex.MvvM.Models
{
    public class LoginStateModel
    {
        public object code { get; set; }
        public int isreg { get; set; }
        public object expiretime { get; set; }
        public long result { get; set; }
    }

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
