/*
 * Saves and loads UserConfig.dat in the local data folder; AssemblyInfoHelpBase.LoadUserConfig
 * decrypts what GetUserData returns, so stored text must be EncryptionHelperBase output.
 */
namespace OFD_Prisabex
{
    /// <summary>
    /// 登录信息(已加密)的本地保存
    /// </summary>
    public static class UserConfigHelperBase
    {
        private const string FileName = "UserConfig.dat";

        public static void SetUserData(string data)
        {
            FileHelperBase.WriteLocalData(FileName, data);
        }

        public static string GetUserData()
        {
            return FileHelperBase.ReadLocalData(FileName);
        }
    }
}
