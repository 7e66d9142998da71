/*
 * Checks helpers from the Common library on their own, without the archive server: settings saved
 * to and read from files, string encryption, console parameter splitting, version handling,
 * path-bar paths, process output capture and port checks. TempDir gives a test a fresh, uniquely
 * named folder under the system temp path and deletes it with its contents on dispose. Some tests
 * rely on the host: the launcher test runs /bin/sh and the port test opens a loopback listener.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using Common;
using Common.UI.Utility;
using Xunit;

namespace Tests
{
    /// <summary>
    /// テストごとの一時フォルダ。Dispose で中身ごと削除する
    /// </summary>
    internal sealed class TempDir : IDisposable
    {
        /// <summary>
        /// The name is "t" plus a GUID in N format (32 hex digits, no dashes), so each instance
        /// gets its own folder.
        /// </summary>
        public string Path { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "t" + Guid.NewGuid().ToString("N"));

        public TempDir()
        {
            Directory.CreateDirectory(Path);
        }

        public void Dispose()
        {
            // Checking first lets Dispose run without error when the folder is already gone, such
            // as on a second call.
            if (Directory.Exists(Path))
            {
                Directory.Delete(Path, true);
            }
        }
    }

    public class CommonTests
    {
        /// <summary>
        /// SettingManager で保存・読込する設定
        /// </summary>
        public class SampleSetting : IManagedSetting
        {
            public string Name { get; set; }
            public int Count { get; set; }

            public object copyObj()
            {
                return MemberwiseClone();
            }
        }

        [Fact]
        public void SettingManager_RoundTripsThroughFileAndKeepsPathForLaterSaves()
        {
            using (var tmp = new TempDir())
            {
                // SettingManager is one shared instance, so what this test loads also becomes what
                // getSetting returns.
                var manager = SettingManager.getInstance();
                // The sub folder does not exist yet, so the first save must create it.
                string path = Path.Combine(tmp.Path, "sub", "sample.config");
                manager.saveSettingFile(path, new SampleSetting { Name = "first", Count = 1 });

                var loaded = manager.loadSettingFile<SampleSetting>(path);
                Assert.Equal("first", loaded.Name);
                // The loaded object itself, not a copy, must be what the manager now holds.
                Assert.Same(loaded, manager.getSetting<SampleSetting>());

                loaded.Count = 2;
                // This overload takes no path; the save must go to the file last loaded, which the
                // reload below checks via Count 2.
                manager.saveSettingFile(loaded);
                Assert.Equal(2, manager.loadSettingFile<SampleSetting>(path).Count);
            }
        }

        [Fact]
        public void CryptUtil_DecryptsWithSameKeyOnly()
        {
            string crypted = CryptUtil.encryptString("secret", "user");
            Assert.NotEqual("secret", crypted);
            Assert.Equal("secret", CryptUtil.decryptString(crypted, "user"));

            // 誤った鍵ではパディング不正で例外になるか、別の文字列になる
            string wrong = null;
            try
            {
                wrong = CryptUtil.decryptString(crypted, "other");
            }
            catch (CryptographicException)
            {
            }
            // If decryption throws, wrong stays null, which also differs from "secret", so both
            // outcomes pass.
            Assert.NotEqual("secret", wrong);
        }

        [Fact]
        public void ConsoleParamList_SplitsAtFirstEqualsAndSkipsEmptyWords()
        {
            var list = new ConsoleParamList();
            list.AddAll("-sa=https://h/?a=b  plain -pp=".Split());

            var items = list.Select(p => Tuple.Create(p.Key, p.Value)).ToList();
            // Only the first '=' splits, keeping "a=b" in the value; a word without '=' has a null
            // key, and a trailing '=' gives an empty value.
            Assert.Equal(new[]
            {
                Tuple.Create("-sa", "https://h/?a=b"),
                Tuple.Create((string)null, "plain"),
                Tuple.Create("-pp", ""),
            }, items);
        }

        [Fact]
        public void Version_ParsesTrimmedPartsAndComparesNumericallyWithMissingPartsAsZero()
        {
            // Surrounding spaces are trimmed before parsing, and a part that is not a number gives
            // FormatException.
            Assert.Equal(new[] { 1, 10, 3 }, Utility.convStrToVer(" 1.10.3 "));
            Assert.Throws<FormatException>(() => Utility.convStrToVer("1.x"));

            // Missing parts count as 0, so 1.2 equals 1.2.0 but is below 1.2.1; 10 beats 9
            // numerically, where text comparison would order them the other way.
            Assert.Equal(0, Utility.Compare(new[] { 1, 2 }, new[] { 1, 2, 0 }));
            Assert.True(Utility.Compare(new[] { 1, 2 }, new[] { 1, 2, 1 }) < 0);
            Assert.True(Utility.Compare(new[] { 1, 10 }, new[] { 1, 9 }) > 0);
        }

        [Fact]
        public void PathBar_HierarchyEntriesMapBackToPathsBelowTheSharePoint()
        {
            // BrowseWindow.UpdatePathFromCL が Windows で作るパスから BrowseWindowModel.DirPath が作る一覧
            List<string> bar = Utility.getPathHierarchyList(@"\share\a\b".TrimStart('\\'));
            Assert.Equal(new[] { @"share\a\b", @"share\a", "share" }, bar);

            // 現在のフォルダ、上の階層、共有ポイントそのもの
            Assert.Equal(@"a\b", PathUtility.getRelativePath(bar[0]));
            Assert.Equal("a", PathUtility.getRelativePath(bar[1]));
            Assert.Equal("", PathUtility.getRelativePath(bar[2]));

            // A trailing backslash adds no empty entry, and an empty path gives an empty list.
            Assert.Equal(new[] { @"share\a", "share" }, Utility.getPathHierarchyList(@"share\a\"));
            Assert.Empty(Utility.getPathHierarchyList(""));
        }

        [Fact]
        public void ApplicationLauncher_ExecReportsStdoutAndStderrLines()
        {
            var lines = new List<Tuple<string, bool>>();
            // The shell writes a to stdout and b to stderr, then exits with 3, which exec must
            // return.
            var launcher = new ApplicationLauncher("/bin/sh", "-c \"echo a; echo b 1>&2; exit 3\"");
            launcher.IsConsoleRead = true;
            launcher.ConsoleMessageReceived += (sender, line, isError) =>
            {
                // The callback locks the list, which keeps additions sound if the two streams call
                // back on different threads.
                lock (lines)
                {
                    lines.Add(Tuple.Create(line, isError));
                }
            };

            Assert.Equal(3, launcher.exec());
            // Contains is used, so the order between the two streams is not fixed by this test.
            Assert.Equal(2, lines.Count);
            Assert.Contains(Tuple.Create("a", false), lines);
            Assert.Contains(Tuple.Create("b", true), lines);
        }

        [Fact]
        public void NetworkUtil_LocalPortIsBusyWhileListenedOn()
        {
            // Port 0 lets the system pick a free port, read back from LocalEndpoint.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // finally stops the listener even when the busy check fails, so the port is released
            // before the free check below.
            try
            {
                Assert.False(NetworkUtil.checkPortFree("localhost", port));
            }
            finally
            {
                listener.Stop();
            }
            Assert.True(NetworkUtil.checkPortFree("localhost", port));
        }
    }
}
