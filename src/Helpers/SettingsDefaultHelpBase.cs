namespace OFD_Prisabex
{
    /// <summary>
    /// 运行时设置
    /// </summary>
    public static class SettingsDefaultHelpBase
    {
        /// <summary>
        /// 是否已登录
        /// </summary>
        public static bool IsLogin { get; set; }

        /// <summary>
        /// 用户提交的会员绑定码，启动时从本地读取
        /// </summary>
        public static string OpenVipGuid { get; set; } = OpenVipGuidHelperBase.GetOpenVipGuidData();
    }
}
