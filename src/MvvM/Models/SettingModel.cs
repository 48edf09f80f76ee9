namespace OFD_Prisabex.MvvM.Models
{
    /// <summary>
    /// Holds three path strings only; nothing here checks that they exist or are valid.
    /// </summary>
    public class SettingModel
    {
        /// <summary>
        /// 大文件保存地址
        /// </summary>
        public string LargeFileSavePath { get; set; }
        /// <summary>
        /// 目录下单个文件不得超过 8g (迁移地址)
        /// </summary>
        public string DirectoryMigrationSavePath {get;set;}
        /// <summary>
        /// 应用安装位置(安装地址)
        /// </summary>
        public string AppInstallLocationSavePath { get; set; }
    }
}
