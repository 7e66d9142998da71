// Part of the stand-in of the archive server (for tests and trying the explorer client on this machine).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace ArchiveServer
{
    /// <summary>
    /// アーカイブフォルダーの読み取り。
    /// Layout: &lt;archive&gt;/&lt;server&gt;/&lt;share&gt;/&lt;yyyyMMddHHmmss&gt;/...
    /// </summary>
    internal class ArchiveStore
    {
        private const string BackupNameFormat = "yyyyMMddHHmmss";

        private readonly string root;

        public ArchiveStore(string archiveDir)
        {
            root = Path.GetFullPath(archiveDir);
        }

        /// <summary>
        /// 一つのバックアップ (日時付きフォルダー)
        /// </summary>
        public class Backup
        {
            public string Name { get; set; }

            public DateTime Date { get; set; }

            public string Dir { get; set; }
        }

        /// <summary>
        /// 共有ポイントの一覧 (server, share の順)
        /// </summary>
        public SharePoint[] GetSharePoints()
        {
            var list = new List<SharePoint>();
            if (!Directory.Exists(root))
            {
                return list.ToArray();
            }
            foreach (var serverDir in Directory.GetDirectories(root))
            {
                string server = Path.GetFileName(serverDir);
                foreach (var shareDir in Directory.GetDirectories(serverDir))
                {
                    string share = Path.GetFileName(shareDir);
                    list.Add(new SharePoint
                    {
                        Id = server + "/" + share,
                        Name = share,
                        ServerName = server,
                        ServerDisplayName = server,
                    });
                }
            }
            return list
                .OrderBy(s => s.ServerName, StringComparer.OrdinalIgnoreCase)
                .ThenBy(s => s.Name, StringComparer.OrdinalIgnoreCase)
                .ToArray();
        }

        /// <summary>
        /// 共有ポイント ID から共有ポイントを探す。見つからなければ null。
        /// </summary>
        public SharePoint FindSharePoint(string sharePointId)
        {
            if (string.IsNullOrEmpty(sharePointId))
            {
                return null;
            }
            return GetSharePoints().FirstOrDefault(s => s.Id == sharePointId);
        }

        /// <summary>
        /// 共有ポイントのバックアップ一覧 (古い順)。名前が日時でないフォルダーは無視する。
        /// </summary>
        public List<Backup> GetBackups(SharePoint sharePoint)
        {
            string shareDir = Path.Combine(root, sharePoint.ServerName, sharePoint.Name);
            var list = new List<Backup>();
            if (!Directory.Exists(shareDir))
            {
                return list;
            }
            foreach (var dir in Directory.GetDirectories(shareDir))
            {
                string name = Path.GetFileName(dir);
                DateTime date;
                if (name.Length == BackupNameFormat.Length
                    && DateTime.TryParseExact(name, BackupNameFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                {
                    list.Add(new Backup { Name = name, Date = DateTime.SpecifyKind(date, DateTimeKind.Local), Dir = dir });
                }
            }
            return list.OrderBy(b => b.Date).ToList();
        }

        /// <summary>
        /// ファイルシステムのエントリを ArchiveContent にする。
        /// </summary>
        public static ArchiveContent ToContent(Backup backup, FileSystemInfo info)
        {
            var attributes = info.Attributes;
            bool hidden = (attributes & FileAttributes.Hidden) != 0;
            bool system = (attributes & FileAttributes.System) != 0;
            var file = info as FileInfo;
            return new ArchiveContent
            {
                Id = backup.Name,
                Name = info.Name,
                IsFolder = file == null,
                Size = file != null ? file.Length : 0,
                BackupDate = backup.Date,
                UpdateDate = info.LastWriteTime,
                IsHidden = hidden,
                IsOSProtected = hidden && system,
            };
        }
    }
}
