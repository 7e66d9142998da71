/*
 * Shows the help pages in a window. Once the window first renders, the browser control is pointed
 * at ve_help/index.html in the executing assembly's directory. The title-bar handlers and the
 * window-menu command each pass this window to SystemCommands.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Reflection;
using IOW;
using Common;

namespace Client.UI.Help
{
    /// <summary>
    /// ヘルプ画面
    /// </summary>
    public partial class HelpWindow : Window
    {
        public HelpWindow()
        {
            InitializeComponent();

            Title = "ヘルプ";

            // The page is loaded only after the window first renders, so the window appears before
            // navigation starts.
            ContentRendered += (s, e) =>
           {
               string path = PathW.GetDirectoryName(Assembly.GetExecutingAssembly().Location).Replace('\\', '/').Replace(':', '$');

               wBrowser.Source = new Uri("file://127.0.0.1/" + path + "/ve_help/index.html");
           };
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
            // The menu opens at the window's left edge, CaptionHeight below its top, under the
            // caption area.
            SystemCommands.ShowSystemMenu(this, new Point(this.Left, this.Top + chrome.CaptionHeight));
        }
        #endregion
    }
}
