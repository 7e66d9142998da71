/*
 * Walks a job's target on the server and fills its file list for the job's point in time. Start
 * runs create on a background thread; create clears the list and calls addContent. That method
 * adds a file directly, or pages through a folder's children and recurses into each one. The time
 * machine client is created on first use and created again after it faults. A listing error goes
 * to OnError, whose answer decides whether to skip that folder, skip all later failures, or stop.
 * ForceExit sets a flag and aborts the client so a blocked call returns, and it suppresses OnEnd.
 */
using Client.ServiceReference;
using Client.ServiceReference.TMS;
using Client.UI.Browse;
using Common;
using IOW;
using System;
using System.ServiceModel;
using System.Threading;

namespace Client.download
{
    /// <summary>
    /// ダウンロードジョブの対象が参照日時に含むファイルの一覧を作成する
    /// </summary>
    public class ContentListCreator
    {
        private static ILogger logger = LogManager.GetLogger();

        /// <summary>
        /// 一覧取得 1 回あたりの件数
        /// </summary>
        private const int LIMIT = 300;

        private readonly string sessionId;

        /// <summary>
        /// One client is shared by every recursive call and kept across pages; it stays null until
        /// the first folder listing.
        /// </summary>
        private ExplorerTimeMachineServiceClient client;

        /// <summary>
        /// 以降のエラーを無視するか
        /// </summary>
        private bool isIgnoreError;

        /// <summary>
        /// The field is volatile because ForceExit sets it from another thread while the worker
        /// reads it.
        /// </summary>
        private volatile bool isForceExit;

        /// <summary>
        /// 終了時のイベント（ジョブ、一覧を作成し終えたか）。強制終了時は呼ばれない
        /// </summary>
        public event Action<AliveJob, bool> OnEnd;

        /// <summary>
        /// 一覧取得エラー時のイベント（パス、エラー）。
        /// 戻り値 0：続行し以降のエラーを無視する、1：続行する、-1：中止する
        /// </summary>
        public event Func<string, Exception, int> OnError;

        public ContentListCreator(string sessionId)
        {
            this.sessionId = sessionId;
        }

        /// <summary>
        /// バックグラウンドで一覧の作成を開始する
        /// </summary>
        public void Start(AliveJob job)
        {
            // Each call starts its own thread, and the client and error flag live on the instance,
            // so every run started on it shares them.
            new Thread(() => create(job)) { IsBackground = true }.Start();
        }

        /// <summary>
        /// 一覧の作成を中止する
        /// </summary>
        public void ForceExit()
        {
            isForceExit = true;
            // Aborting breaks a pending GetArchiveContents call; the worker then finds isForceExit
            // set in its catch and returns false.
            client?.Abort();
        }

        private void create(AliveJob job)
        {
            job.Status = DLJobStatus.CreateList;
            // The list is cleared first, so a repeated listing does not keep files from an earlier
            // run.
            job.Files.Clear();
            bool isComplete = false;
            try
            {
                // The target's own path is its folder joined with its name, and every child path
                // is built from it.
                isComplete = addContent(job, PathW.Combine(job.DirPath, job.ArchiveContent.Name), job.ArchiveContent);
            }
            catch (Exception e)
            {
                logger.Error("ダウンロード一覧の作成に失敗しました", e);
            }
            finally
            {
                // The client is aborted whatever the outcome, including after an exception.
                client?.Abort();
            }
            if (!isForceExit)
            {
                // isComplete is false after an exception, a stop answer from OnError, or a forced
                // exit.
                OnEnd?.Invoke(job, isComplete);
            }
        }

        /// <summary>
        /// ファイルを一覧に加える。フォルダは配下を再帰的に加える
        /// </summary>
        /// <returns>中止したら false</returns>
        private bool addContent(AliveJob job, string path, ArchiveContent content)
        {
            if (isForceExit)
            {
                return false;
            }
            if (!content.IsFolder)
            {
                // A file is a leaf: its path, backup ID and size are recorded with no server call.
                job.Files.Add(new AliveJob.DLFile { Path = path, ContentId = content.Id, Size = content.Size });
                return true;
            }
            int offset = 0;
            ArchiveContent[] page;
            do
            {
                try
                {
                    // A channel in the Faulted state cannot be reused, so a new client is made
                    // from the current session.
                    if (client == null || client.State == CommunicationState.Faulted)
                    {
                        client = SessionManager.getInstance().getSession(sessionId).CreateClient<ExplorerTimeMachineServiceClient>();
                    }
                    // Children are requested sorted by name in ascending order, and offset counts
                    // the rows already read.
                    page = client.GetArchiveContents(sessionId, job.SharePoint.Id, job.SharePoint.getVVAULTdrivePath(path), job.SettingDate,
                        ContentListPanelModel.SORT_NAME, ContentListPanelModel.ORDER_ASC, offset, LIMIT);
                }
                catch (Exception e)
                {
                    if (isForceExit)
                    {
                        return false;
                    }
                    logger.Warn(path + " の一覧取得に失敗しました", e);
                    if (!isIgnoreError)
                    {
                        // With no handler the answer is -1, so the whole listing stops.
                        int answer = OnError != null ? OnError(path, e) : -1;
                        if (answer < 0)
                        {
                            return false;
                        }
                        // Answer 0 sets the flag so later failures are skipped without asking;
                        // answer 1 keeps asking.
                        isIgnoreError = answer == 0;
                    }
                    // Returning true skips only this folder's remaining pages, and files already
                    // added from it stay in the list.
                    return true;
                }
                foreach (ArchiveContent child in page)
                {
                    if (!addContent(job, PathW.Combine(path, child.Name), child))
                    {
                        return false;
                    }
                }
                // A full page of 300 means more may follow: 650 children are read as 300, 300 and
                // 50, and exactly 600 ends with an empty third page.
                offset += page.Length;
            } while (page.Length == LIMIT);
            return true;
        }
    }
}
