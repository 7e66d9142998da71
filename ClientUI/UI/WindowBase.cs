using System;
using System.Windows;

namespace Client.UI
{
    /// <summary>
    /// このプロジェクトにあるウインドウの基底クラス。
    /// ウィンドウごとに処理を委譲できるメソッドを実装するために使用する。
    /// </summary>
    public class WindowBase : Window
    {
        public string SessionID { get; protected set; }
    
        public WindowBase() {
           SessionID = null;
        }

        public WindowBase(string sessionId) {

            // An empty id is rejected as well as null, both reported as ArgumentNullException.
            if (string.IsNullOrEmpty(sessionId)) {
               throw new ArgumentNullException("sessionId");
            }
            SessionID = sessionId;
        }

        /// <summary>
        /// ウインドウを終了するときに実行されるメソッド
        /// オーバーライドして、このウインドウだけの終了処理を実行する
        /// </summary>
        /// <returns>終了処理が全て完了したらtrue, 途中で中止したらfalse</returns>
        public virtual bool Exit()
        {
            // 開いている子ウィンドウを全て閉じる
            foreach (Window child in this.OwnedWindows)
            {
                // Owned windows close before this one so none is left open after it.
                child.Close();
            }

            if (this.Owner != null)
            {
                // Only this window closes; the owner is brought back to the front.
                this.Owner.Activate();
            }

            Close();

            // This base version never cancels; overrides return false to stop partway.
            return true;
        }
    }
}
