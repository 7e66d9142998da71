// Part of the stand-in of the archive server (for tests and trying the explorer client on this machine).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;

namespace ArchiveServer
{
    /// <summary>
    /// 両サービスの実装 (one instance serves both contracts, called from many threads)
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, IncludeExceptionDetailInFaults = false)]
    public class ArchiveService : IExplorerLoginService, IExplorerTimeMachineService
    {
        private readonly ArchiveStore store;

        private readonly Dictionary<string, string> accounts;

        private readonly ConcurrentDictionary<string, bool> sessions = new ConcurrentDictionary<string, bool>();

        public ArchiveService(string archiveDir, IDictionary<string, string> accounts)
        {
            store = new ArchiveStore(archiveDir);
            this.accounts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (accounts != null)
            {
                foreach (var pair in accounts)
                {
                    this.accounts[pair.Key] = pair.Value;
                }
            }
        }

        #region ExplorerLoginService

        public string Login(string userName, string passWord, int[] version)
        {
            string expected;
            if (userName == null || passWord == null || !accounts.TryGetValue(userName, out expected) || expected != passWord)
            {
                throw Faults.LoginFailed();
            }
            string sessionId = Guid.NewGuid().ToString();
            sessions[sessionId] = true;
            return sessionId;
        }

        public void Logout(string sessionId)
        {
            bool dummy;
            if (sessionId == null || !sessions.TryRemove(sessionId, out dummy))
            {
                throw Faults.InvalidSession();
            }
        }

        #endregion

        #region ExplorerTimeMachineService

        public SharePoint[] GetAllSharePoints(string sessionId)
        {
            CheckSession(sessionId);
            return store.GetSharePoints();
        }

        public ArchiveContent[] GetArchiveContents(string sessionId, string sharePointId, string folderFullPath, DateTime time, string sortKey, string sortOrder, int offset, int limit)
        {
            CheckSession(sessionId);
            var sharePoint = GetSharePoint(sharePointId);
            var segments = ParsePath(sharePoint, folderFullPath);

            // time 以前で最新のバックアップ
            DateTime when = time.Kind == DateTimeKind.Utc ? time.ToLocalTime() : time;
            var backup = store.GetBackups(sharePoint).LastOrDefault(b => b.Date <= when);
            if (backup == null)
            {
                return new ArchiveContent[0];
            }
            var dir = new DirectoryInfo(Combine(backup.Dir, segments));
            if (!dir.Exists)
            {
                return new ArchiveContent[0];
            }
            var contents = dir.GetFileSystemInfos().Select(info => ArchiveStore.ToContent(backup, info));
            return Sort(contents, sortKey, sortOrder).Skip(offset).Take(limit).ToArray();
        }

        public ArchiveContent[] GetArchiveFileVersions(string sessionId, string sharePointId, string contentId, string fileFullPath, int offset, int limit)
        {
            CheckSession(sessionId);
            var sharePoint = GetSharePoint(sharePointId);
            var segments = ParsePath(sharePoint, fileFullPath);
            if (segments.Length == 0)
            {
                return new ArchiveContent[0];
            }

            // 新しいバックアップから順に、そのファイルがあるものを返す
            var list = new List<ArchiveContent>();
            foreach (var backup in store.GetBackups(sharePoint).AsEnumerable().Reverse())
            {
                var file = new FileInfo(Combine(backup.Dir, segments));
                if (file.Exists)
                {
                    list.Add(ArchiveStore.ToContent(backup, file));
                }
            }
            return list.Skip(offset).Take(limit).ToArray();
        }

        public FileData GetArchiveFileData(GetArchiveFileDataRequest request)
        {
            if (request == null)
            {
                throw Faults.InvalidSession();
            }
            CheckSession(request.SessionId);
            var sharePoint = GetSharePoint(request.SharePointId);
            var segments = ParsePath(sharePoint, request.FileFullPath);
            if (request.Offset < 0 || request.Length < 0)
            {
                throw Faults.Bad("オフセットまたは長さが正しくありません。");
            }

            var backup = store.GetBackups(sharePoint).FirstOrDefault(b => b.Name == request.ContentId);
            if (backup == null || segments.Length == 0)
            {
                throw Faults.NotFound();
            }
            var file = new FileInfo(Combine(backup.Dir, segments));
            if (!file.Exists)
            {
                throw Faults.NotFound();
            }

            using (var stream = new FileStream(file.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                long fileSize = stream.Length;
                long available = Math.Max(0, fileSize - request.Offset);
                var data = new byte[(int)Math.Min(available, request.Length)];
                if (data.Length > 0)
                {
                    stream.Seek(request.Offset, SeekOrigin.Begin);
                    int read = 0;
                    while (read < data.Length)
                    {
                        int n = stream.Read(data, read, data.Length - read);
                        if (n <= 0)
                        {
                            break;
                        }
                        read += n;
                    }
                    if (read < data.Length)
                    {
                        Array.Resize(ref data, read);
                    }
                }
                return new FileData { Data = data, FileSize = fileSize };
            }
        }

        #endregion

        private void CheckSession(string sessionId)
        {
            if (sessionId == null || !sessions.ContainsKey(sessionId))
            {
                throw Faults.InvalidSession();
            }
        }

        private SharePoint GetSharePoint(string sharePointId)
        {
            var sharePoint = store.FindSharePoint(sharePointId);
            if (sharePoint == null)
            {
                throw Faults.Bad("共有ポイントが見つかりません。");
            }
            return sharePoint;
        }

        /// <summary>
        /// \\server\share[\sub\path] を検査し、共有ポイント以下の部分をフォルダー名の配列で返す。
        /// </summary>
        private static string[] ParsePath(SharePoint sharePoint, string fullPath)
        {
            if (fullPath == null || !fullPath.StartsWith(@"\\", StringComparison.Ordinal))
            {
                throw Faults.Bad("パスが正しくありません。");
            }
            var parts = fullPath.Substring(2).Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 2
                || !string.Equals(parts[0], sharePoint.ServerName, StringComparison.OrdinalIgnoreCase)
                || !string.Equals(parts[1], sharePoint.Name, StringComparison.OrdinalIgnoreCase))
            {
                throw Faults.Bad("パスが共有ポイントと一致しません。");
            }
            var rest = parts.Skip(2).ToArray();
            // ".." や "/" を含む名前で外へ出られないようにする
            foreach (var part in rest)
            {
                if (part == ".." || part == "." || part.IndexOf('/') >= 0 || part.IndexOf('\0') >= 0)
                {
                    throw Faults.Bad("パスが正しくありません。");
                }
            }
            return rest;
        }

        private static string Combine(string dir, string[] segments)
        {
            return segments.Length == 0 ? dir : Path.Combine(dir, Path.Combine(segments));
        }

        private static IEnumerable<ArchiveContent> Sort(IEnumerable<ArchiveContent> contents, string sortKey, string sortOrder)
        {
            var byName = StringComparer.OrdinalIgnoreCase;
            IOrderedEnumerable<ArchiveContent> sorted;
            switch (sortKey)
            {
                case "backup_date":
                    sorted = contents.OrderBy(c => c.BackupDate).ThenBy(c => c.Name, byName);
                    break;
                case "update_date":
                    sorted = contents.OrderBy(c => c.UpdateDate).ThenBy(c => c.Name, byName);
                    break;
                case "size":
                    sorted = contents.OrderBy(c => c.Size).ThenBy(c => c.Name, byName);
                    break;
                default:
                    sorted = contents.OrderBy(c => c.Name, byName);
                    break;
            }
            var list = sorted.ToList();
            if (sortOrder == "desc")
            {
                list.Reverse();
            }
            return list;
        }
    }
}
