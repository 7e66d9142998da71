/*
 * Shows every stored version of one archive file and lets the user start a download of any listed
 * version. ShowVersionList clears the bound ArchListWindowModel, then a client task pages through
 * GetArchiveFileVersions and adds each page to ArchList through the Dispatcher. While adding, it
 * flags the version whose BackupDate matches the given content as the base one. It also records
 * DirPath, which RestoreBtn_Click later passes with the SharePoint and SearchDate into a new
 * AliveJob shown in a ContentListProgressWindow. A failed listing is logged and shown, and the
 * window is then closed.
 */
using Client.download;
using Client.ServiceReference;
using Client.ServiceReference.TMS;
using Client.UI.Job;
using Common;
using IOW;
using Common.UI.Utility;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Client.UI.Browse
{
    /// <summary>
    /// ArchListWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class ArchListWindow : WindowBase
    {
        private static ILogger logger = LogManager.GetLogger();

        /// <summary>
        /// Share the window was opened for; its Id and drive path go into every version query, and
        /// it is handed to each download job.
        /// </summary>
        private SharePoint SharePoint { get; set; }

        /// <summary>
        /// Directory part of the file path given to ShowVersionList, without the SharePoint name;
        /// it stays null until that method runs, and RestoreBtn_Click passes whatever it holds into
        /// the AliveJob.
        /// </summary>
        private String DirPath { get; set; }

        /// <summary>
        /// 時間
        /// </summary>
        public DateTime SearchDate { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="SessionID"></param>
        /// <param name="sp">SharePoint</param>
        /// <param name="a_content">選択されたArchiveContent(アーカイブファイル)</param>
        /// <param name="s_date">時間</param>
        public ArchListWindow(String SessionID, SharePoint sp, ArchiveContent a_content, DateTime s_date)
            :base(SessionID)
        {
            InitializeComponent();
            this.SharePoint = sp;
            this.SearchDate = s_date;

            String name = a_content.Name;
            // The caption is the item's name followed by the explorer version text; for example, a
            // file named report.txt gives "report.txt - " plus that text.
            this.Title = name + " - " + AssemblyInfoUtility.GetVvaultExplorerVersionInfo();
            this.Icon = IconUtil.GetBitmapSource(!a_content.IsFolder, a_content.Name, true);
        }

        /// <summary>
        /// ダウンロードボタン押下時のイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RestoreBtn_Click(object sender, RoutedEventArgs e)
        {
            // Each row's button carries its ArchiveContent version as DataContext, so the clicked
            // button identifies which version to download.
            ArchiveContent item = (ArchiveContent)((Button)sender).DataContext;
            // checkDownloadPath decides, with this window as owner, whether the download may go
            // ahead; when it returns false nothing is started.
            if (ContentListPanel.checkDownloadPath(item, this))
            {
                // The job combines the clicked version with the window's share, the directory
                // stored by ShowVersionList and the search time given to the constructor.
                ContentListProgressWindow clpw = new ContentListProgressWindow(this.SessionID, new AliveJob(this.SharePoint, item, this.DirPath, this.SearchDate));
                WindowUtility.ShowSubWindow(this, clpw);
            }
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
            // The system menu opens at the window's left edge, one caption height below its top,
            // just under the caption area that WindowChrome reports.
            var wc = System.Windows.Shell.WindowChrome.GetWindowChrome(this);
            SystemCommands.ShowSystemMenu(this, new Point(this.Left, this.Top + wc.CaptionHeight));
        }

        #endregion 

        #region 拡張メソッド

        /// <summary>
        /// アーカイブファイルのバージョン一覧を表示
        /// </summary>
        /// <param name="filePath">SharePointを含まないVVAULTDriveのパス</param>
        /// <param name="content">ArchiveContent そのファイル情報</param>
        public void ShowVersionList(string filePath, ArchiveContent content)
        {
            ArchListWindowModel model = (ArchListWindowModel)this.DataContext;
            // Clearing first means a repeated call replaces the previous list instead of appending
            // to it.
            model.ArchList.Clear();

            Session session = SessionManager.getInstance().getSession(this.SessionID);
            // FullPath is the parent directory of the file with the share name in front; TrimStart
            // removes any leading backslashes, so \Share\dir is shown as Share\dir.
            model.FullPath = PathW.GetDirectoryName(PathW.Combine(SharePoint.Name, filePath)).TrimStart('\\');
            this.DirPath = PathW.GetDirectoryName(filePath);

            // List updates inside the task go through Dispatcher.Invoke so the bound
            // ObservableCollection is changed on the window's thread.
            var task = session.CreateClientTask<ExplorerTimeMachineServiceClient>((ctask, client) =>
            {
                int start = 0;
                // The first request asks for 100 versions from offset 0.
                int count = 100;
                ArchiveContent[] contents = null;
                do
                {
                    // Each call asks for up to count versions starting at offset start, identified
                    // by the share, the content Id and the file's VVAULT drive path.
                    contents = client.GetArchiveFileVersions(base.SessionID, SharePoint.Id, content.Id, SharePoint.getVVAULTdrivePath(filePath), start, count);
                    this.Dispatcher.Invoke(() =>
                    {
                        foreach (ArchiveContent cont in contents)
                        {
                            // The version with the same BackupDate as the content passed in is
                            // flagged IsBaseContent.
                            if (cont.BackupDate.Equals(content.BackupDate))
                            {
                                cont.IsBaseContent = true;
                            }
                            model.ArchList.Add(cont);
                        }
                    });
                    // Trace: 0+100 gives start 100, which switches count to 300; the next request
                    // reads 300 from offset 100, then start becomes 400, 700 and so on, because
                    // start never equals 100 again.
                    start += count;
                    //1回目のみ100
                    if (start == 100)
                    {
                        count = 300;
                    }
                    // Count tracks the rows loaded so far and is updated after each page.
                    model.Count = model.ArchList.Count;
                } while (contents.Count() > 0);
            });
            task.OnComplete += (ctask, client) =>
            {
            };
            task.OnCancel += (ctask, client) =>
            {
            };
            task.OnError += (ctask, client, exceptionList) =>
            {
                // Only the first exception in the list is converted, logged and shown before the
                // window is closed on its own thread.
                ClientException ex = ClientException.Convert(exceptionList[0]);
                logger.Error("コンテンツバージョンの一覧取得に失敗しました", ex);
                ex.ShowMessage();
                this.Dispatcher.Invoke(() =>
                {
                    this.Close();
                });
            };
            task.Start(true);
        }

        #endregion
    }

    /// <summary>
    /// Binding model for the window, holding the parent path label, the version rows and their
    /// count. Each setter raises PropertyChanged with the property's name so bound controls
    /// refresh.
    /// </summary>
    class ArchListWindowModel : ModelBase
    {
        /// <summary>
        /// 同名ファイル格納フォルダの親
        /// </summary>
        private String fullpath = "";
        /// <summary>
        /// ShowVersionList adds rows to this one instance, so the list notifies through
        /// CollectionChanged rather than through the ArchList setter.
        /// </summary>
        private ObservableCollection<ArchiveContent> archList = new ObservableCollection<ArchiveContent>();
        int count = 0;

        /// <summary>
        /// 同名ファイル格納フォルダの親のパス
        /// </summary>
        public String FullPath
        {
            get { return this.fullpath; }
            set
            {
                this.fullpath = value;
                OnPropertyChanged("FullPath");
            }
        }

        /// <summary>
        /// バージョンリスト
        /// </summary>
        public ObservableCollection<ArchiveContent> ArchList
        {
            get { return this.archList; }
            set
            {
                this.archList = value;
                OnPropertyChanged("ArchList");
            }
        }

        /// <summary>
        /// バージョン一覧数
        /// </summary>
        public int Count
        {
            get { return this.count; }
            set
            {
                this.count = value;
                OnPropertyChanged("Count");
            }
        }
    }
}
