/*
 * Main browsing window: it shows either the share points fetched from the server or the content
 * list of one share point at one directory and point in time, with a scroll calendar beside it and
 * a footer of item and pending-download counts. All displayed state lives in the BrowseWindowModel
 * read from DataContext. Panel events (a share selected, a date picked, a path or count reported)
 * feed back into UpdateContentListPanel, DirPathUpdate and FooterContentUpdate. The constructor
 * also starts the shared download job batch and subscribes to the job list held in settings, so
 * the footer follows job changes. Close requests are routed into Exit, which may ask about running
 * jobs, stops the batch, closes the session and sets IsExited so that GetClosing stops cancelling
 * the close.
 */
using Client.download;
using Client.ServiceReference;
using Client.ServiceReference.TMS;
using Client.Setting;
using Client.UI.Control;
using Client.UI.Help;
using Client.UI.Logon;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shell;
using Common;
using IOW;
using Common.UI.Utility;

namespace Client.UI.Browse
{
    /// <summary>
    /// BrowseWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class BrowseWindow : WindowBase
    {

        /// <summary>
        /// Shared by all instances; it records logout, share-list and window-setting failures.
        /// </summary>
        private static Common.ILogger logger = Common.LogManager.GetLogger();
        /// <summary>
        /// UpdateContentListPanel checks and sets this, so a call that arrives while an update is
        /// in progress is dropped rather than nested.
        /// </summary>
        private bool IsUpdateContentList = false;   // 現在、表示エリア更新実施中フラグ.
        /// <summary>
        /// GetClosing reads this: while it is false, every close request is cancelled and routed
        /// through Exit.
        /// </summary>
        private bool IsExited = false;   // Exit でジョブとセッションを終了済みフラグ.

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="sessionId">セッションID</param>
        public BrowseWindow(string sessionId)
            : base(sessionId)
        {
            // RightPart, used below, is a named element that exists only after this call, and the
            // DataContext is cast to BrowseWindowModel right after it.
            InitializeComponent();

            var model = (BrowseWindowModel)this.DataContext;

            // Each panel is created once and kept in the model. Switching views later only changes
            // model.CurrentContent, so these instances and their event subscriptions last as long
            // as the window.
            model.SharePointList = new SharePointListPanel(sessionId);
            model.SharePointList.SelectSharePointEvent += new SharePointListPanel.SharePointSelectEventHandler(CallContentListFromSPList);

            // The content list reports its item count and its current directory back; these drive
            // the footer count and DirPathList.
            model.ContentList = new ContentListPanel(sessionId);
            model.ContentList.FooterUpdateEvent += new ContentListPanel.FooterUpdateEventHandler(UpdateFooterFromCL);
            model.ContentList.DirpathUpdateEvent += new ContentListPanel.SharePointSelectEventHandler(UpdatePathFromCL);

            model.NoContentList = new NoContentListPanel();

            // Unlike the other panels, the calendar is placed directly into RightPart rather than
            // being shown through CurrentContent.
            model.ScCalendar = new Control.ScrollCalendar();
            model.ScCalendar.DateSelectEvent += new ScrollCalendar.DateSelectEventHandler(CallContentListFromCal);
            RightPart.Children.Add(model.ScCalendar);

            // Starts the asynchronous fetch of share points. The window switches to that list only
            // when the fetch completes.
            CallSharePointListPanel();

            // ダウンロードジョブ実行
            StartJob();

            // ダウンロードジョブ状況を取得とFooter更新開始
            StartFooterJobsUpdate();
        }

        /// <summary>
        /// ダウンロードジョブを実行
        /// </summary>
        private void StartJob()
        {
            // The batch is a shared instance reached through getInstance; Exit later stops the
            // same instance.
            DownloadJobBatch job = DownloadJobBatch.getInstance();
            job.Start(this);
        }

        /// <summary>
        /// ダウンロード状況の取得とFooterの更新開始
        /// </summary>
        private void StartFooterJobsUpdate()
        {
            // The job list comes from the setting manager. It is shown once right away, so the
            // footer is correct before any change is reported.
            AliveJobList ajoblist = SettingManager.getInstance().getSetting<AliveJobList>();
            FooterJobsUpdate(ajoblist.Jobs);
            Action<List<AliveJob>> onJobListChanged = (list) =>
            {
                // Dispatcher.Invoke runs the update on this window's thread and waits for it,
                // whichever thread raises JobListChanged, because the update writes to the bound
                // model.
                this.Dispatcher.Invoke(() => FooterJobsUpdate(list));
            };
            ajoblist.JobListChanged += onJobListChanged;
            // The job list outlives this window, so the handler is removed when the window closes.
            this.Closed += (sender, e) => ajoblist.JobListChanged -= onJobListChanged;
        }

        /// <summary>
        /// ウィンドウ表示時のイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GetLoaded(object sender, RoutedEventArgs e)
        {
            LoadWindowSize();
        }

        /// <summary>
        /// ウィンドウクローズ処理
        /// </summary>
        /// <returns>終了するか</returns>
        public override bool Exit()
        {
            DownloadJobBatch job = DownloadJobBatch.getInstance();
            // The question is asked only when the batch is alive and has live jobs. Otherwise the
            // batch is stopped and the session closed without asking.
            if (job.IsAlive && job.ExistAliveJob())
            {
                if (Common.UI.Utility.WindowUtility.ShowMessageBox("実行中のダウンロードジョブが存在します", "ジョブを中断しますか？\r\n実行中のジョブはエラー、実行待ちのジョブは一時停止となります。")
                    == MessageBoxResult.No)
                {
                    // Answering No leaves the jobs, the session and the window untouched. Callers
                    // such as WindowClose and Logout treat false as "stay open".
                    return false;
                }
            }
            // ダウンロードジョブを終了する
            Client.download.DownloadJobBatch.getInstance().Stop();

            // セッションを終了する
            Client.ServiceReference.SessionManager.getInstance().Close(this.SessionID);

            // Set before base.Exit so that, if the window is then closed, GetClosing lets the
            // close through instead of cancelling it and calling Exit again.
            this.IsExited = true;
            return base.Exit();
        }

        /// <summary>
        /// ダウンロード状況ウィンドウへ遷移する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CallStatusWindow(object sender, RoutedEventArgs e)
        {
            StatusWindow window = new StatusWindow(this.SessionID);
            Common.UI.Utility.WindowUtility.ShowSubWindow(this, window);
        }

        /// <summary>
        /// 設定ボタン押下イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CallSettingDialog(object sender, RoutedEventArgs e)
        {
            var dialog = new DownloadSettingDialog();
            dialog.DataContext = SettingManager.getInstance().getSetting<Client.Setting.UserSetting>().download.copyObj();
            Common.UI.Utility.WindowUtility.ShowSubWindow(this, dialog);
        }

        /// <summary>
        /// ログアウトダイアログを表示する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CallLogoutWindow(object sender, RoutedEventArgs e)
        {
            this.Logout();
        }

        /// <summary>
        /// ログアウト処理
        /// </summary>
        public void Logout()
        {
            try
            {
                // The application dispatcher decides the branch. On the UI thread the user is
                // asked to confirm and the window size is saved; from another thread neither
                // happens, and only the logon-and-exit steps are marshalled.
                var dispatcher = System.Windows.Application.Current.Dispatcher;
                if (dispatcher.CheckAccess())
                {
                    if (CautionMessages.ShowYesNoMessageBox(CautionMessages.LogoutMessage) == MessageBoxResult.Yes)
                    {
                        SaveWindowSize();

                        // The logon window is shown before Exit runs. If Exit returns false
                        // because the user kept the running jobs, the logon window is closed again
                        // and this window stays.
                        var logonWindow = new LogonWindow(false);
                        logonWindow.Show();
                        if (!this.Exit())
                        {
                            logonWindow.Close();
                        }
                    }
                }
                else
                {
                    // Invoke blocks the calling thread until the logon window is shown and Exit
                    // has returned.
                    dispatcher.Invoke(() =>
                    {
                        var logonWindow = new LogonWindow(false);
                        logonWindow.Show();
                        if (!this.Exit())
                        {
                            logonWindow.Close();
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged and not rethrown, so the caller carries on normally.
                logger.Error("ログアウト失敗", ex);
            }
        }

        /// <summary>
        /// ルートディレクトリボタンクリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RootDirButton_Click(object sender, RoutedEventArgs e)
        {
            CallSharePointListPanel();
        }

        /// <summary>
        /// 上層ディレクトリボタンクリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UpDirButton_Click(object sender, RoutedEventArgs e)
        {
            // Index 0 of DirPathList is the current directory (the value DirPath returns), and
            // index 1 is the entry this button opens as the parent. With one entry or none there
            // is no such entry, so the button falls back to the share-point list, as the root
            // button does.
            var model = (BrowseWindowModel)this.DataContext;

            // 階層が0の場合はルートディレクトリ相当の動作
            if (model.DirPathList.Count <= 1)
            {
                CallSharePointListPanel();
                return;
            }

            // The share point and time stay the same; only the directory changes, to the index-1
            // entry passed through getRelativePath.
            string partPath = Common.UI.Utility.PathUtility.getRelativePath(model.DirPathList[1]);
            UpdateContentListPanel(model.CurrentSharePoint, partPath, model.CurrentTime);
        }

        /// <summary>
        /// 共有ポイント選択イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e">イベント引数</param>
        private void CallContentListFromSPList(object sender, SharePointSelectEventArgs e)
        {
            // Choosing a share point opens its top directory (an empty path) as of the moment of
            // the click.
            UpdateContentListPanel(e.SharePoint, "", DateTime.Now);
        }

        /// <summary>
        /// 日時選択イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e">イベント引数</param>
        private void CallContentListFromCal(object sender, SharePointSelectEventArgs e)
        {
            var model = (BrowseWindowModel)this.DataContext;

            // A date pick keeps the share point and the current directory (the index-0 entry) and
            // reloads that directory at the chosen date.
            UpdateContentListPanel(model.CurrentSharePoint, Common.UI.Utility.PathUtility.getRelativePath(model.DirPath), e.Date);
        }

        /// <summary>
        /// パス階層更新イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e">イベント引数</param>
        private void UpdatePathFromCL(object sender, SharePointSelectEventArgs e)
        {
            // Leading backslashes are trimmed so that the reported path is combined under the
            // share name. The model's DirPath setter then splits the result into DirPathList.
            DirPathUpdate(PathW.Combine(e.SharePoint.Name, e.Path.TrimStart('\\')));
        }

        /// <summary>
        /// フッダー表示更新イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e">イベント引数</param>
        private void UpdateFooterFromCL(object sender, FooterUpdateEventArgs e)
        {
            // Only the content count is used. The remaining-job figure shown in the footer comes
            // from the job-list subscription instead.
            FooterContentUpdate(e.Content);
        }

        /// <summary>
        /// 共有ポイント選択処理
        /// </summary>
        /// <param name="new_sp"></param>
        /// <param name="new_path"></param>
        /// <param name="new_time"></param>
        private void UpdateContentListPanel(SharePoint new_sp, string new_path, DateTime new_time)
        {
            // Re-entrant calls are dropped, not queued. Anything that triggers this method while
            // ShowContentList or UpdateView is running, such as an event raised by those panels,
            // returns without effect.
            if (this.IsUpdateContentList)
            {
                return;
            }

            this.IsUpdateContentList = true;

            try
            {
                var model = (BrowseWindowModel)this.DataContext;

                // A null share point or DateTime.MinValue keeps the current value, so a caller can
                // change just the directory or just the date.
                if (new_sp != null)
                {
                    model.CurrentSharePoint = new_sp;
                }
                if (new_time != DateTime.MinValue)
                {
                    model.CurrentTime = new_time;
                }

                model.IsContentList = true;
                model.ContentList.ShowContentList(model.CurrentSharePoint, new_path, model.CurrentTime);
                model.VisibleCalendar = Visibility.Visible;
                model.ScCalendar.UpdateView(new_time);
                model.CurrentContent = model.ContentList;
                // The title names the server of the current share point, followed by the version
                // text.
                this.Title = "共有(" + model.CurrentSharePoint.ServerDisplayName + ") - " + AssemblyInfoUtility.GetVvaultExplorerVersionInfo();
            }
            finally
            {
                // Cleared in finally, so an exception from the panels does not block every later
                // update.
                this.IsUpdateContentList = false;
            }
        }

        /// <summary>
        /// 共有ポイント一覧画面へ遷移
        /// </summary>
        private void CallSharePointListPanel()
        {
            // The service call runs inside a session client task. Its result reaches OnComplete
            // through ctask.Container as a SharePoint array.
            var task = SessionManager.getInstance().getSession(this.SessionID).CreateClientTask<ExplorerTimeMachineServiceClient>((ctask, client) =>
            {
                ctask.Container = client.GetAllSharePoints(this.SessionID);
            });
            task.OnCancel += (ctask, client) =>
            {
                // 処理をキャンセルした際は何もしない
            };
            task.OnError += (ctask, client, exceptions) =>
            {
                // Only the first exception of the task is converted, logged and shown to the user.
                ClientException ex = ClientException.Convert(exceptions[0]);
                logger.Error("共有ポイントの一覧取得に失敗しました", ex);
                ex.ShowMessage();
            };
            task.OnComplete += (ctask, client) =>
            {
                // OnComplete is marshalled to the window's thread because it writes to the bound
                // model and to the title.
                this.Dispatcher.Invoke(() =>
                {
                    var model = (BrowseWindowModel)this.DataContext;
                    var spArray = (SharePoint[])ctask.Container;
                    ((SharePointListPanelModel)model.SharePointList.DataContext).setServerList(spArray);
                    // CurrentContent is set to the share list before the footer update, so an
                    // empty result ends on NoContentList: with zero share points,
                    // FooterContentUpdate replaces the list that was just set.
                    model.CurrentContent = model.SharePointList;
                    FooterContentUpdate(spArray.Length);
                    this.Title = AssemblyInfoUtility.GetVvaultExplorerVersionInfo();
                    // Hiding the calendar and clearing IsContentList mark the share-point view;
                    // UpdateContentListPanel sets both the other way.
                    model.VisibleCalendar = Visibility.Collapsed;
                    model.IsContentList = false;
                });
            };
            task.Start(true);
        }

        /// <summary>
        /// パス階層を更新する
        /// </summary>
        public void DirPathUpdate(String path)
        {
            var model = (BrowseWindowModel)this.DataContext;
            // Assigning DirPath rebuilds the model's DirPathList, which the up-directory button,
            // the path popup and the date handler all read.
            model.DirPath = path;
        }

        /// <summary>
        /// フッター表示を更新する
        /// </summary>
        public void FooterContentUpdate(int content)
        {
            BrowseWindowModel model = (BrowseWindowModel)this.DataContext;
            // The count is stored whatever its value. Only zero also changes the view; a non-zero
            // count leaves the panel the caller chose.
            model.ContentCount = content;

            // 表示コンテンツが0の場合のみ、何もありません画面に遷移
            if (content == 0)
            {
                model.CurrentContent = model.NoContentList;
            }
        }

        /// <summary>
        /// 残りジョブ数を表示
        /// </summary>
        public void FooterJobsUpdate(List<AliveJob> ajoblist)
        {
            var model = (BrowseWindowModel)this.DataContext;

            // Only jobs that are creating their list, waiting or executing count as remaining. For
            // example, statuses Exec, Wait and one in any other state give 2. A count of zero
            // hides the counter through RemainJobsVisibility.
            int myJobs = ajoblist.Count(x => x.Status == DLJobStatus.CreateList || x.Status == DLJobStatus.Wait || x.Status == DLJobStatus.Exec);
            model.RemainJobs = myJobs;
        }

        /// <summary>
        /// パス階層押下時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DirPathRootBtn_Click(object sender, RoutedEventArgs e)
        {
            var model = (BrowseWindowModel)this.DataContext;

            // The popup toggles only when there are at least two path entries, which is when
            // DirPathListForPopUp is not null. Otherwise it is forced shut, so a click cannot open
            // an empty popup.
            if (model.DirPathList.Count > 1)
            {
                DirPathPopup.IsOpen = !this.DirPathPopup.IsOpen;
            }
            else
            {
                DirPathPopup.IsOpen = false;
            }
        }

        /// <summary>
        /// パス階層ポップアップの項目押下時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PathBth_Click(object sender, RoutedEventArgs e)
        {
            var model = (BrowseWindowModel)this.DataContext;
            // The popup is closed first. The clicked button's Content is read as a path string,
            // converted with getRelativePath and opened with the current share point and time.
            DirPathPopup.IsOpen = false;
            var tmppath = Common.UI.Utility.PathUtility.getRelativePath((string)((Button)sender).Content);
            UpdateContentListPanel(model.CurrentSharePoint, tmppath, model.CurrentTime);
        }

        /// <summary>
        /// ウィンドウの位置・サイズをセットする
        /// </summary>
        private void LoadWindowSize()
        {
            // ウィンドウサイズの設定
            var setting = SettingManager.getInstance().getSetting<UserSetting>();

            // The saved position and size are applied only when both saved coordinates are zero or
            // more. Otherwise the window keeps the size and place it opened with.
            if (setting.WindowLeft >= 0 && setting.WindowTop >= 0)
            {
                this.Left = setting.WindowLeft;
                this.Top = setting.WindowTop;
                this.Width = setting.WindowWidth;
                this.Height = setting.WindowHeight;
            }

            // A saved Minimized state is restored as Normal, so the window does not open
            // minimized.
            if (setting.WindowState != System.Windows.WindowState.Minimized)
            {
                this.WindowState = setting.WindowState;
            }
            else
            {
                this.WindowState = System.Windows.WindowState.Normal;
            }
        }

        /// <summary>
        /// ウィンドウの位置・サイズを保存する
        /// </summary>
        private void SaveWindowSize()
        {
            // The current bounds and state are written back into the same UserSetting object and
            // saved to its file. A minimized state is saved as it is and mapped to Normal on the
            // next load.
            var manager = SettingManager.getInstance();
            var setting = manager.getSetting<UserSetting>();
            setting.WindowLeft = this.Left;
            setting.WindowTop = this.Top;
            setting.WindowWidth = this.Width;
            setting.WindowHeight = this.Height;
            setting.WindowState = this.WindowState;
            manager.saveSettingFile<UserSetting>(setting);
        }

        /// <summary>
        /// ウィンドウ最小化コマンド実行イベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WindowMinimize(object sender, RoutedEventArgs e)
        {
            SystemCommands.MinimizeWindow(this);
        }

        /// <summary>
        /// ウィンドウ元に戻すコマンド実行イベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WindowRestore(object sender, RoutedEventArgs e)
        {
            SystemCommands.RestoreWindow(this);
        }

        /// <summary>
        /// ウィンドウ最大化コマンド実行イベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WindowMaximize(object sender, RoutedEventArgs e)
        {
            SystemCommands.MaximizeWindow(this);
        }

        /// <summary>
        /// ウィンドウ閉じるコマンド実行イベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WindowClose(object sender, RoutedEventArgs e)
        {
            // ウィンドウクローズ処理
            if (Exit())
            {
                SystemCommands.CloseWindow(this);
            }
        }

        /// <summary>
        /// メニュー表示（ウィンドウ）コマンド実行イベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShowMenu(object sender, ExecutedRoutedEventArgs e)
        {
            WindowChrome winchrome = WindowChrome.GetWindowChrome(this);
            // The system menu is placed at the window's left edge, just below the caption height
            // taken from its WindowChrome.
            SystemCommands.ShowSystemMenu(this, new Point(Left, Top + winchrome.CaptionHeight));
        }

        /// <summary>
        /// ウィンドウクローズ前のイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GetClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // A close that did not come through Exit (Alt+F4, the taskbar) is held back and handed
            // to Exit, whose question about running jobs can still keep the window open.
            if (!this.IsExited)
            {
                e.Cancel = true;
                // BeginInvoke defers Exit until this Closing handler has returned and the
                // cancelled close is over. A successful Exit sets IsExited, so a later close
                // request is let through.
                this.Dispatcher.BeginInvoke(new Action(() => Exit()));
            }
        }

        /// <summary>
        /// ウィンドウクローズ後のイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GetClosed(object sender, EventArgs e)
        {
            // ウィンドウ位置・サイズの保存
            try
            {
                // Window settings are saved before Exit. A failed save is only logged, so Exit
                // still runs; because the window has already closed by then, its question about
                // running jobs can no longer keep the window open.
                SaveWindowSize();
            }
            catch (Exception ex)
            {
                logger.Warn("ウィンドウ設定の保存に失敗しました", ex);
            }

            // ウィンドウクローズ処理
            Exit();
        }

        /// <summary>
        /// ヘルプウィンドウへ遷移する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CallHelpWindow(object sender, RoutedEventArgs e)
        {
            // Help is attached with SetSubWindow and shown with Show, whereas the status window
            // and the settings dialog go through ShowSubWindow.
            var help = new HelpWindow();
            Common.UI.Utility.WindowUtility.SetSubWindow(this, help);
            help.Show();
        }

    }
}
