/*
 * Saves and loads the membership binding code as plain text in OpenVipGuid.dat in the local data
 * folder; reading gives an empty string when no file exists.
 */
namespace OFD_Prisabex
{
    /// <summary>
    /// 会员绑定码的本地保存
    /// </summary>
    public static class OpenVipGuidHelperBase
    {
        private const string FileName = "OpenVipGuid.dat";

        public static void SetOpenVipGuidData(string data)
        {
            FileHelperBase.WriteLocalData(FileName, data);
        }

        public static string GetOpenVipGuidData()
        {
            return FileHelperBase.ReadLocalData(FileName);
        }
    }
}
