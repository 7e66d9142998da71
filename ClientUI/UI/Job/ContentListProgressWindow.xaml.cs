/*
 * Shows progress while a ContentListCreator builds a content list for an AliveJob, and starts the
 * creator only after the window has first rendered. On successful completion, the job is marked
 * Wait, added to the saved AliveJobList and written to the settings file under that list's lock,
 * and the download batch is notified. The window closes afterwards whether or not the run
 * completed. Each error shows a continue/cancel dialog on the UI thread, and the answer goes back
 * to the creator as a number. A window hook swallows the context-menu message and Alt+F4.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using Client.download;
using Client.UI.Browse;
using Common;
using Common.UI.Controls;
using System.ServiceModel;
using System.Windows.Forms;
using Button = System.Windows.Controls.Button;
using Label = System.Windows.Controls.Label;
using ListBox = System.Windows.Controls.ListBox;
using TextBox = System.Windows.Controls.TextBox;

namespace Client.UI.Job
{
    public partial class ContentListProgressWindow : Window
    {
        private ContentListCreator clc;

        private AliveJob ajob;

        public ContentListProgressWindow(String sessionId,AliveJob alivejob)
        {
            InitializeComponent();

            this.clc = new ContentListCreator(sessionId);

            // Close is marshalled through Dispatcher.Invoke, so it runs on the window's thread
            // whichever thread raises OnEnd.
            clc.OnEnd += (job,isComplete) =>
            {
                if (isComplete)
                {
                    SettingManager sm = SettingManager.getInstance();
                    AliveJobList list = sm.getSetting<AliveJobList>();

                    // The status change, the add and the save share one lock on list.lockObj, so
                    // other code taking that lock never sees the job added but unsaved.
                    lock (list.lockObj)
                    {
                        job.Status = DLJobStatus.Wait;
                        list.addJob(job);
                        sm.saveSettingFile(list);
                    }

                    // The batch is notified only after the lock is released and the job is saved.
                    DownloadJobBatch.getInstance().Notice();

                }

                this.Dispatcher.Invoke(new System.Action(() =>
                {
                    this.Close();
                }));
            };

            clc.OnError += (path, error) =>
            {
                // The handler returns 0 when the dialog is accepted with IsIgnoredError set and 1
                // when it is accepted without it. It returns -1 when the dialog is cancelled or
                // showing it throws. Invoke is synchronous, so ret is final before it is returned.
                int ret = -1;
                try
                {
                    this.Dispatcher.Invoke(new System.Action(() =>
                    {
                        ContinueCancelDialog cancelWindow = new ContinueCancelDialog();
                        cancelWindow.setErrorMessage(path + "　で以下の問題が発生しました。", error);

                        if ((bool)Common.UI.Utility.WindowUtility.ShowSubWindow(this, cancelWindow))
                        {
                            ret = ((ContinueCancelDialogModel)cancelWindow.DataContext).IsIgnoredError ? 0 : 1;
                        }
                    }));
                }
                catch (Exception e)
                {
                    ClientException.Convert(e).ShowMessage();
                }
                return ret;
            };

            this.ajob = alivejob;

            // The label's bindings resolve against the creator itself.
            this.label.DataContext = this.clc;

            //一覧生成画面表示後処理
            this.ContentRendered += (s, e) =>
            {
                //一覧生成開始
                clc.Start(this.ajob);
            };

        }

        // 生成画面初期表示処理
        private void LoadedProcess(object sender, RoutedEventArgs routedEvent)
        {
            // The hook needs the window handle, which exists once the window has loaded. That is
            // why it is added here rather than in the constructor.
            HwndSourceHook hook = new HwndSourceHook(DisableCloseProcess);
            HwndSource source = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
            source.AddHook(hook);
        }

        // 閉じるを非活性にする為の処理
        private static IntPtr DisableCloseProcess(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                // Setting handled stops the default processing of that message.
                case 0x7B: //WM_CONTEXTMENU
                    handled = true;
                    break;
                case 0x0104: //WM_SYSKEYDOWN
                    // AltキーにF4キーで閉じる処理が走っているので
                    // VK_F4キーが動作しないようにする
                    if (wParam.ToInt32() == 0x73) //VK_F4
                    {
                        handled = true;
                    }
                    break;
            }

            return IntPtr.Zero;
        }

        // 一覧生成画面キャンセルボタン処理
        private void CancelProcess(object sender, RoutedEventArgs e)
        {
            // 強制終了
            this.clc.ForceExit();

            // 一覧生成ウィンドウを閉じる
            this.Close();
        }


        #region コマンド処理
        // 画面最小化
        private void WindowMinimize(object sender, ExecutedRoutedEventArgs e)
        {
        }

        private void WindowMinimize(object sender, RoutedEventArgs e)
        {
            SystemCommands.MinimizeWindow(this);
        }

        // 画面元のサイズに戻す
        private void WindowRestore(object sender, RoutedEventArgs e)
        {
            SystemCommands.RestoreWindow(this);
        }

        // 画面最大化
        private void WindowMaximize(object sender, RoutedEventArgs e)
        {
            SystemCommands.MaximizeWindow(this);
        }

        // 画面を閉じる
        private void WindowClose(object sender, RoutedEventArgs e)
        {
            SystemCommands.CloseWindow(this);
        }

        // ウィンドウメニューを表示
        private void ShowMenu(object sender, ExecutedRoutedEventArgs e)
        {
            var chrome = System.Windows.Shell.WindowChrome.GetWindowChrome(this);
            // Opens the system menu at the window's left edge, just below the caption height
            // defined by its WindowChrome.
            SystemCommands.ShowSystemMenu(this, new Point(this.Left, this.Top + chrome.CaptionHeight));
        }
        #endregion
    }

}
