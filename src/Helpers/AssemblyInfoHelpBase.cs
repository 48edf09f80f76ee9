using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using OFD_Prisabex.MvvM.Models;

namespace OFD_Prisabex
{
    /// <summary>
    /// 程序信息：路径、产品编号、设备码、配置文件与登录用户
    /// </summary>
    public static class AssemblyInfoHelpBase
    {
        /// <summary>
        /// 程序所在目录
        /// </summary>
        public static readonly string BaseDirectory = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// 本地数据目录名(LocalApplicationData下)
        /// </summary>
        public const string LocalData = "OFD_Prisabex";

        /// <summary>
        /// 产品编号，与UserConfingModel.ptype相同
        /// </summary>
        public const string Ptype = "18";

        /// <summary>
        /// 官网
        /// </summary>
        public const string OfficialWebsite = "http://www.converter-service.example/";

        /// <summary>
        /// 设备码：由机器名与用户名算出，同一台机器上不变
        /// </summary>
        public static readonly string DeviceCode = CreateDeviceCode();

        /// <summary>
        /// 程序目录下的配置文件
        /// </summary>
        public static readonly IniHelpBase ConfigurationIni = new IniHelpBase(Path.Combine(BaseDirectory, "Configuration.ini"));

        /// <summary>
        /// 登录用户，启动时从本地读取；未保存过则为null
        /// </summary>
        public static UserConfingModel UserConfig { get; set; } = LoadUserConfig();

        private static string CreateDeviceCode()
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "|" + Environment.UserName));
                return BitConverter.ToString(hash).Replace("-", string.Empty);
            }
        }

        /// <summary>
        /// Reads what UserConfigHelperBase stored: decrypted, then JSON. Nothing stored, or data
        /// that cannot be read back, gives null.
        /// </summary>
        public static UserConfingModel LoadUserConfig()
        {
            string data = UserConfigHelperBase.GetUserData();
            if (string.IsNullOrWhiteSpace(data))
            {
                return null;
            }
            try
            {
                return JsonConvert.DeserializeObject<UserConfingModel>(EncryptionHelperBase.Decrypt(data));
            }
            catch (Exception ex)
            {
                LogHelpBase.LogException(ex, "error_log");
                return null;
            }
        }

        /// <summary>
        /// Posts the same fields as the WeChat sign-in to users.ashx. Returns the reply when its
        /// result is 200, else null.
        /// </summary>
        public static LoginStateModel GetUserInfo(string openid, string username, string logintype)
        {
            string body = HttpHelper.ToFormUrlEncodedString(new Dictionary<string, string>
            {
                { "openid", openid },
                { "code", DeviceCode },
                { "username", username },
                { "logintype", logintype },
                { "key", "YOUR_USERS_API_KEY" },
                { "by", "15" },
                { "ptype", Ptype },
            });
            string reply = HttpHelper.PostFormUrlEncoded("http://www.converter-service.example/newproject/users.ashx", body);
            LoginStateModel loginState = JsonConvert.DeserializeObject<LoginStateModel>(reply);
            return loginState != null && loginState.result == 200 ? loginState : null;
        }
    }
}
