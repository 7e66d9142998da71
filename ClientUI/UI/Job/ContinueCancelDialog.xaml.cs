/*
 * Error dialog that asks whether processing should continue after a failure. Its model carries the
 * message text and an IsIgnoredError flag. Continue closes the dialog with DialogResult true, and
 * Cancel closes it with false. ContentListProgressWindow reads IsIgnoredError from the DataContext
 * only after a true result.
 */
using Common;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Client.UI.Job
{
    public class ContinueCancelDialogModel : ModelBase
    {

        /// <summary>
        /// Starts false, so pressing Continue without changing it makes the caller's error handler
        /// return 1 rather than 0.
        /// </summary>
        private bool _isIgnoredError = false;

        /// <summary>
        /// エラーを無視するかどうか「IsIgnoredError」プロパティ用変数
        /// </summary>
        public bool IsIgnoredError
        {
            get { return this._isIgnoredError; }
            set
            {
                this._isIgnoredError = value;
                this.OnPropertyChanged("IsIgnoredError");
            }
        }

        private string _message = "";

        /// <summary>
        ///  発生したエラーの説明を表示する部分
        /// </summary>
        public string Message
        {
            get { return this._message; }
            set
            {
                this._message = value;
                this.OnPropertyChanged("Message");
            }
        }
    }

    /// <summary>
    /// ContinueCancelDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class ContinueCancelDialog : WindowBase
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ContinueCancelDialog()
        {
            InitializeComponent();

            this.Title = "エラー";

            // setErrorMessage and the caller both cast DataContext to this model, so it must stay
            // in place.
            this.DataContext = new ContinueCancelDialogModel();
        }

        public void setErrorMessage(String header, Exception e)
        {
            ContinueCancelDialogModel cancelModel = (ContinueCancelDialogModel)this.DataContext;

            // Builds three lines joined by CRLF: the caller's header, a fixed question about
            // continuing, then the exception's Message.
            cancelModel.Message = header + "\r\n処理を継続しますか？\r\n" + e.Message;
        }

        // 続行ボタン
        private void ContinueBtn_Click(object sender, RoutedEventArgs e)
        {
            // True is the only result after which ContentListProgressWindow reads IsIgnoredError.
            DialogResult = true;
            this.Close();
        }

        // キャンセルボタン
        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            // A false result leaves the caller's return value at -1.
            DialogResult = false;
            this.Close();
        }


        #region コマンド処理

        // 画面最小化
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
            // Uses the same placement as the progress window: the left edge, just below the
            // caption height.
            SystemCommands.ShowSystemMenu(this, new Point(this.Left, this.Top + chrome.CaptionHeight));
        }

        #endregion
    }
}
