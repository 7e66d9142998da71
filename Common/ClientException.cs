/*
 * Turns any exception into a user-facing error carrying an ErrorCode and shows it in a message
 * box. Convert maps known failure types to fixed codes or to the code a server fault carries.
 * ShowMessage then displays the message with the code in the title and passes the code to every
 * handler on the static ExecAfterShowMessage event, which Init clears.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Windows;

namespace Common
{
    /// <summary>
    /// 利用者に示すエラー
    /// </summary>
    public class ClientException : Exception
    {
        /// <summary>
        /// エラーメッセージ表示後に、エラーコードを受け取って実行する処理
        /// </summary>
        public static event Action<string> ExecAfterShowMessage;

        /// <summary>
        /// エラーコード
        /// </summary>
        public ErrorCode ErrorCode { get; private set; }

        public string Code
        {
            get { return ErrorCode.Code; }
        }

        public ClientException(ErrorCode code, Exception inner)
            : this(code, inner, null)
        {
        }

        /// <param name="code">エラーコード</param>
        /// <param name="inner">原因となった例外</param>
        /// <param name="detail">メッセージに添える詳細（ファイル名など）</param>
        public ClientException(ErrorCode code, Exception inner, string detail)
            : base(string.IsNullOrEmpty(detail) ? code.Message : code.Message + "\n" + detail, inner)
        {
            // The base message is the code's text, plus a line break and the detail when detail is
            // not empty, as in a file name appended under the message.
            ErrorCode = code;
        }

        /// <summary>
        /// エラーメッセージ表示後の処理を全て解除する
        /// </summary>
        public static void Init()
        {
            ExecAfterShowMessage = null;
        }

        /// <summary>
        /// 例外を利用者に示すエラーに変換する
        /// </summary>
        public static ClientException Convert(Exception e)
        {
            if (e is ClientException)
            {
                return (ClientException)e;
            }
            // Tested before CommunicationException because FaultException derives from it;
            // otherwise server faults would be reported as connection failures.
            if (e is FaultException)
            {
                // サーバーのエラー情報（FaultException<ErrorInfo>.Detail）のコードとメッセージを使う
                object detail = e.GetType().GetProperty("Detail")?.GetValue(e);
                // Reflection reads Detail, then its Code and Message, so any fault detail type
                // with string Code and Message properties works; a missing property or a
                // non-string value gives null here.
                string code = detail?.GetType().GetProperty("Code")?.GetValue(detail) as string;
                if (string.IsNullOrEmpty(code))
                {
                    // Without a code, the generic server error is used and the fault's own text is
                    // appended as detail.
                    return new ClientException(ErrorCode.SRV_ServerError, e, e.Message);
                }
                string message = detail.GetType().GetProperty("Message")?.GetValue(detail) as string;
                return new ClientException(new ErrorCode(code, message ?? e.Message), e);
            }
            if (e is CommunicationException || e is TimeoutException || e is WebException || e is SocketException)
            {
                return new ClientException(ErrorCode.CON_ConnectionFailure, e);
            }
            return new ClientException(ErrorCode.APP_UNKNOWN, e);
        }

        /// <summary>
        /// エラーメッセージを表示し、表示後の処理を実行する。どのスレッドからでも呼べる
        /// </summary>
        public void ShowMessage()
        {
            Action show = () =>
            {
                MessageBox.Show(Message, "エラー(" + Code + ")", MessageBoxButton.OK, MessageBoxImage.Error);
                ExecAfterShowMessage?.Invoke(Code);
            };
            if (Application.Current != null)
            {
                // Invoke runs synchronously on the UI thread, so a worker thread calling this
                // waits until the box is closed and the handlers have run.
                Application.Current.Dispatcher.Invoke(show);
            }
            else
            {
                // With no WPF Application, the box and the handlers run on the calling thread.
                show();
            }
        }
    }
}
