/*
 * Plain data shapes that Json.NET fills from the two WeChat OAuth replies, one for the token and
 * one for the user profile. Member names match the JSON keys exactly, so renaming one stops that
 * value from binding.
 */
namespace OFD_Prisabex.MvvM.Models
{
    /// <summary>
    /// 微信获取的Token
    /// </summary>
    public class OAuth_Token
    {
        /// <summary>
        /// These are public fields, not properties, which Json.NET still binds by name.
        /// </summary>
        public string access_token;

        public long expires_in;

        public string refresh_token;

        public string openid;

        public string scope;

        public string unionid { get; set; }
    }

    public class OAuth_UserInfo
    {
        public string openid { get; set; }

        public string nickname { get; set; }

        public int sex { get; set; }

        public string language { get; set; }

        public string city { get; set; }

        public string province { get; set; }

        public string country { get; set; }

        public string headimgurl { get; set; }

        public object privilege { get; set; }

        public string unionid { get; set; }
    }
}
