/*
 * Sets up one archive server for all "server" tests. The constructor writes a tree of backups
 * under a unique temporary root, starts ArchiveServer on Port with one account and loads the
 * client settings; Dispose stops the server and deletes the root. Tests log on through Logon,
 * which builds the connection as the logon dialog does and waits on the open task with Run. They
 * then use SharePoint and ListFolder to find what to download. The assembly attribute runs tests
 * one at a time, since they share singletons such as SessionManager and SettingManager.
 */
using Client.ServiceReference;
using Client.ServiceReference.TMS;
using Client.Setting;
using Client.UI;
using Client.UI.Browse;
using Client.UI.Logon;
using Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Ties the "server" collection to one ServerFixture instance shared by its test classes.
    /// </summary>
    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }

    /// <summary>
    /// The archive server's stand-in on this machine (port: ARCHIVE_SERVER_PORT, else 18443), serving an
    /// archive made here, and the client's settings loaded as the program's start loads them.
    /// </summary>
    public class ServerFixture : IDisposable
    {
        /// <summary>
        /// Backup times; each backup's folder name is its time in yyyyMMddHHmmss form.
        /// </summary>
        public static readonly DateTime FirstBackup = new DateTime(2024, 1, 1, 9, 0, 0);
        public static readonly DateTime SecondBackup = new DateTime(2024, 2, 1, 9, 0, 0);
        /// <summary>
        /// Counts for srv2/many: f.txt gets one version per day for ManyVersions days, and the
        /// first backup holds ManyFiles empty files.
        /// </summary>
        public const int ManyVersions = 130;
        public const int ManyFiles = 150;

        /// <summary>
        /// A new GUID per fixture keeps each run's files apart from earlier or concurrent runs.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "explorer-tests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// One and a half download pieces, so the file is larger than one piece and not a whole
        /// number of pieces.
        /// </summary>
        public readonly byte[] BigFile = new byte[DownloadJobBatchPieceSize() * 3 / 2];
        private readonly IDisposable server;

        public ServerFixture()
        {
            // The fixed seed gives the same content on every run.
            new Random(1).NextBytes(BigFile);
            string archive = Path.Combine(Root, "archive");
            foreach (DateTime backup in new[] { FirstBackup, SecondBackup })
            {
                // The layout is archive/server/share/backup time/path, and each backup folder
                // holds the share as it was at that time.
                string dir = Path.Combine(archive, "srv1", "share1", backup.ToString("yyyyMMddHHmmss"));
                Write(dir, "docs/a.txt", backup == FirstBackup ? "a1" : "a2");
                Write(dir, "docs/sub/b.txt", "b");
                Write(dir, ".hidden.txt", "h");
                Directory.CreateDirectory(dir);
                // big.bin sits at the top of each backup folder.
                File.WriteAllBytes(Path.Combine(dir, "big.bin"), BigFile);
            }
            // new.txt exists only in the second backup, so a listing at the first time does not
            // show it.
            Write(Path.Combine(archive, "srv1", "share1", SecondBackup.ToString("yyyyMMddHHmmss")), "docs/new.txt", "new");
            Write(Path.Combine(archive, "srv1", "share2", FirstBackup.ToString("yyyyMMddHHmmss")), "x.txt", "x");
            for (int i = 0; i < ManyVersions; i++)
            {
                // Day i gets the content "v" + i; for example, the 130th folder holds "v129".
                Write(Path.Combine(archive, "srv2", "many", FirstBackup.AddDays(i).ToString("yyyyMMddHHmmss")), "f.txt", "v" + i);
            }
            for (int i = 0; i < ManyFiles; i++)
            {
                // Names run from 000 to 149, zero-padded, so name order equals number order.
                Write(Path.Combine(archive, "srv2", "many", FirstBackup.ToString("yyyyMMddHHmmss")), "list/" + i.ToString("000") + ".txt", "");
            }
            // The server serves this tree; its only account is alice in domain corp with the
            // password secret.
            server = ArchiveServer.Server.Start(Port, archive, new Dictionary<string, string> { { "alice@corp", "secret" } });
            // Loaded after the server has started.
            App.LoadSettings();
        }

        private static int DownloadJobBatchPieceSize()
        {
            return Client.download.DownloadJobBatch.PIECE_SIZE;
        }

        private static void Write(string dir, string path, string text)
        {
            string file = Path.Combine(dir, path);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, text);
        }

        public static int Port
        {
            // int.Parse throws if the variable is set but is not a number.
            get { return int.Parse(Environment.GetEnvironmentVariable("ARCHIVE_SERVER_PORT") ?? "18443"); }
        }

        /// <summary>
        /// The connection as the logon setting dialog saves it.
        /// </summary>
        public static LogonSettingDialogModel Connection(int port)
        {
            return new LogonSettingDialogModel { AccessPoint_IP = "localhost:" + port, Domain = "corp" };
        }

        /// <summary>
        /// Logs on as LogonWindow.Logon does; returns the open task, run to its end.
        /// </summary>
        public static CancellableTask<Client.ServiceReference.TMSSys.ExplorerLoginServiceClient> Logon(int port, string password, out IList<Exception> errors)
        {
            LogonSettingDialogModel connection = Connection(port);
            var user = new LogonWindowModel { AccessUser = "alice" };
            user.AccessPass = password;
            // With domain "corp" the container is "alice@corp", the account the server knows.
            string container = string.IsNullOrEmpty(connection.Domain) ? user.AccessUser : string.Format("{0}@{1}", user.AccessUser, connection.Domain);
            var task = SessionManager.getInstance().CreateOpenTask(connection, container, user.AccessPass);
            // Runs the open task to its end; on success errors stays null and the task's Container
            // holds the session id.
            errors = Run(task);
            return task;
        }

        public string Logon()
        {
            IList<Exception> errors;
            var task = Logon(Port, "secret", out errors);
            Assert.Null(errors);
            // The open task's Container is the session id that the other calls take.
            return (string)task.Container;
        }

        /// <summary>
        /// Starts the task as the windows do and waits for its end; the errors, or null.
        /// </summary>
        public static IList<Exception> Run<T>(CancellableTask<T> task)
        {
            var done = new ManualResetEventSlim();
            IList<Exception> errors = null;
            // Handlers are added before Start, so a task that ends at once is not missed; every
            // kind of ending sets the event.
            task.OnComplete += (t, c) => done.Set();
            task.OnCancel += (t, c) => done.Set();
            // Only OnError fills errors, so both cancel and completion give null.
            task.OnError += (t, c, e) => { errors = e; done.Set(); };
            task.Start(true);
            // Fails the test if the task has not ended after 60 s.
            Assert.True(done.Wait(60000));
            return errors;
        }

        public SharePoint SharePoint(string sessionId, string name)
        {
            var task = SessionManager.getInstance().getSession(sessionId).CreateClientTask<ExplorerTimeMachineServiceClient>((t, client) =>
            {
                // Runs inside the client task; the array is read from Container once Run returns
                // with no error.
                t.Container = client.GetAllSharePoints(sessionId);
            });
            Assert.Null(Run(task));
            // Single fails the test when the name matches no share or more than one.
            return ((SharePoint[])task.Container).Single(sp => sp.Name == name);
        }

        /// <summary>
        /// A folder's contents at a time, page by page, as ContentListPanel.ShowContentList fetches them.
        /// </summary>
        public List<ArchiveContent> ListFolder(string sessionId, SharePoint sharePoint, string dirPath, DateTime date)
        {
            var model = new ContentListPanelModel();
            var client = SessionManager.getInstance().getSession(sessionId).CreateClient<ExplorerTimeMachineServiceClient>();
            var list = new List<ArchiveContent>();
            int offset = 0;
            // Pages of 100 are fetched until one comes back empty: 150 entries take calls at
            // offsets 0, 100 and 200, the last returning none.
            int limit = 100;
            ArchiveContent[] ret;
            do
            {
                // Sort and order come from a fresh panel model, so the listing uses its defaults.
                ret = client.GetArchiveContents(sessionId, sharePoint.Id, sharePoint.getVVAULTdrivePath(dirPath), date, model.Sort, model.Order, offset, limit);
                list.AddRange(ret);
                offset += limit;
            } while (ret.Length > 0);
            client.Close();
            return list;
        }

        public void Dispose()
        {
            server.Dispose();
            // Deletes the archive together with every per-test download folder under Root.
            Directory.Delete(Root, true);
        }
    }
}
