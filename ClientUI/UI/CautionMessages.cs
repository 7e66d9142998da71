/*
 * Holds fixed newline-terminated prompt strings and one helper that shows a given message under a
 * fixed caution caption, returning the user's choice.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Common.UI.Utility;

namespace Client.UI
{
    class Messages
    {
        /// <summary>
        /// アカウトIDを入力してください。
        /// </summary>
        public static string AccountIdNotInput = "アカウントIDを入力してください。 " + "\n";

        public static string PasswordInput = "パスワードを入力してください。 " + "\n";

        /// <summary>
        /// 全ての履歴の削除を実行しますか？
        /// </summary>
        public static String ClearHistryMessage = "全ての履歴の削除を実行しますか？" + "\n";
    }

    class CautionMessages
    {

        /// <summary>
        /// Passes msg to WindowUtility.ShowMessageBox under a fixed caption and returns its result
        /// unchanged, so callers compare it with MessageBoxResult values.
        /// </summary>
        public static MessageBoxResult ShowYesNoMessageBox(String msg)
        {
            return WindowUtility.ShowMessageBox("注意", msg);
        }

        /// <summary>
        /// ログアウトしてもよろしいですか？
        /// </summary>
        public static String LogoutMessage = "ログアウトしてもよろしいですか？" + "\n";
        public static String DeleteMessage = "削除してもよろしいですか？" + "\n";
        public static String ClearMessage = "クリアしてもよろしいですか？" + "\n";
    }
}
