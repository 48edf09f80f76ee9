/*
 * Sends form POSTs and GETs with WebClient in UTF-8 and returns the reply text. The product's
 * calls build their body with ToFormUrlEncodedString and post it with PostFormUrlEncoded. A failed
 * connection or an error status reaches the caller as an exception from WebClient.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;

namespace OFD_Prisabex
{
    /// <summary>
    /// 网络请求。The product's server at converter-service.example is not part of this
    /// repository; calls go to the addresses named here.
    /// </summary>
    public static class HttpHelper
    {
        /// <summary>
        /// GET请求，返回响应内容
        /// </summary>
        public static string Get(string url, Dictionary<string, string> headers)
        {
            using (WebClient client = new WebClient { Encoding = Encoding.UTF8 })
            {
                // With null headers the request goes out with WebClient's defaults.
                if (headers != null)
                {
                    foreach (var header in headers)
                    {
                        client.Headers[header.Key] = header.Value;
                    }
                }
                return client.DownloadString(url);
            }
        }

        /// <summary>
        /// 表单POST请求，返回响应内容
        /// </summary>
        public static string PostFormUrlEncoded(string url, string body)
        {
            using (WebClient client = new WebClient { Encoding = Encoding.UTF8 })
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                // UploadString sends a POST and decodes the reply with the client's UTF-8
                // encoding.
                return client.UploadString(url, body);
            }
        }

        /// <summary>
        /// 转换为表单内容，键和值都经过转义
        /// </summary>
        public static string ToFormUrlEncodedString(Dictionary<string, string> data)
        {
            // Example: a = "x y" and b = null give "a=x%20y&b="; pairs follow the dictionary's
            // order.
            return string.Join("&", data.Select(item => Uri.EscapeDataString(item.Key) + "=" + Uri.EscapeDataString(item.Value ?? string.Empty)));
        }

        /// <summary>
        /// 上传安装包带来的OC值(配置文件Node节)与设备码到广告转化接口
        /// </summary>
        public static void Post360SEMOcpc()
        {
            // The OC value comes from key OC in section Node of Configuration.ini; a missing key
            // sends an empty value.
            PostFormUrlEncoded("http://www.converter-service.example/newproject/ocpc.ashx", ToFormUrlEncodedString(new Dictionary<string, string>
            {
                { "oc", AssemblyInfoHelpBase.ConfigurationIni.Read_ini("OC", "Node") },
                { "code", AssemblyInfoHelpBase.DeviceCode },
                { "ptype", AssemblyInfoHelpBase.Ptype },
            }));
        }

        /// <summary>
        /// 查询会员是否到期：服务器的回复，未到期时为"pdf360_null"
        /// </summary>
        public static string GetExpireDate(string openid, string ptype)
        {
            return PostFormUrlEncoded("http://www.converter-service.example/newproject/expiredate.ashx", ToFormUrlEncodedString(new Dictionary<string, string>
            {
                { "openid", openid },
                { "ptype", ptype },
            }));
        }
    }
}
