/*
 * Checks how settings load when no setting files exist. The test moves existing user and common
 * setting files aside and loads with none present. It then writes a common setting, reloads, and
 * checks the user setting built from it plus the file and folder created. A finally block restores
 * the backups, removes any folder the test made and reloads settings.
 */
using Client.Setting;
using Client.UI;
using Common;
using IOW;
using System.IO;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstStartMakesUserSettingFromCommonSetting()
        {
            string[] files = { ClientEnvironment.USER_SETTING_FILE_PATH, ClientEnvironment.COMMON_SETTING_FILE_PATH };
            string company = PathW.GetDirectoryName(ClientEnvironment.COMMON_FOLDER_PATH);
            // Picks the highest folder this test may create: the parent folder if missing, else
            // the common folder if missing, else null so cleanup deletes nothing.
            string created = !Directory.Exists(company) ? company : Directory.Exists(ClientEnvironment.COMMON_FOLDER_PATH) ? null : ClientEnvironment.COMMON_FOLDER_PATH;
            foreach (string file in files)
            {
                if (File.Exists(file))
                {
                    // Overwrite is on so a backup left by an earlier run does not make the copy
                    // throw.
                    File.Copy(file, file + ".bak", true);
                    File.Delete(file);
                }
            }
            try
            {
                App.LoadSettings();
                Assert.False(SettingManager.getInstance().getSetting<UserSetting>().LoginConnection.CanLogon);
                // Removing the user file makes the next load start without one again.
                File.Delete(ClientEnvironment.USER_SETTING_FILE_PATH);

                SettingManager.getInstance().saveSettingFile(ClientEnvironment.COMMON_SETTING_FILE_PATH, new CommonSetting { AccessPoint = "https://srv:8443", Domain = "corp" });
                App.LoadSettings();

                UserSetting setting = SettingManager.getInstance().getSetting<UserSetting>();
                Assert.Equal("srv:8443", setting.LoginConnection.AccessPoint_IP);
                Assert.Equal("corp", setting.LoginConnection.Domain);
                Assert.False(setting.Login.CanLogon);
                Assert.True(setting.WindowLeft < 0);
                Assert.True(File.Exists(ClientEnvironment.USER_SETTING_FILE_PATH));
                Assert.True(Directory.Exists(ClientEnvironment.USER_JOB_SETTING_DIR_PATH));
            }
            finally
            {
                foreach (string file in files)
                {
                    File.Delete(file);
                    if (File.Exists(file + ".bak"))
                    {
                        File.Move(file + ".bak", file);
                    }
                }
                if (created != null)
                {
                    Directory.Delete(created, true);
                }
                // Reloading after restoring the files lets later code see the original settings
                // again.
                App.LoadSettings();
            }
        }
    }
}
