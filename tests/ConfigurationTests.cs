/*
 * Exercises the installer, the uninstaller and the configuration helpers against real machine
 * state, so tests that touch shared state wrap themselves in two helpers. withCommonFolder sets
 * aside the common settings folder and restores it afterwards. onNewThread runs code on a fresh
 * thread, because the error generator keeps one instance per thread. The silent-install test nests
 * both: it registers its error mode and checks the saved common setting on the new thread, then
 * reads the log file outside it. The remaining tests check log configuration rewriting, version
 * comparison, error mode matching and the config list round trip.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml;
using Client.Setting;
using Common;
using Configuration;
using Xunit;

namespace Tests
{
    public class ConfigurationTests
    {
        /// <summary>
        /// ErrorGenerator はスレッドごとのインスタンスなので、エラーモードを登録する処理は新しいスレッドで動かす
        /// </summary>
        private static void onNewThread(Action action)
        {
            // Written by the worker thread and read only after Join, which orders the write before
            // the read.
            Exception error = null;
            var thread = new Thread(() =>
            {
                // Catches every exception, assert failures included, so it can be raised again on
                // the test's own thread; left unhandled on the worker thread, it would end the
                // process instead of failing this one test.
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    error = e;
                }
            });
            thread.Start();
            thread.Join();
            if (error != null)
            {
                // Wrapping rather than rethrowing keeps the original exception, with its stack
                // trace, as the inner exception.
                throw new Exception("スレッド内で失敗しました", error);
            }
        }

        /// <summary>
        /// 共通設定フォルダを空の状態で処理を行い、テスト前の状態に戻す（既存のフォルダは退避して戻す）
        /// </summary>
        private static void withCommonFolder(Action action)
        {
            string folder = ClientEnvironment.COMMON_FOLDER_PATH;
            // Backslashes are swapped for the platform separator first, so GetDirectoryName finds
            // the parent company folder also where '\' is not a separator.
            string company = Path.GetDirectoryName(folder.Replace('\\', Path.DirectorySeparatorChar));
            // Recorded before anything runs, so cleanup removes the company folder only when this
            // run is what created it.
            bool hadCompany = Directory.Exists(company);
            string backup = folder + ".testbak";
            // An existing folder is moved aside, so the action always starts with no common folder
            // at all.
            if (Directory.Exists(folder))
            {
                Directory.Move(folder, backup);
            }
            try
            {
                action();
            }
            finally
            {
                // Whatever the action left is deleted with its contents before the backup is moved
                // back, since Move fails when the destination exists.
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
                if (Directory.Exists(backup))
                {
                    Directory.Move(backup, folder);
                }
                else if (!hadCompany && Directory.Exists(company))
                {
                    // Reached only when there was nothing to restore: the parent goes too if it
                    // did not exist before the test.
                    Directory.Delete(company, true);
                }
            }
        }

        /// <summary>
        /// Both helpers nest, so the installer's saved setting lands in an empty common folder and
        /// its error mode registers on a thread with a fresh generator.
        /// </summary>
        [Fact]
        public void SilentInstall_SavesCommonSettingWithEncryptedProxyPassAndLogs()
        {
            using (var tmp = new TempDir())
            {
                string log = Path.Combine(tmp.Path, "install.log");
                try
                {
                    withCommonFolder(() => onNewThread(() =>
                    {
                        var installer = new Installer();
                        installer.CurrentFeatureType = "CLIENT";
                        installer.setInstallPath(tmp.Path);
                        installer.setLogger(log);
                        // The asserts below tie each option to a CommonSetting field; the last
                        // token "I_GetFreePorts" loses its prefix and, with no feature name,
                        // registers as plain "GetFreePorts".
                        installer.setCmdLine("-sa=https://srv:8443 -ud=corp -pu=ie -pa=proxy:8080 -pi=puser -pp=ppass _debug I_GetFreePorts");
                        // startLog, printoutSettings and completeLog write the start line, the
                        // settings and the end line that the asserts on the log text look for, so
                        // they keep this order around the save.
                        installer.startLog();
                        installer.printoutSettings();
                        installer.SaveCommonSetting();
                        installer.completeLog();

                        // Read back through SettingManager from the common setting file path, so
                        // the check covers what was saved, not the installer's fields.
                        var cs = SettingManager.getInstance().loadSettingFile<CommonSetting>(ClientEnvironment.COMMON_SETTING_FILE_PATH);
                        Assert.Equal("https://srv:8443", cs.AccessPoint);
                        Assert.Equal("corp", cs.Domain);
                        Assert.True(cs.IsUseProxy);
                        Assert.True(cs.IsUseIEsetting);
                        Assert.Equal("proxy:8080", cs.ProxyAddress);
                        Assert.True(cs.IsUseProxyUser);
                        Assert.Equal("puser", cs.ProxyUser);
                        // The stored field must differ from the plain text while ProxyPass still
                        // yields it, so the password is kept encrypted and decrypted on read.
                        Assert.NotEqual("ppass", cs.CryptedProxyPass);
                        Assert.Equal("ppass", cs.ProxyPass);
                        // Checked inside the thread, because any other thread would see its own
                        // generator with nothing registered.
                        Assert.Equal("GetFreePorts", ErrorGenerator.GetInstance().getErrorMode());
                    }));

                    // Read after the thread has ended and completeLog has run, so all four
                    // expected lines are in the file.
                    string text = File.ReadAllText(log);
                    Assert.Contains("CLIENTのインストールを開始します", text);
                    Assert.Contains("デバッグモード", text);
                    Assert.Contains("AccessPoint=https://srv:8443", text);
                    Assert.Contains("CLIENTのインストールを完了しました", text);
                    // The proxy password must not reach the log, even though printoutSettings
                    // writes settings such as AccessPoint.
                    Assert.DoesNotContain("ppass", text);
                }
                finally
                {
                    // 以後のログがこの一時フォルダに書かれないようにする
                    ((log4net.Repository.Hierarchy.Hierarchy)log4net.LogManager.GetRepository(typeof(Common.LogManager).Assembly)).Root.RemoveAllAppenders();
                }
            }
        }

        /// <summary>
        /// deleteAppdata walks a user tree built under the temporary folder, reached by pointing
        /// SystemDrive there. User u1 has the product folder beside a sibling "other" under the
        /// company folder. User u2 has no AppData at all, which must not stop the walk.
        /// </summary>
        [Fact]
        public void UnInstall_DeletesEachUsersSettingFolderAndCommonFolder()
        {
            string saved = Environment.GetEnvironmentVariable("SystemDrive");
            using (var tmp = new TempDir())
            {
                string roaming = Path.Combine(tmp.Path, "Users", "u1", "AppData", "Roaming", ClientEnvironment.COMPANY_NAME);
                string userFolder = Path.Combine(roaming, ClientEnvironment.PRODUCT_NAME);
                string sibling = Path.Combine(roaming, "other");
                Directory.CreateDirectory(userFolder);
                // A file inside means the folder can only go by a recursive delete.
                File.WriteAllText(Path.Combine(userFolder, "a.config"), "x");
                Directory.CreateDirectory(sibling);
                Directory.CreateDirectory(Path.Combine(tmp.Path, "Users", "u2"));

                withCommonFolder(() =>
                {
                    Directory.CreateDirectory(ClientEnvironment.COMMON_FOLDER_PATH);
                    try
                    {
                        // Restored in finally, so a failed call does not leave later tests looking
                        // at the temporary drive.
                        Environment.SetEnvironmentVariable("SystemDrive", tmp.Path);
                        new UnInstaller().deleteAppdata();
                    }
                    finally
                    {
                        Environment.SetEnvironmentVariable("SystemDrive", saved);
                    }
                    // Checked inside withCommonFolder, because its cleanup restores the original
                    // common folder afterwards.
                    Assert.False(Directory.Exists(ClientEnvironment.COMMON_FOLDER_PATH));
                });
                Assert.False(Directory.Exists(userFolder));
                // Only the product folder goes; other folders under the company folder stay.
                Assert.True(Directory.Exists(sibling));
            }
        }

        /// <summary>
        /// Each option maps appender names to folders, and only the option named by the last
        /// argument counts. Traced: option Agent gives Main the folder "logs", so Main's File
        /// becomes inst/logs/Main.log, and option Other's "wrong" values are ignored.
        /// </summary>
        [Fact]
        public void UpdateLog4netSetting_PointsEachAppenderAtItsServiceFolder()
        {
            var doc = new XmlDocument();
            doc.LoadXml(
                "<configuration><log4net>" +
                "<appender name='Main'><param name='File' value='old'/></appender>" +
                "<appender name='Sub'><param name='File' value='old'/></appender>" +
                "<option name='Other'><param name='Main' value='wrong'/><param name='Sub' value='wrong'/></option>" +
                "<option name='Agent'><param name='Main' value='logs'/><param name='Sub' value='sub'/></option>" +
                "</log4net></configuration>");

            ConfigurationUtil.UpdateLog4netSetting(doc, "inst", "configuration", "Agent");

            // Reads one appender's File value by name; a missing node makes Value throw and fails
            // the test.
            Func<string, string> file = name => doc.SelectSingleNode("//appender[@name='" + name + "']/param[@name='File']/@value").Value;
            Assert.Equal(Path.Combine("inst", "logs", "Main.log"), file("Main"));
            Assert.Equal(Path.Combine("inst", "sub", "Sub.log"), file("Sub"));
        }

        [Fact]
        public void UpdateLog4jSetting_RewritesAppenderFilesWithDoubledSeparatorsAndRejectsOtherFiles()
        {
            using (var tmp = new TempDir())
            {
                string sep = Path.DirectorySeparatorChar.ToString();
                string path = Path.Combine(tmp.Path, "log4j.config");
                File.WriteAllText(path,
                    "<log4j:configuration xmlns:log4j='http://jakarta.apache.org/log4j/'>" +
                    "<appender name='Watch'><param name='File' value='old'/></appender>" +
                    "</log4j:configuration>");

                // Rewrites the file in place: with "out" and appender Watch, the value becomes
                // "out", two separators, then "Watch.log".
                ConfigurationUtil.UpdateLog4jSetting(path, "out");

                var doc = new XmlDocument();
                doc.Load(path);
                Assert.Equal("out" + sep + sep + "Watch.log", doc.SelectSingleNode("//appender/param[@name='File']/@value").Value);

                // A file whose root is not log4j:configuration is refused with
                // ApplicationException instead of being rewritten.
                File.WriteAllText(path, "<configuration/>");
                Assert.Throws<ApplicationException>(() => ConfigurationUtil.UpdateLog4jSetting(path, "out"));
            }
        }

        /// <summary>
        /// The result is negative when the installed version is older than the argument, zero when
        /// equal and positive when newer; "1.2" counts as older than "1.2.3".
        /// </summary>
        [Fact]
        public void CompareCurrentVer_TreatsNoInstalledVersionAsOlder()
        {
            var installer = new Installer();
            installer.CurrentVersion = "1.2.3";
            Assert.True(installer.CompareCurrentVer("1.2.4") < 0);
            Assert.Equal(0, installer.CompareCurrentVer("1.2.3"));
            Assert.True(installer.CompareCurrentVer("1.2") > 0);

            // A blank installed version counts as no installation, so even 0.0.1 compares as
            // newer.
            installer.CurrentVersion = " ";
            Assert.True(installer.CompareCurrentVer("0.0.1") < 0);
        }

        /// <summary>
        /// Runs on a new thread, so the registered mode stays on that thread's generator and does
        /// not carry into other tests.
        /// </summary>
        [Fact]
        public void ErrorMode_RisesOnlyForRegisteredErrorOfCurrentFeature()
        {
            onNewThread(() =>
            {
                var ports = new List<int>();
                var installer = new Installer();
                installer.CurrentFeatureType = "CLIENT";
                // With nothing registered the call returns normally, here with an empty list.
                Assert.Empty(ConfigurationUtil.getFreePorts("localhost", 1, 0, 0, ref ports));

                // 接頭辞 "I_" はインストーラが取り除き、"機能_エラー" で登録される
                installer.setCmdLine("I_CLIENT_GetFreePorts");
                // Now registered as "CLIENT_GetFreePorts", which matches both the feature "CLIENT"
                // and the error GetFreePorts, so the call throws.
                Assert.Throws<InvalidOperationException>(() => ConfigurationUtil.getFreePorts("localhost", 1, 0, 0, ref ports));
                // A different error under the same feature does not throw; the test passes by
                // reaching its end.
                ErrorGenerator.GetInstance().riseError(EnumError.StopServiceTimeOut);

                // After the feature changes, the same registered error no longer matches, so this
                // does not throw either.
                installer.CurrentFeatureType = "SERVER";
                ErrorGenerator.GetInstance().riseError(EnumError.GetFreePorts);
            });
        }

        /// <summary>
        /// getConfigList and setConfigList carry the installer's settings as a list, and Version
        /// must survive the trip.
        /// </summary>
        [Fact]
        public void ConfigList_RoundTripKeepsVersion()
        {
            var source = new Installer();
            source.Version = "2.0.1";
            var target = new Installer();
            target.setConfigList(source.getConfigList());
            Assert.Equal("2.0.1", target.Version);

            // An empty list is refused with ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => target.setConfigList(new System.Collections.ArrayList()));
        }
    }
}
