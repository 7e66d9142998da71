/*
 * Drives the client's browsing calls against the archive server held by the shared ServerFixture.
 * Each test first logs on through the fixture to get a session id, then reaches the time-machine
 * service through a client built from that session. Results are checked either through the UI
 * model a window uses or as raw ArchiveContent lists, so the expected names, orders and dates
 * depend on the archive content the fixture prepares. Two tests repeat the call sequences of the
 * windows named in their comments.
 */
using Client.ServiceReference;
using Client.ServiceReference.TMS;
using Client.UI.Browse;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// xUnit passes the fixture of the "server" collection to the constructor, and tests in one
    /// collection run one after another rather than in parallel.
    /// </summary>
    [Collection("server")]
    public class BrowseTests
    {
        private readonly ServerFixture fixture;

        public BrowseTests(ServerFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void SharePointsAreGroupedByServer()
        {
            string sessionId = fixture.Logon();
            // BrowseWindow.CallSharePointListPanel
            var task = SessionManager.getInstance().getSession(sessionId).CreateClientTask<ExplorerTimeMachineServiceClient>((task1, client) =>
            {
                task1.Container = client.GetAllSharePoints(sessionId);
            });
            // Run returning null counts as success here; the share-point array is then read back
            // from the task's Container, where the lambda left it.
            Assert.Null(ServerFixture.Run(task));
            var model = new SharePointListPanelModel();
            model.setServerList((SharePoint[])task.Container);

            // Expects the fixture's archive to hold servers srv1 and srv2, with share1 and share2
            // under srv1, each list in that order.
            Assert.Equal(new[] { "srv1", "srv2" }, model.ServerList.Select(server => server.Name));
            Assert.Equal(new[] { "share1", "share2" }, model.ServerList[0].SharePoints.Select(sp => sp.Name));
        }

        [Fact]
        public void FolderIsListedAsTheBackupAtThatTimeHoldsIt()
        {
            string sessionId = fixture.Logon();
            SharePoint share = fixture.SharePoint(sessionId, "share1");

            // At DateTime.Now the latest backup applies; the expected order puts the dot-file
            // first, as '.' sorts before letters.
            List<ArchiveContent> root = fixture.ListFolder(sessionId, share, "", DateTime.Now);
            Assert.Equal(new[] { ".hidden.txt", "big.bin", "docs" }, root.Select(c => c.Name));
            Assert.True(root[0].IsHidden);
            Assert.True(root[2].IsFolder);

            // One minute before SecondBackup only the first backup counts, so new.txt is absent
            // and the entry's BackupDate is FirstBackup.
            List<ArchiveContent> first = fixture.ListFolder(sessionId, share, "docs", ServerFixture.SecondBackup.AddMinutes(-1));
            Assert.Equal(new[] { "a.txt", "sub" }, first.Select(c => c.Name));
            Assert.Equal(ServerFixture.FirstBackup, first[0].BackupDate);
            List<ArchiveContent> second = fixture.ListFolder(sessionId, share, "docs", DateTime.Now);
            Assert.Equal(new[] { "a.txt", "new.txt", "sub" }, second.Select(c => c.Name));
            // Subfolders are addressed with a backslash separator.
            Assert.Equal(new[] { "b.txt" }, fixture.ListFolder(sessionId, share, @"docs\sub", DateTime.Now).Select(c => c.Name));
            // Before the first backup nothing exists yet, and the call must give an empty list
            // rather than fail.
            Assert.Empty(fixture.ListFolder(sessionId, share, "docs", ServerFixture.FirstBackup.AddMinutes(-1)));
        }

        [Fact]
        public void FolderIsListedPageByPage()
        {
            string sessionId = fixture.Logon();
            SharePoint share = fixture.SharePoint(sessionId, "many");

            // A time exactly equal to FirstBackup must still select that backup.
            List<ArchiveContent> list = fixture.ListFolder(sessionId, share, "list", ServerFixture.FirstBackup);

            // Three-digit names keep text order equal to number order, e.g. 007.txt before
            // 010.txt, so the full unbroken sequence shows no page was lost or repeated.
            Assert.Equal(Enumerable.Range(0, ServerFixture.ManyFiles).Select(i => i.ToString("000") + ".txt"), list.Select(c => c.Name));
        }

        [Fact]
        public void VersionsPastTheFirstPageAreListed()
        {
            string sessionId = fixture.Logon();
            SharePoint share = fixture.SharePoint(sessionId, "many");
            ArchiveContent content = fixture.ListFolder(sessionId, share, "", DateTime.Now).Single(c => c.Name == "f.txt");
            var client = SessionManager.getInstance().getSession(sessionId).CreateClient<ExplorerTimeMachineServiceClient>();

            // ArchListWindow.ShowVersionList
            var versions = new List<ArchiveContent>();
            // Page size starts at 100 and becomes 300 once start reaches 100, giving offsets 0,
            // 100, 400, 700 and so on; the loop stops only after a page comes back empty, so one
            // extra call is always made.
            int start = 0;
            int count = 100;
            ArchiveContent[] contents;
            do
            {
                contents = client.GetArchiveFileVersions(sessionId, share.Id, content.Id, share.getVVAULTdrivePath("f.txt"), start, count);
                versions.AddRange(contents);
                start += count;
                if (start == 100)
                {
                    count = 300;
                }
            } while (contents.Length > 0);

            // Distinct backup dates must match ManyVersions, so versions beyond the first 100 have
            // to be reached.
            Assert.Equal(ServerFixture.ManyVersions, versions.Select(v => v.BackupDate).Distinct().Count());
        }
    }
}
