/*
 * Shows running download jobs and the history of finished ones, and lets the user pause, resume,
 * cancel, retry or open them. StartShowList copies the shared AliveJobList into the
 * StatusWindowModel and subscribes to its JobListChanged event. On every change it replaces
 * AliveJobs on the UI thread and reloads history whenever the alive count drops. LoadCompList
 * reads each completion CSV file on a background task and adds its rows last line first; only the
 * newest reload, held in compListTask, may change the list. Clearing history deletes those files
 * under the AliveJobList lock and then empties the list.
 */
using Client.download;
using Client.Setting;
using Client.UI.Job;
using Common;
using IOW;
using Common.UI.Utility;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace Client.UI.Browse
{
    /// <summary>
    /// StatusWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class StatusWindow : WindowBase
    {
        private static ILogger logger = LogManager.GetLogger();
        /// <summary>
        /// Delay in milliseconds before a history reload triggered by a job leaving the alive list;
        /// the first load passes 0 instead.
        /// </summary>
        private static int WAIT_CSV_WRITE = 500;
        /// <summary>
        /// Number of alive jobs at the last update; a lower count on the next change is what
        /// triggers a history reload.
        /// </summary>
        private int currentAJLcnt;
        /// <summary>
        /// The newest history reload; an older reload still running no longer touches the list.
        /// </summary>
        private CancellableTask<string> compListTask;

        public StatusWindow(string sessionId)
            : base(sessionId)
        {
            this.InitializeComponent();
            this.Title = "ダウンロード状況 - " + AssemblyInfoUtility.GetVvaultExplorerVersionInfo();
            // The lists are filled during construction, so current jobs show as soon as the window
            // opens.
            StartShowList();
        }

        /// <summary>
        /// ダウンロード処理を一時停止する。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void JobPauseBtn_Click(object sender, RoutedEventArgs e)
        {
            // Pause, resume and cancel all act on the AliveJob bound to the clicked row, through
            // the shared DownloadJobBatch instance.
            AliveJob aj = (AliveJob)((Button)sender).DataContext;
            DownloadJobBatch.getInstance().Suspend(aj);
        }
        /// <summary>
        /// ダウンロード処理を再開する。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void JobResumeBtn_Click(object sender, RoutedEventArgs e)
        {
            AliveJob aj = (AliveJob)((Button)sender).DataContext;
            DownloadJobBatch.getInstance().Resume(aj);
        }
        /// <summary>
        /// ダウンロード処理をキャンセルする。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void JobKillBtn_Click(object sender, RoutedEventArgs e)
        {
            AliveJob aj = (AliveJob)((Button)sender).DataContext;
            DownloadJobBatch.getInstance().ForceExit(aj);
        }

        /// <summary>
        /// 指定フォルダが存在する場合は展開し、現バージョンの指定ファイルを選択状態とする
        /// </summary>
        private void OpenBtn_Click(object sender, RoutedEventArgs e)
        {
            CompleteJob cj = (CompleteJob)((Button)sender).DataContext;
            var path = PathW.Combine(cj.DownloadPath, cj.ArchiveContent.Name);
            // Explorer gets /SELECT with the quoted full path, so it opens the download folder
            // with the finished item highlighted; the quotes keep paths with spaces intact.
            var apl = new ApplicationLauncher("EXPLORER.EXE", "/SELECT,\"" + path + "\"")
            {
                UseShellExecute = true
            };
            apl.start();
        }
        /// <summary>
        /// 「再試行」ボタン押下時のイベント
        /// </summary>
        /// <param name="sender">呼び出し先</param>
        /// <param name="e">イベント引数</param>
        private void RetryBtn_Click(object sender, RoutedEventArgs e)
        {
            CompleteJob cj = (CompleteJob)((Button)sender).DataContext;
            // Retry builds a new AliveJob from the history row's share, content, directory and
            // setting date instead of reusing the finished job.
            AliveJob aj = new AliveJob(cj.SharePoint, cj.ArchiveContent, cj.DirPath, cj.SettingDate);
            // For a file, the content's Size is taken from the recorded TotalSize before the job
            // starts; folders are left as they are.
            if (!aj.ArchiveContent.IsFolder)
            {
                aj.ArchiveContent.Size = cj.TotalSize;
            }
            ContentListProgressWindow clpw = new ContentListProgressWindow(this.SessionID, aj);
            Common.UI.Utility.WindowUtility.ShowSubWindow(this, clpw);
        }
        /// <summary>
        /// 履歴一覧を削除
        /// </summary>
        /// <param name="sender">呼び出し先</param>
        /// <param name="e">イベント引数</param>
        private void ClearHistryBtn_Click(object sender, RoutedEventArgs e)
        {
            // Any answer other than Yes leaves the files and the list untouched and only moves
            // focus to the next control.
            if (WindowUtility.ShowMessageBox(this, "確認", Messages.ClearHistryMessage) != MessageBoxResult.Yes)
            {
                ClearHistryBtn.MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Next));
                return;
            }
            var swm = this.DataContext as StatusWindowModel;
            var ajl = SettingManager.getInstance().getSetting<AliveJobList>();
            // The files are deleted while holding the AliveJobList lock object, so the deletion
            // does not interleave with other code that takes the same lock.
            lock (ajl.lockObj)
            {
                foreach (System.IO.FileInfo file in ClientEnvironment.USER_JOB_COMPLETE_LIST_FILES)
                {
                    try
                    {
                        // A file that cannot be deleted is logged and skipped, and the loop goes
                        // on with the rest; the on-screen list is cleared regardless.
                        file.Delete();
                    }
                    catch (Exception ex)
                    {
                        logger.Error("ファイルの削除に失敗しました：" + file.Name, ex);
                    }
                }
            }
            swm.CompleteJobs.Clear();
            ClearHistryBtn.MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Next));
        }
        #region タイトルバー操作系

        /// <summary>
        /// ウィンドウ最小化処理
        /// </summary>
        /// <param name="sender">クリック元コントロール</param>
        /// <param name="e">ルーティングイベント</param>
        private void WindowMinimize(object sender, RoutedEventArgs e)
        {
            SystemCommands.MinimizeWindow(this);
        }

        /// <summary>
        /// ウィンドウ元に戻す処理
        /// </summary>
        /// <param name="sender">クリック元コントロール</param>
        /// <param name="e">ルーティングイベント</param>
        private void WindowRestore(object sender, RoutedEventArgs e)
        {
            SystemCommands.RestoreWindow(this);
        }

        /// <summary>
        /// ウィンドウ最大化処理
        /// </summary>
        /// <param name="sender">クリック元コントロール</param>
        /// <param name="e">ルーティングイベント</param>
        private void WindowMaximize(object sender, RoutedEventArgs e)
        {
            SystemCommands.MaximizeWindow(this);
        }

        /// <summary>
        /// ウィンドウクローズ処理
        /// </summary>
        /// <param name="sender">クリック元コントロール</param>
        /// <param name="e">ルーティングイベント</param>
        private void WindowClose(object sender, RoutedEventArgs e)
        {
            SystemCommands.CloseWindow(this);
        }

        /// <summary>
        /// システムメニュー呼び出し
        /// </summary>
        /// <param name="sender">クリック元コントロール</param>
        /// <param name="e">ルーティングイベント</param>
        private void ShowMenu(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            var wc = System.Windows.Shell.WindowChrome.GetWindowChrome(this);
            SystemCommands.ShowSystemMenu(this, new Point(this.Left, this.Top + wc.CaptionHeight));
        }

        #endregion

        #region 拡張メソッド

        /// <summary>
        /// 表示用リストを表示
        /// </summary>
        public void StartShowList()
        {
            // Fills both lists once and subscribes for later alive-job changes until this window
            // closes.
            var swm = this.DataContext as StatusWindowModel;
            var ajl = SettingManager.getInstance().getSetting<AliveJobList>();
            // The new ObservableCollection is a copy of ajl.Jobs, so later changes to the shared
            // list reach the window only through JobListChanged.
            swm.AliveJobs = new System.Collections.ObjectModel.ObservableCollection<AliveJob>(ajl.Jobs);
            currentAJLcnt = swm.AliveJobs.Count;

            Action<List<AliveJob>> onJobListChanged = (list) =>
            {
                // All model work runs inside Dispatcher.Invoke so the bound collections change on
                // the window's thread.
                this.Dispatcher.Invoke(() =>
                {
                    // AliveJobs is replaced rather than edited, so its setter recomputes
                    // IsTopColored and raises the change notifications.
                    swm.AliveJobs = new System.Collections.ObjectModel.ObservableCollection<AliveJob>(list);
                    // Example: three alive jobs last time and two now means one has left the list,
                    // so history is reloaded after WAIT_CSV_WRITE; a rise from two to three
                    // reloads nothing.
                    if (currentAJLcnt > swm.AliveJobs.Count)
                    {
                        LoadCompList(WAIT_CSV_WRITE);
                    }
                    currentAJLcnt = swm.AliveJobs.Count;
                });
            };
            ajl.JobListChanged += onJobListChanged;
            // Unsubscribing on close stops the shared AliveJobList from holding a reference to
            // this window and calling into it after it is gone.
            this.Closed += (sender, e) => ajl.JobListChanged -= onJobListChanged;
            // The first history load runs with no delay.
            LoadCompList(0);
        }
        private void LoadCompList(int wait)
        {
            var swm = this.DataContext as StatusWindowModel;
            // Each reload is a new task, and compListTask is reassigned below, so an older, slower
            // task no longer matches it and skips its list updates.
            var tk = new CancellableTask<string>((task, str) =>
            {
                //「ファイル分割中」と「ダウンロード済み」の間で停滞が発生するのでその対策
                Thread.Sleep(wait);

                // The clear runs on the UI thread, only for the newest task, and before any file
                // is read.
                this.Dispatcher.Invoke(() => { if (task == compListTask) { swm.CompleteJobs.Clear(); } });
                foreach (System.IO.FileInfo file in ClientEnvironment.USER_JOB_COMPLETE_LIST_FILES)
                {
                    // Rows are pushed onto a stack and enumerated from the top, so each file's
                    // last line appears first; lines A, B, C are added as C, B, A.
                    Stack<CompleteJob> ml = new Stack<CompleteJob>();
                    // Container records the file being read so the error handler can name it.
                    task.Container = file.FullName;
                    using (CSVReader reader = new CSVReader(file.FullName))
                    {
                        while (reader.CanRead)
                        {
                            CompleteJob cj = new CompleteJob();
                            cj.setList(reader.read());
                            ml.Push(cj);
                        }
                    }
                    this.Dispatcher.Invoke(() =>
                    {
                        // A newer reload has replaced this one, so its rows for this file are
                        // dropped.
                        if (task != compListTask) { return; }
                        foreach (CompleteJob cj in ml)
                        {
                            swm.CompleteJobs.Add(cj);
                        }
                    });
                }
            });
            tk.OnError += (task, str, errorList) =>
            {
                // The first error is wrapped as APP_FileNotRead with the path of the file that was
                // being read, then logged and shown.
                ClientException ex = new ClientException(ErrorCode.APP_FileNotRead, errorList[0], (string)task.Container);
                logger.Error(ex.Message, errorList[0]);
                ex.ShowMessage();
            };
            // Assigned before Start so the task's own comparisons with compListTask find it
            // current even if it begins at once.
            compListTask = tk;
            tk.Start(true);
        }
        #endregion
    }

    /// <summary>
    /// ステータスウィンドウで扱うデータバインドモデルです。
    /// </summary>
    class StatusWindowModel : ModelBase
    {
        private ObservableCollection<AliveJob> aliveJobs = null;
        private ObservableCollection<CompleteJob> completeJobs = null;
        private bool isTopColored = false;
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public StatusWindowModel()
        {
            this.aliveJobs = new ObservableCollection<AliveJob>();
            this.aliveJobs.CollectionChanged += this.JobsCollectionChanged;
            this.completeJobs = new ObservableCollection<CompleteJob>();
            // Both initial collections raise ExistsContentList on every add, remove or clear.
            this.completeJobs.CollectionChanged += this.JobsCollectionChanged;
        }

        #region プロパティ

        /// <summary>
        /// 表示アイテムリスト
        /// </summary>
        public ObservableCollection<AliveJob> AliveJobs
        {
            get { return this.aliveJobs; }
            set
            {
                this.aliveJobs = value;
                //奇数の場合のみTopColor
                IsTopColored = value.Count % 2 != 0;
                this.OnPropertyChanged("ExistsContentList");
                this.OnPropertyChanged("AliveJobs");
            }
        }
        /// <summary>
        /// 表示アイテムリスト
        /// </summary>
        public ObservableCollection<CompleteJob> CompleteJobs
        {
            get { return this.completeJobs; }
            set
            {
                this.completeJobs = value;
                this.OnPropertyChanged("ExistsContentList");
                this.OnPropertyChanged("CompleteJobs");
            }
        }

        public bool IsTopColored
        {
            get
            {
                return this.isTopColored;
            }

            set
            {
                this.isTopColored = value;
                this.OnPropertyChanged("ExistsContentList");
                this.OnPropertyChanged("IsTopColored");
            }
        }

        public bool ExistsContentList
        {
            get
            {
                // True when either list has at least one row; it is computed on demand and relies
                // on the notifications raised by the setters and the collection handler.
                return (this.AliveJobs.Count > 0 || this.CompleteJobs.Count > 0);
            }
        }

        private void JobsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            this.OnPropertyChanged("ExistsContentList");
        }
        #endregion
    }
}
