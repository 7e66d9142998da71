/*
 * Drives downloads end to end against the fixture's local archive server. Each test logs on, finds
 * a share and a folder or a file version, and has Queue build the job's file list and store it in
 * the alive job list. It then runs DownloadJobBatch.ExecJob and checks the files written under a
 * per-test download folder and the row recorded in the completed-job CSV files. Suspend, resume
 * and force exit are driven while ExecJob waits on another thread. A theory checks how a listing
 * error is put to the caller, and a last test checks the order of the completed-list files.
 */
using Client.download;
using Client.ServiceReference;
using Client.ServiceReference.TMS;
using Client.ServiceReference.TMSSys;
using Client.Setting;
using Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Shares one ServerFixture with the other "server" tests, so the server and the loaded
    /// settings are built once.
    /// </summary>
    [Collection("server")]
    public class DownloadTests
    {
        private readonly ServerFixture fixture;
        private readonly string downloadDir;

        public DownloadTests(ServerFixture fixture)
        {
            this.fixture = fixture;
            // xUnit builds a new instance per test, so each test gets a fresh folder under the
            // fixture root, which the fixture's Dispose deletes.
            downloadDir = Path.Combine(fixture.Root, "download-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(downloadDir);
            // A new download model replaces the shared user setting for each test, which also
            // resets options such as IsAddDir that earlier tests set.
            SettingManager.getInstance().getSetting<UserSetting>().download = new Client.UI.Browse.DownloadSettingDialogModel { Path = downloadDir };
        }

        /// <summary>
        /// Builds the job's list with ContentListCreator and queues it, as ContentListProgressWindow does.
        /// </summary>
        private AliveJob Queue(string sessionId, AliveJob job)
        {
            var creator = new ContentListCreator(sessionId);
            var ended = new ManualResetEventSlim();
            bool isComplete = false;
            // The result comes back through the OnEnd event; waiting at most 60 s keeps a hung
            // listing from blocking the run.
            creator.OnEnd += (endJob, complete) => { isComplete = complete; ended.Set(); };
            creator.Start(job);
            Assert.True(ended.Wait(60000));
            // A partial file list would make the download checks meaningless, so an incomplete
            // listing fails here.
            Assert.True(isComplete);

            SettingManager sm = SettingManager.getInstance();
            AliveJobList list = sm.getSetting<AliveJobList>();
            // Holding lockObj makes the status change, the add and the save one step for any other
            // code that locks it.
            lock (list.lockObj)
            {
                job.Status = DLJobStatus.Wait;
                list.addJob(job);
                sm.saveSettingFile(list);
            }
            return job;
        }

        /// <summary>
        /// The rows of the completed lists, as StatusWindow.LoadCompList reads them.
        /// </summary>
        private static List<CompleteJob> CompletedRows()
        {
            var rows = new List<CompleteJob>();
            // Every completed-list file is read, so rows from earlier tests are included;
            // CompletedRow picks one out by path and date.
            foreach (FileInfo file in ClientEnvironment.USER_JOB_COMPLETE_LIST_FILES)
            {
                using (var reader = new CSVReader(file.FullName))
                {
                    // One CompleteJob is built per CSV record read.
                    while (reader.CanRead)
                    {
                        var cj = new CompleteJob();
                        cj.setList(reader.read());
                        rows.Add(cj);
                    }
                }
            }
            return rows;
        }

        private CompleteJob CompletedRow(AliveJob job)
        {
            // Single throws on no match or on more than one, so a job recorded twice or not at all
            // fails the test.
            return CompletedRows().Single(row => row.DownloadPath == job.DownloadPath && row.SettingDate == job.SettingDate);
        }

        [Fact]
        public void FolderIsDownloadedAndRecorded()
        {
            // Listing at the current time shows the second backup: docs holds a.txt "a2", new.txt
            // "new" and sub/b.txt "b".
            string sessionId = fixture.Logon();
            SharePoint share = fixture.SharePoint(sessionId, "share1");
            ArchiveContent docs = fixture.ListFolder(sessionId, share, "", DateTime.Now).Single(c => c.Name == "docs");
            AliveJob job = Queue(sessionId, new AliveJob(share, docs, "", DateTime.Now));
            // The saved alive list is deserialized straight from disk to check that Queue stored
            // docs with its three files.
            using (var reader = new StreamReader(ClientEnvironment.USER_JOB_ALIVE_LIST_PATH))
            {
                var saved = (AliveJobList)new XmlSerializer(typeof(AliveJobList)).Deserialize(reader);
                Assert.Contains(saved.Jobs, saved1 => saved1.ArchiveContent.Name == "docs" && saved1.Files.Count == 3);
            }

            // Runs on this thread and returns once the job has ended.
            DownloadJobBatch.getInstance().ExecJob(sessionId, job);

            Assert.Equal("a2", File.ReadAllText(Path.Combine(downloadDir, "docs", "a.txt")));
            Assert.Equal("new", File.ReadAllText(Path.Combine(downloadDir, "docs", "new.txt")));
            Assert.Equal("b", File.ReadAllText(Path.Combine(downloadDir, "docs", "sub", "b.txt")));
            Assert.DoesNotContain(job, SettingManager.getInstance().getSetting<AliveJobList>().Jobs);
            CompleteJob row = CompletedRow(job);
            Assert.Equal(DLJobStatus.End_Normal, row.Status);
            // An empty DirPath is the share root that docs was listed from.
            Assert.Equal("", row.DirPath);
            Assert.Equal(job.SettingDate, row.SettingDate);
            // The total size is the sum of the three files: 2 + 3 + 1 = 6 bytes.
            Assert.Equal(6, row.TotalSize);
            Assert.Equal(share.Id, row.SharePoint.Id);
        }

        [Fact]
        public void VersionLargerThanOnePieceIsDownloadedWhole()
        {
            string sessionId = fixture.Logon();
            SharePoint share = fixture.SharePoint(sessionId, "share1");
            var client = SessionManager.getInstance().getSession(sessionId).CreateClient<ExplorerTimeMachineServiceClient>();
            // The first backup's version of big.bin, which is one and a half download pieces long
            // and so spans more than one piece.
            ArchiveContent version = client.GetArchiveFileVersions(sessionId, share.Id, null, share.getVVAULTdrivePath("big.bin"), 0, 100)
                .Single(v => v.BackupDate == ServerFixture.FirstBackup);
            var settings = SettingManager.getInstance().getSetting<UserSetting>().download;
            // With IsAddDir set, the job downloads into a new folder inside downloadDir, as the
            // asserts on DownloadPath check.
            settings.IsAddDir = true;
            AliveJob job = Queue(sessionId, new AliveJob(share, version, "", DateTime.Now));

            DownloadJobBatch.getInstance().ExecJob(sessionId, job);

            Assert.StartsWith(downloadDir, job.DownloadPath);
            Assert.NotEqual(downloadDir, job.DownloadPath);
            // Backslashes become '/' so that GetFileName takes the last folder name on any
            // platform; the file must match BigFile byte for byte.
            Assert.Equal(fixture.BigFile, File.ReadAllBytes(Path.Combine(downloadDir, Path.GetFileName(job.DownloadPath.Replace('\\', '/')), "big.bin")));
        }

        [Fact]
        public void EachDownloadGetsAFolderOfItsOwn()
        {
            string sessionId = fixture.Logon();
            SharePoint share = fixture.SharePoint(sessionId, "share1");
            var client = SessionManager.getInstance().getSession(sessionId).CreateClient<ExplorerTimeMachineServiceClient>();
            // a.txt has one version per backup: "a1" and "a2".
            ArchiveContent[] versions = client.GetArchiveFileVersions(sessionId, share.Id, null, share.getVVAULTdrivePath("docs/a.txt"), 0, 100);
            SettingManager.getInstance().getSetting<UserSetting>().download.IsAddDir = true;
            // Two versions of one file queued one after the other: both usually start within one second.
            AliveJob[] jobs = versions.Select(version => Queue(sessionId, new AliveJob(share, version, "docs", DateTime.Now))).ToArray();
            // The jobs run one after the other on this thread.
            foreach (AliveJob job in jobs)
            {
                DownloadJobBatch.getInstance().ExecJob(sessionId, job);
            }

            // Each job's own folder is read; getting "a1" and "a2" shows neither download
            // overwrote the other, since a shared folder would leave the same text twice.
            Assert.Equal(new[] { "a1", "a2" }, jobs.Select(job => File.ReadAllText(Path.Combine(job.DownloadPath.Replace('\\', '/'), "a.txt"))).OrderBy(text => text));
        }

        [Fact]
        public void SuspendedJobWaitsForResumeAndForceExitIsRecorded()
        {
            string sessionId = fixture.Logon();
            SharePoint share = fixture.SharePoint(sessionId, "share1");
            ArchiveContent docs = fixture.ListFolder(sessionId, share, "", DateTime.Now).Single(c => c.Name == "docs");
            DownloadJobBatch batch = DownloadJobBatch.getInstance();

            AliveJob resumed = Queue(sessionId, new AliveJob(share, docs, "", DateTime.Now));
            // Suspended before it starts, so ExecJob blocks instead of downloading.
            batch.Suspend(resumed);
            var thread = new Thread(() => batch.ExecJob(sessionId, resumed));
            thread.Start();
            // Still running after one second with nothing written yet shows that the job waits for
            // Resume.
            Assert.False(thread.Join(1000));
            Assert.False(Directory.Exists(Path.Combine(downloadDir, "docs")));
            batch.Resume(resumed);
            // After Resume the job runs to its end and is recorded as ended normally.
            Assert.True(thread.Join(60000));
            Assert.Equal(DLJobStatus.End_Normal, CompletedRow(resumed).Status);

            AliveJob stopped = Queue(sessionId, new AliveJob(share, docs, "", DateTime.Now));
            // The second job is suspended the same way, then force-exited while it waits.
            batch.Suspend(stopped);
            thread = new Thread(() => batch.ExecJob(sessionId, stopped));
            thread.Start();
            Assert.False(thread.Join(500));
            batch.ForceExit(stopped);
            Assert.True(thread.Join(60000));
            // Recorded with End_ForceExit and removed from the alive list, as on a normal end.
            Assert.Equal(DLJobStatus.End_ForceExit, CompletedRow(stopped).Status);
            Assert.DoesNotContain(stopped, SettingManager.getInstance().getSetting<AliveJobList>().Jobs);
        }

        /// <summary>
        /// Logging out makes the next listing call fail, so ContentListCreator reports an error for
        /// docs through OnError. The handler's return value decides the outcome: -1 leaves the list
        /// incomplete, and 0 lets it complete.
        /// </summary>
        [Theory]
        [InlineData(-1, false)]
        [InlineData(0, true)]
        public void ListingErrorAsksAndAnswerIsKept(int answer, bool complete)
        {
            string sessionId = fixture.Logon();
            SharePoint share = fixture.SharePoint(sessionId, "share1");
            ArchiveContent docs = fixture.ListFolder(sessionId, share, "", DateTime.Now).Single(c => c.Name == "docs");
            var login = SessionManager.getInstance().getSession(sessionId).CreateClient<ExplorerLoginServiceClient>();
            login.Logout(sessionId);

            var creator = new ContentListCreator(sessionId);
            var asked = new List<string>();
            var ended = new ManualResetEventSlim();
            bool? isComplete = null;
            creator.OnError += (path, error) => { asked.Add(path); return answer; };
            creator.OnEnd += (job, result) => { isComplete = result; ended.Set(); };
            creator.Start(new AliveJob(share, docs, "", DateTime.Now));

            Assert.True(ended.Wait(60000));
            // Asked once, with the path of the folder that failed.
            Assert.Equal(new[] { "docs" }, asked);
            Assert.Equal(complete, isComplete);
        }

        /// <summary>
        /// Two completed lists with dates in their names; the property orders all lists by name,
        /// newest first, so 20000102 comes before 20000101.
        /// </summary>
        [Fact]
        public void CompletedListsComeNewestFirst()
        {
            string older = Path.Combine(ClientEnvironment.USER_JOB_SETTING_DIR_PATH, "complete20000101.csv");
            string newer = Path.Combine(ClientEnvironment.USER_JOB_SETTING_DIR_PATH, "complete20000102.csv");
            // Empty files hold no rows, so they would add nothing to CompletedRows for other
            // tests; finally deletes them anyway.
            File.WriteAllText(older, "");
            File.WriteAllText(newer, "");
            try
            {
                List<string> names = ClientEnvironment.USER_JOB_COMPLETE_LIST_FILES.Select(file => file.Name).ToList();
                Assert.True(names.IndexOf("complete20000102.csv") < names.IndexOf("complete20000101.csv"));
                // The whole sequence must be in descending name order, not only these two files.
                Assert.Equal(names.OrderByDescending(name => name), names);
            }
            finally
            {
                File.Delete(older);
                File.Delete(newer);
            }
        }
    }
}
