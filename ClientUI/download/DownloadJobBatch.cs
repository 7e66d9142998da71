/*
 * Runs waiting download jobs one at a time on one background thread and moves each finished job to
 * the CSV completion list. The run loop takes the first waiting job from AliveJobList, or blocks
 * on notice until Notice, Resume or Stop signals. ExecJob chooses the target folder and fetches
 * each file in 1 MiB pieces. It calls waitResume before the job and before every piece, where a
 * suspended job blocks and a forced exit or batch stop becomes CancelException. Status changes go
 * through setStatus, which saves the list and pulses suspendLock; lockObj guards the list and
 * statuses, while suspendLock only carries wake-ups.
 */
using Client.ServiceReference;
using Client.ServiceReference.TMS;
using Client.Setting;
using Client.UI;
using Client.UI.Browse;
using Common;
using IOW;
using System;
using System.IO;
using System.Linq;
using System.Threading;

namespace Client.download
{
    /// <summary>
    /// 待機中のダウンロードジョブを順に実行するバッチ
    /// </summary>
    public class DownloadJobBatch
    {
        private static ILogger logger = LogManager.GetLogger();

        private static readonly DownloadJobBatch instance = new DownloadJobBatch();

        /// <summary>
        /// ファイルデータ取得 1 回あたりのバイト数
        /// </summary>
        internal const int PIECE_SIZE = 1024 * 1024;

        /// <summary>
        /// 待機中のジョブがあることの通知
        /// </summary>
        private readonly AutoResetEvent notice = new AutoResetEvent(false);

        /// <summary>
        /// 一時停止中のジョブを再開させるためのロック
        /// </summary>
        private readonly object suspendLock = new object();

        private Thread thread;

        /// <summary>
        /// The flag is set by Stop on another thread and read by the worker and waitResume.
        /// </summary>
        private volatile bool isStop;

        /// <summary>
        /// 実行中のジョブ
        /// </summary>
        private volatile AliveJob current;

        private DownloadJobBatch()
        {
        }

        public static DownloadJobBatch getInstance()
        {
            return instance;
        }

        /// <summary>
        /// バッチのスレッドが動いているか
        /// </summary>
        public bool IsAlive
        {
            get { return thread != null && thread.IsAlive; }
        }

        /// <summary>
        /// ウィンドウのセッションでバッチを開始する。前回終了時に実行中だったジョブは待機に戻す
        /// </summary>
        public void Start(WindowBase window)
        {
            string sessionId = window.SessionID;
            if (thread != null)
            {
                // A previous thread only ends after Stop, so Stop must have been called first or
                // this Join does not return.
                thread.Join();
            }
            AliveJobList list = SettingManager.getInstance().getSetting<AliveJobList>();
            lock (list.lockObj)
            {
                // run only picks Wait jobs, so a job left in Exec by an earlier exit is put back
                // to Wait and later restarts from its first file.
                foreach (AliveJob job in list.Jobs.Where(job => job.Status == DLJobStatus.Exec))
                {
                    job.Status = DLJobStatus.Wait;
                }
            }
            // The flag is cleared before the thread starts, so run does not exit at once.
            isStop = false;
            // The session ID is captured, so the batch keeps using the session of the window that
            // started it.
            thread = new Thread(() => run(sessionId)) { IsBackground = true };
            thread.Start();
        }

        /// <summary>
        /// 待機中のジョブが追加されたことを通知する
        /// </summary>
        public void Notice()
        {
            notice.Set();
        }

        /// <summary>
        /// ジョブを一時停止する。実行中のジョブは再開されるまで待つ
        /// </summary>
        public void Suspend(AliveJob job)
        {
            // Other states are left alone, such as a job still listing or one already ended.
            if (job.Status == DLJobStatus.Wait || job.Status == DLJobStatus.Exec)
            {
                // A running job is only marked here, and its worker blocks at the next waitResume,
                // after the piece in progress.
                setStatus(job, DLJobStatus.Suspend);
            }
        }

        /// <summary>
        /// 一時停止したジョブを再開する
        /// </summary>
        public void Resume(AliveJob job)
        {
            if (job.Status == DLJobStatus.Suspend)
            {
                setStatus(job, DLJobStatus.Wait);
                // This wakes the run loop if it is idle; a running job that was suspended is woken
                // by setStatus's pulse instead.
                notice.Set();
            }
        }

        /// <summary>
        /// ジョブを強制終了する。実行中でなければその場で完了一覧へ移す（実行中なら実行側が移す）
        /// </summary>
        public void ForceExit(AliveJob job)
        {
            setStatus(job, DLJobStatus.End_ForceExit);
            // The running job is left to ExecJob, which sees End_ForceExit in waitResume, throws
            // CancelException and completes it once; completing it here as well would write it
            // twice.
            if (job != current)
            {
                complete(job);
            }
        }

        /// <summary>
        /// バッチを止める。実行中のジョブはエラー、待機中のジョブは一時停止となる
        /// </summary>
        public void Stop()
        {
            // The flag is set first, so the worker leaves both the suspend wait and the run loop
            // once it is woken below.
            isStop = true;
            AliveJobList list = SettingManager.getInstance().getSetting<AliveJobList>();
            lock (list.lockObj)
            {
                // Waiting jobs become suspended so the next Start does not pick them; the running
                // job ends as End_Error through CancelException in ExecJob.
                foreach (AliveJob job in list.Jobs.Where(job => job.Status == DLJobStatus.Wait))
                {
                    job.Status = DLJobStatus.Suspend;
                }
                SettingManager.getInstance().saveSettingFile(list);
            }
            lock (suspendLock)
            {
                // This wakes a download blocked on a suspended job so it sees isStop.
                Monitor.PulseAll(suspendLock);
            }
            // This wakes an idle run loop so it checks isStop again and returns.
            notice.Set();
        }

        /// <summary>
        /// 待機中または実行中のジョブがあるか
        /// </summary>
        public bool ExistAliveJob()
        {
            AliveJobList list = SettingManager.getInstance().getSetting<AliveJobList>();
            lock (list.lockObj)
            {
                return list.Jobs.Any(job => job.Status == DLJobStatus.Wait || job.Status == DLJobStatus.Exec);
            }
        }

        private void run(string sessionId)
        {
            AliveJobList list = SettingManager.getInstance().getSetting<AliveJobList>();
            while (!isStop)
            {
                AliveJob job;
                lock (list.lockObj)
                {
                    // FirstOrDefault follows list order, so jobs run in the order they were added.
                    job = list.Jobs.FirstOrDefault(j => j.Status == DLJobStatus.Wait);
                }
                if (job == null)
                {
                    // The loop blocks until the next signal; a job set to Wait without Notice or
                    // Resume waits for that signal too.
                    notice.WaitOne();
                }
                else
                {
                    ExecJob(sessionId, job);
                }
            }
        }

        /// <summary>
        /// ジョブのファイルをダウンロード先へ取得し、ジョブを完了一覧へ移す
        /// </summary>
        internal void ExecJob(string sessionId, AliveJob job)
        {
            DownloadSettingDialogModel setting = SettingManager.getInstance().getSetting<UserSetting>().download;
            // Without the extra folder, files go straight under the configured path and replace
            // existing files of the same name.
            job.DownloadPath = setting.Path;
            if (setting.IsAddDir)
            {
                // 先のダウンロードのフォルダと重ならない日時まで 1 秒ずつ進めて名付ける
                DateTime time = DateTime.Now;
                do
                {
                    // If a folder named after the current second already exists, the name for the
                    // next second is tried, and so on until one is free.
                    job.DownloadPath = PathW.Combine(setting.Path, time.ToString("yyyyMMddHHmmss"));
                    time = time.AddSeconds(1);
                } while (Directory.Exists(job.DownloadPath));
            }
            ExplorerTimeMachineServiceClient client = null;
            // current is set before the first wait so that ForceExit leaves completion to this
            // method.
            current = job;
            try
            {
                // The status is checked before the client is made, so a job suspended or forced to
                // exit while waiting never connects.
                waitResume(job);
                client = SessionManager.getInstance().getSession(sessionId).CreateClient<ExplorerTimeMachineServiceClient>();
                foreach (AliveJob.DLFile file in job.Files)
                {
                    download(sessionId, client, job, file);
                }
                // This is reached only when every file finished without a cancel or other error.
                job.Status = DLJobStatus.End_Normal;
            }
            catch (CancelException)
            {
                // CancelException comes from waitResume: during a batch stop the job ends as an
                // error, otherwise it was forced to exit.
                job.Status = isStop ? DLJobStatus.End_Error : DLJobStatus.End_ForceExit;
            }
            catch (Exception e)
            {
                logger.Error("ダウンロードに失敗しました：" + job.ArchiveContent.Name, e);
                job.Status = DLJobStatus.End_Error;
            }
            finally
            {
                // The client is aborted rather than closed on every outcome, and current is
                // cleared before complete runs.
                client?.Abort();
                current = null;
            }
            // Every outcome, whether success, error or cancel, reaches this single call, so the
            // job is written once to the completion list.
            complete(job);
        }

        /// <summary>
        /// 1 ファイルを、ジョブの対象配下のパスを保ってダウンロード先へ書き込む
        /// </summary>
        private void download(string sessionId, ExplorerTimeMachineServiceClient client, AliveJob job, AliveJob.DLFile file)
        {
            // The path is taken relative to the job's folder: DirPath "a" and file "a\b\c.txt"
            // give "b\c.txt", which lands under DownloadPath as "b\c.txt".
            string relative = file.Path.Substring(job.DirPath.Length).TrimStart('\\', '/');
            string target = PathW.Combine(job.DownloadPath, relative);
            Directory.CreateDirectory(PathW.GetDirectoryName(target));
            // FileMode.Create truncates an existing file, so a restarted job rewrites each file
            // from the start.
            using (var stream = new FileStream(target, FileMode.Create, FileAccess.Write))
            {
                FileData data;
                do
                {
                    waitResume(job);
                    // The stream's write position is also the server offset, so each request
                    // continues where the last piece ended.
                    data = client.GetArchiveFileData(new GetArchiveFileDataRequest
                    {
                        SessionId = sessionId,
                        SharePointId = job.SharePoint.Id,
                        ContentId = file.ContentId,
                        FileFullPath = job.SharePoint.getVVAULTdrivePath(file.Path),
                        Offset = stream.Position,
                        Length = PIECE_SIZE
                    });
                    // The loop ends on an empty piece or when the written length reaches FileSize:
                    // a 2.5 MiB file takes three requests, and an empty file takes one.
                    stream.Write(data.Data, 0, data.Data.Length);
                } while (data.Data.Length > 0 && stream.Position < data.FileSize);
            }
        }

        /// <summary>
        /// 一時停止中なら再開まで待つ。強制終了・バッチ停止なら CancelException
        /// </summary>
        private void waitResume(AliveJob job)
        {
            lock (suspendLock)
            {
                // The check loops because any pulse wakes the wait, including a status change of
                // another job.
                while (job.Status == DLJobStatus.Suspend && !isStop)
                {
                    Monitor.Wait(suspendLock);
                }
            }
            // This is checked after waking, so a stop or forced exit during suspension cancels
            // instead of resuming.
            if (isStop || job.Status == DLJobStatus.End_ForceExit)
            {
                throw new CancelException();
            }
            if (job.Status == DLJobStatus.Wait)
            {
                // The first pass moves a waiting job to Exec and later passes leave Exec alone; a
                // resumed job comes back as Wait and becomes Exec again here.
                setStatus(job, DLJobStatus.Exec);
            }
        }

        /// <summary>
        /// ジョブの状態を変えて保存し、通知する
        /// </summary>
        private void setStatus(AliveJob job, DLJobStatus status)
        {
            AliveJobList list = SettingManager.getInstance().getSetting<AliveJobList>();
            lock (list.lockObj)
            {
                // The status is set and the list saved under the same lock, so the saved file
                // holds the new status.
                job.Status = status;
                SettingManager.getInstance().saveSettingFile(list);
            }
            lock (suspendLock)
            {
                // Every waiter is pulsed, so a download blocked in waitResume checks its job
                // again.
                Monitor.PulseAll(suspendLock);
            }
            // Listeners are notified only after both locks are released.
            list.changed();
        }

        /// <summary>
        /// ジョブをその日の完了一覧へ書き、実行中一覧から除く
        /// </summary>
        private void complete(AliveJob job)
        {
            SettingManager manager = SettingManager.getInstance();
            AliveJobList list = manager.getSetting<AliveJobList>();
            lock (list.lockObj)
            {
                // The row is written while lockObj is held, so writing it and removing the job
                // happen together with respect to other callers.
                using (var writer = new CSVWriter(ClientEnvironment.USER_JOB_COMPLETE_LIST_PATH))
                {
                    writer.write(new CompleteJob(job).getList());
                }
                // The job is removed and the list saved only after the row is written, so if
                // writing throws the job stays in the alive list.
                list.Jobs.Remove(job);
                manager.saveSettingFile(list);
            }
            list.changed();
        }
    }
}
