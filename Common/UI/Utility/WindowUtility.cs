/*
 * Wraps the WPF MessageBox and Window calls used by screens: yes/no and warning boxes, modal child
 * windows centred on their owner, and a search up the element tree for an ancestor of a given
 * type. getParentComponent walks upward through getParent, which prefers the visual parent and
 * falls back to the logical parent. This lets elements without a visual parent still be traced to
 * their containers.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Common.UI.Utility
{
    /// <summary>
    /// ウィンドウ・メッセージボックス表示の共通処理
    /// </summary>
    public static class WindowUtility
    {
        /// <summary>
        /// はい／いいえを問うメッセージボックスを表示する
        /// </summary>
        /// <param name="title">タイトル</param>
        /// <param name="message">メッセージ</param>
        /// <returns>押されたボタン</returns>
        public static MessageBoxResult ShowMessageBox(string title, string message)
        {
            // MessageBox.Show takes the text before the caption, which is the reverse of this
            // method's parameter order.
            return MessageBox.Show(message, title, MessageBoxButton.YesNo, MessageBoxImage.Question);
        }

        /// <summary>
        /// 親ウィンドウを指定して、はい／いいえを問うメッセージボックスを表示する
        /// </summary>
        /// <param name="owner">親ウィンドウ。null の場合は親なしで表示する</param>
        /// <param name="title">タイトル</param>
        /// <param name="message">メッセージ</param>
        /// <returns>押されたボタン</returns>
        public static MessageBoxResult ShowMessageBox(Window owner, string title, string message)
        {
            if (owner == null)
            {
                return ShowMessageBox(title, message);
            }
            return MessageBox.Show(owner, message, title, MessageBoxButton.YesNo, MessageBoxImage.Question);
        }

        /// <summary>
        /// 注意メッセージボックス（OK ボタンのみ）を表示する
        /// </summary>
        /// <param name="title">タイトル</param>
        /// <param name="message">メッセージ</param>
        public static void ShowCautionMessageBox(string title, string message)
        {
            MessageBox.Show(message, title, MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        /// <summary>
        /// 子ウィンドウをモーダルで表示する
        /// </summary>
        /// <param name="owner">親ウィンドウ</param>
        /// <param name="window">表示するウィンドウ</param>
        /// <returns>表示したウィンドウの DialogResult</returns>
        public static bool? ShowSubWindow(Window owner, Window window)
        {
            // Owner is set before ShowDialog so that CenterOwner can place the window over the
            // parent; ShowDialog blocks until the child closes.
            window.Owner = owner;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            return window.ShowDialog();
        }

        /// <summary>
        /// 子ウィンドウの親ウィンドウを設定する（表示は呼び出し元で行う）
        /// </summary>
        /// <param name="owner">親ウィンドウ</param>
        /// <param name="window">子ウィンドウ</param>
        public static void SetSubWindow(Window owner, Window window)
        {
            // Only Owner is set here; the caller chooses Show or ShowDialog and the startup
            // position.
            window.Owner = owner;
        }

        /// <summary>
        /// 要素の親をたどり、指定した型の最初の要素を取得する
        /// </summary>
        /// <typeparam name="T">探す要素の型</typeparam>
        /// <param name="element">起点の要素</param>
        /// <returns>見つかった要素。見つからない場合は null</returns>
        public static T getParentComponent<T>(DependencyObject element) where T : DependencyObject
        {
            // The search starts at the parent, so the starting element is never returned, even if
            // it is of type T.
            DependencyObject current = getParent(element);
            while (current != null)
            {
                T found = current as T;
                if (found != null)
                {
                    return found;
                }
                // Reaching a root, whose parent is null, ends the loop with a null result.
                current = getParent(current);
            }
            return null;
        }

        /// <summary>
        /// ビジュアルツリー上の親を取得する。取得できない場合は論理ツリー上の親を取得する
        /// </summary>
        private static DependencyObject getParent(DependencyObject element)
        {
            if (element == null)
            {
                return null;
            }
            DependencyObject parent = null;
            // VisualTreeHelper.GetParent accepts only Visual or Visual3D and throws for other
            // objects, such as a FrameworkContentElement; those objects go straight to the logical
            // tree.
            if (element is Visual || element is Visual3D)
            {
                parent = VisualTreeHelper.GetParent(element);
            }
            // Also covers visuals that have no visual parent but are still held by a logical
            // parent.
            if (parent == null)
            {
                parent = LogicalTreeHelper.GetParent(element);
            }
            return parent;
        }
    }
}
