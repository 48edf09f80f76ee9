/*
 * Round-trips the app's two persistent stores through their real helpers. Values written to the
 * shared configuration ini are read back one by one. A sign-in is serialized to JSON, encrypted,
 * stored, and loaded back field for field. Whatever sign-in was stored before the test is put back
 * afterwards.
 */
using Newtonsoft.Json;
using OFD_Prisabex.MvvM.Models;
using Xunit;

namespace OFD_Prisabex.Tests
{
    /// <summary>
    /// What the app keeps across starts: the ini beside the exe (the once-only OC post) and the
    /// stored sign-in.
    /// </summary>
    public class StoredSettingsTests
    {
        [Fact]
        public void ConfigurationIniReadsBackWhatWasWrittenUnderItsKeyAndSection()
        {
            IniHelpBase ini = AssemblyInfoHelpBase.ConfigurationIni;
            ini.Write_ini("OC", "oc-value", "Node");
            ini.Write_ini("OC", "other-section", "Other");
            ini.Write_ini("OCPost", "1", "Node");

            Assert.Equal("oc-value", ini.Read_ini("OC", "Node"));
            Assert.Equal("other-section", ini.Read_ini("OC", "Other"));
            Assert.Equal("1", ini.Read_ini("OCPost", "Node"));
            // A value never written reads back as an empty string rather than null.
            Assert.Equal(string.Empty, ini.Read_ini("NeverWritten", "Node"));
        }

        [Fact]
        public void StoredLoginReadsBackAtTheNextStart()
        {
            // Kept so the finally block can restore the real stored login even if an assertion
            // fails.
            string before = UserConfigHelperBase.GetUserData();
            var config = new UserConfingModel
            {
                username = "微信用户张三",
                logintype = "2",
                openid = "o6_bmjrPTlm6_2sgVt7hMZOPfL2M",
                code = AssemblyInfoHelpBase.DeviceCode,
                isreg = 1,
                expiretime = "2027-01-31"
            };
            try
            {
                // Stored as MainWindow and WeChatScanCodeUC store it.
                UserConfigHelperBase.SetUserData(EncryptionHelperBase.Encrypt(JsonConvert.SerializeObject(config)));

                UserConfingModel loaded = AssemblyInfoHelpBase.LoadUserConfig();

                // Comparing the JSON forms checks every serialized field at once, since the loaded
                // object is a separate instance.
                Assert.Equal(JsonConvert.SerializeObject(config), JsonConvert.SerializeObject(loaded));

                // Nothing stored is no login.
                UserConfigHelperBase.SetUserData(string.Empty);
                Assert.Null(AssemblyInfoHelpBase.LoadUserConfig());
            }
            finally
            {
                UserConfigHelperBase.SetUserData(before);
            }
        }
    }
}
