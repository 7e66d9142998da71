/*
 * Modal wait window with a cancel button that stays open while a CancellableTask runs. ExecProcess
 * connects the task's completion, error and cancel events to a dispatcher-posted close, starts the
 * task, then blocks in ShowDialog. The cancel button only asks the task to cancel; the window
 * closes when OnCancel fires. isClosed keeps the several close paths from closing the window
 * twice.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Common.UI.Windows
{
    /// <summary>
    /// 処理中に表示する、キャンセルできる待機画面
    /// </summary>
    public class ProgressWindow : Window
    {
        /// <summary>
        /// キャンセルボタン
        /// </summary>
        private readonly Button cancelButton;

        /// <summary>
        /// 実行中の処理をキャンセルする処理
        /// </summary>
        private Action cancel;

        /// <summary>
        /// 画面を閉じたか
        /// </summary>
        private bool isClosed;

        public ProgressWindow()
        {
            Title = "処理中";
            Width = 300;
            // Width is fixed at 300 while the height follows the content.
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ShowInTaskbar = false;

            var panel = new StackPanel { Margin = new Thickness(16) };
            panel.Children.Add(new TextBlock { Text = "処理中...", Margin = new Thickness(0, 0, 0, 12) });
            cancelButton = new Button
            {
                Content = "キャンセル",
                Width = 90,
                HorizontalAlignment = HorizontalAlignment.Right
            };
            cancelButton.Click += CancelButton_Click;
            panel.Children.Add(cancelButton);
            Content = panel;

            // Closed also fires when the user closes the window from the title bar, so the flag
            // covers that path too.
            Closed += (sender, e) =>
            {
                isClosed = true;
            };
        }

        /// <summary>
        /// 処理を別スレッドで開始し、終わるまで（正常終了・エラー・キャンセル）この画面をモーダルで表示する
        /// </summary>
        /// <typeparam name="T">処理に渡す値の型</typeparam>
        /// <param name="task">実行する処理</param>
        /// <param name="owner">親ウィンドウ</param>
        public void ExecProcess<T>(CancellableTask<T> task, Window owner)
        {
            Owner = owner;
            // cancel is assigned before the task starts and before the window is shown, so the
            // button always has a request to send.
            cancel = task.Cancell;
            // The task events may be raised off the UI thread, so each one posts the close to this
            // window's dispatcher instead of calling Close directly.
            task.OnComplete += (sender, param) => closeOnDispatcher();
            task.OnError += (sender, param, exceptions) => closeOnDispatcher();
            task.OnCancel += (sender, param) => closeOnDispatcher();
            task.Start(true);

            // 呼び出し元のハンドラが例外を投げると以降のハンドラは呼ばれないため、
            // 表示後に終了済みかも確かめる
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // This check runs only once, after the dispatcher processes it; a task still
                // running at that point depends on the event handlers to close the window.
                if (task.IsCompleted)
                {
                    closeSelf();
                }
            }));
            // Blocks the caller until one of the close paths runs.
            ShowDialog();
        }

        /// <summary>
        /// 画面のスレッドでこの画面を閉じる
        /// </summary>
        private void closeOnDispatcher()
        {
            Dispatcher.BeginInvoke(new Action(closeSelf));
        }

        /// <summary>
        /// まだ閉じていなければ、この画面を閉じる
        /// </summary>
        private void closeSelf()
        {
            // Several closes can be queued, for example by a task event and the check after
            // showing, so only the first one actually closes the window.
            if (!isClosed)
            {
                Close();
            }
        }

        /// <summary>
        /// キャンセルボタン押下時、処理をキャンセルする（画面は処理がキャンセルで終わった時に閉じる）
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Disabling the button prevents repeated cancel requests while the task winds down.
            cancelButton.IsEnabled = false;
            cancel?.Invoke();
        }
    }
}
