/*
 * Describes one unfinished download job: the share point and content to fetch, the folder holding
 * it, and the backup time to read. It also holds the status, the target folder and a flat list of
 * files whose sizes are filled in later by ContentListCreator. Jobs are stored inside
 * AliveJobList, so the type keeps a parameterless constructor and settable properties for
 * serialization. The four-argument constructor starts a job in the CreateList state.
 */
using Client.ServiceReference.TMS;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Client.download
{
    /// <summary>
    /// 一覧作成中・待機中・実行中・一時停止中のダウンロードジョブ
    /// </summary>
    public class AliveJob
    {
        /// <summary>
        /// ダウンロードするファイル
        /// </summary>
        public class DLFile
        {
            /// <summary>
            /// 共有ポイント配下のパス
            /// </summary>
            public string Path { get; set; }

            /// <summary>
            /// ファイルを保持するバックアップの ID
            /// </summary>
            public string ContentId { get; set; }

            /// <summary>
            /// These sizes are summed into TotalSize.
            /// </summary>
            public long Size { get; set; }
        }

        public SharePoint SharePoint { get; set; }

        /// <summary>
        /// ダウンロード対象のファイルまたはフォルダ
        /// </summary>
        public ArchiveContent ArchiveContent { get; set; }

        /// <summary>
        /// 対象のあるフォルダ（共有ポイント配下のパス）
        /// </summary>
        public string DirPath { get; set; }

        /// <summary>
        /// 参照日時
        /// </summary>
        public DateTime SettingDate { get; set; }

        public DLJobStatus Status { get; set; }

        /// <summary>
        /// ダウンロード先フォルダ（実行開始時に決まる）
        /// </summary>
        public string DownloadPath { get; set; }

        /// <summary>
        /// ダウンロードするファイルの一覧（ContentListCreator が作成する）
        /// </summary>
        public List<DLFile> Files { get; set; } = new List<DLFile>();

        /// <summary>
        /// ダウンロードするファイルの合計サイズ
        /// </summary>
        public long TotalSize
        {
            // The total is computed again on every read: 0 while Files is empty, and sizes 100 and
            // 250 give 350.
            get { return Files.Sum(file => file.Size); }
        }

        public AliveJob()
        {
        }

        public AliveJob(SharePoint sharePoint, ArchiveContent content, string dirPath, DateTime date)
        {
            SharePoint = sharePoint;
            ArchiveContent = content;
            // A null folder becomes empty, so path joins and the later Substring on DirPath.Length
            // in the batch do not fail.
            DirPath = dirPath ?? "";
            SettingDate = date;
            Status = DLJobStatus.CreateList;
        }
    }
}
