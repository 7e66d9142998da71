/*
 * Snapshot of a finished job, stored as one CSV row in the completion list. The copying
 * constructor takes the job's final state and stamps the end time. getList flattens the job into
 * sixteen text fields and setList reads them back by position, so the two must change together.
 * Dates use the round-trip "o" format with the invariant culture, so they parse back unchanged
 * whatever the user's locale.
 */
using Client.ServiceReference.TMS;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Client.download
{
    /// <summary>
    /// 終了したダウンロードジョブ（完了一覧 CSV の 1 行）
    /// </summary>
    public class CompleteJob
    {
        public DLJobStatus Status { get; set; }

        /// <summary>
        /// 終了日時
        /// </summary>
        public DateTime EndDate { get; set; }

        public SharePoint SharePoint { get; set; }

        public ArchiveContent ArchiveContent { get; set; }

        public string DirPath { get; set; }

        public DateTime SettingDate { get; set; }

        public string DownloadPath { get; set; }

        public long TotalSize { get; set; }

        public CompleteJob()
        {
        }

        public CompleteJob(AliveJob job)
        {
            Status = job.Status;
            // DateTime.Now is local time, and the "o" format keeps its Local kind and offset in
            // the CSV.
            EndDate = DateTime.Now;
            SharePoint = job.SharePoint;
            ArchiveContent = job.ArchiveContent;
            DirPath = job.DirPath;
            SettingDate = job.SettingDate;
            DownloadPath = job.DownloadPath;
            // The total is copied as a number because the file list itself is not written to the
            // row.
            TotalSize = job.TotalSize;
        }

        /// <summary>
        /// CSV の 1 行から値を設定する
        /// </summary>
        public void setList(IList<string> row)
        {
            int i = 0;
            // Enum.Parse expects the name written by Status.ToString(), such as End_Normal.
            Status = (DLJobStatus)Enum.Parse(typeof(DLJobStatus), row[i++]);
            EndDate = toDate(row[i++]);
            // Field positions must match getList: indices 2 to 5 are the share point and 6 to 11
            // the content.
            SharePoint = new SharePoint { Id = row[i++], Name = row[i++], ServerName = row[i++], ServerDisplayName = row[i++] };
            ArchiveContent = new ArchiveContent
            {
                Id = row[i++],
                Name = row[i++],
                IsFolder = bool.Parse(row[i++]),
                Size = long.Parse(row[i++]),
                BackupDate = toDate(row[i++]),
                UpdateDate = toDate(row[i++])
            };
            DirPath = row[i++];
            SettingDate = toDate(row[i++]);
            DownloadPath = row[i++];
            // A row with fewer than sixteen fields throws at the first missing index, and extra
            // fields are ignored.
            TotalSize = long.Parse(row[i++]);
        }

        /// <summary>
        /// CSV の 1 行にする
        /// </summary>
        public List<string> getList()
        {
            return new List<string>
            {
                Status.ToString(), toText(EndDate),
                SharePoint.Id, SharePoint.Name, SharePoint.ServerName, SharePoint.ServerDisplayName,
                ArchiveContent.Id, ArchiveContent.Name, ArchiveContent.IsFolder.ToString(), ArchiveContent.Size.ToString(),
                toText(ArchiveContent.BackupDate), toText(ArchiveContent.UpdateDate),
                DirPath, toText(SettingDate), DownloadPath, TotalSize.ToString()
            };
        }

        private static string toText(DateTime date)
        {
            // The "o" format keeps fractional seconds and the Kind, so a local time is written
            // with its offset.
            return date.ToString("o", CultureInfo.InvariantCulture);
        }

        private static DateTime toDate(string text)
        {
            // RoundtripKind restores the Kind recorded by "o", so a written date reads back equal.
            return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        }
    }
}
