/*
 * Lists the archived contents of one folder of a share point at a chosen time. Pages come from the
 * time-machine service on a background task and are added to a collection bound to the view.
 * ShowContentList first makes a one-item probe call, so a failing request is reported before the
 * current list is touched. It then cancels any earlier load, clears the list, records the share
 * point, path and date, and starts the new paged load. Those recorded values drive double-click
 * navigation into subfolders, the version window for files, and the restore button, which first
 * asks checkDownloadPath about overwriting.
 */
using Client.ServiceReference;
using Client.ServiceReference.TMS;
using Common;
using IOW;
using Common.UI.Utility;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ServiceModel;
using Client.Setting;

namespace Client.UI.Browse
{
	/// <summary>
	/// ContentListPanel.xaml の相互作用ロジック
	/// </summary>
	public partial class ContentListPanel : UserControl
	{
		/// <summary>
		/// After each page the first argument is the number of items now in the list, counting only
		/// items that passed the hidden filters; a failed load sends 0 and 0.
		/// </summary>
		public delegate void FooterUpdateEventHandler(object sender, FooterUpdateEventArgs e);
		public event FooterUpdateEventHandler FooterUpdateEvent;
		
		public delegate void SharePointSelectEventHandler(object sender, SharePointSelectEventArgs e);
		/// <summary>
		/// Raised each time a new listing starts, with the share point and trimmed path, but with
		/// DateTime.MinValue rather than the search date.
		/// </summary>
		public event SharePointSelectEventHandler DirpathUpdateEvent;

		private string SessionID { get; set; }
		public SharePoint SharePoint { get; private set; } = null;
		public string DirPath { get; private set; } = null;
		public DateTime SearchDate { get; private set; }
		private static ILogger logger = LogManager.GetLogger();

		public ContentListPanel(string sessionId)
		{
			SessionID = sessionId;
			InitializeComponent();
		}

		/// <summary>
		/// パスに該当するコンテンツの一覧を表示します。
		/// </summary>
		/// <param name="sharePoint">転送で使用する共有ポイント</param>
		/// <param name="dirPath">対象のパス</param>
		/// <param name="date">取得時刻</param>
		public void ShowContentList(SharePoint sharePoint, string dirPath, DateTime date)
		{
			ContentListPanelModel model = (ContentListPanelModel)DataContext;
			Session session = SessionManager.getInstance().getSession(SessionID);
			// For example "\docs\a" becomes "docs\a"; this trimmed form is stored in DirPath and
			// later combined with child names on double-click.
			dirPath = dirPath.TrimStart('\\');
			try
			{
				var client = session.CreateClient<ExplorerTimeMachineServiceClient>();
				// The result of this offset 0, limit 1 call is ignored; because it runs
				// synchronously, a failing request stops here before the running load is cancelled
				// or the list cleared.
				client.GetArchiveContents(SessionID, sharePoint.Id, sharePoint.getVVAULTdrivePath(dirPath), date, model.Sort, model.Order, 0, 1);
			}
			catch (Exception e)
			{
				var ex = ClientException.Convert(e);
				logger.Error("コンテンツの一覧取得に失敗しました", ex);
				ex.ShowMessage();
				return;
			}

			// Only the newest load may keep adding to the list; the old task's OnCancel skips
			// clearing once SetListTask refers to its replacement.
			if (SetListTask != null && !SetListTask.IsCompleted)
			{
				SetListTask.Cancell();
			}

			SetListTask = session.CreateClientTask<ExplorerTimeMachineServiceClient>((t, client) =>
			{
				// Pages are requested until the service returns an empty one; for example, 250
				// items give calls at offsets 0, 100, 200 and 300, and the last returns nothing.
				int offset = 0;
				int limit = 100;
				ArchiveContent[] ret = null;
				// The hidden-item settings are read once per load, so a change takes effect on the
				// next ShowContentList.
				bool hideHidden = !RegistryUtil.IsShowHidden();
				bool hideSuperHidden = !RegistryUtil.IsShowSuperHidden();

				do
				{
					// Checked before every request, so a cancelled load makes no further calls;
					// the resulting OperationCanceledException is ignored by OnError.
					t.Canceller.Token.ThrowIfCancellationRequested();
					ret = client.GetArchiveContents(SessionID, sharePoint.Id, sharePoint.getVVAULTdrivePath(dirPath), date, model.Sort, model.Order, offset, limit);
					// ContentList is bound to the UI, so items are added on the dispatcher thread;
					// the footer count covers only items that passed the hidden filters. A page that
					// arrives after a newer load cancelled this one is dropped.
					this.Dispatcher.Invoke(() =>
					{
						if (t.Canceller.IsCancellationRequested) { return; }
						foreach (var content in ret)
						{
							if (hideHidden && content.IsHidden)
							{
								//隠し属性ONは隠す設定
								continue;
							}
							if (hideSuperHidden && content.IsOSProtected)
							{
								//コンテンツね保護はOSが管理するシステムファイルなどの条件を満たす場合は隠す設定
								continue;
							}
							model.ContentList.Add(content);
						}
						FooterUpdateEvent?.Invoke(this, new FooterUpdateEventArgs(model.ContentList.Count, 0));
					});
					offset += limit;
					if (offset == 0)
					{
						limit = 300;
					}
				} while (ret.Count() > 0);
			});

			SetListTask.OnError += (task, client, exceptionList) =>
			{
				// These two exception types are not reported; any other failure resets the footer
				// to zero and shows a message.
				if (exceptionList[0] is OperationCanceledException) { return; }
				if (exceptionList[0] is CommunicationObjectAbortedException) { return; }

				this.Dispatcher.Invoke(() => { FooterUpdateEvent?.Invoke(this, new FooterUpdateEventArgs(0, 0)); });
				var ex = ClientException.Convert(exceptionList[0]);
				logger.Error("コンテンツの一覧取得に失敗しました", ex);
				ex.ShowMessage();
			};

			SetListTask.OnCancel += (task, client) =>
			{
				this.Dispatcher.Invoke(() =>
				{
					// The list is cleared only if no newer load has taken over; a newer load
					// clears it itself, and this clear could arrive after its new items.
					if (task == SetListTask) { model.ContentList.Clear(); }
				});
				logger.Debug("コンテンツの一覧取得をキャンセルしました");
			};
			
			// The list is cleared before Start, so the new task's pages are appended to an empty
			// list.
			model.ContentList.Clear();

			//情報保存
			this.DirPath = dirPath;
			this.SharePoint = sharePoint;
			this.SearchDate = date;
			if(DirpathUpdateEvent != null)
			{ 
				DirpathUpdateEvent?.Invoke(this, new SharePointSelectEventArgs(sharePoint, DateTime.MinValue, dirPath));
			}

			SetListTask.Start(true);
		}
		/// <summary>
		/// Holds the newest load; each ShowContentList replaces it, and OnCancel compares against
		/// it to tell a superseded task from the current one.
		/// </summary>
		private Common.CancellableTask<ExplorerTimeMachineServiceClient> SetListTask;

		/// <summary>
		/// コンテンツリストがダブルクリックされた時の処理です。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ContentListDataGrid_MouseDoubleClick(object sender, RoutedEventArgs e)
		{
			var fe = (FrameworkElement)sender;
			if(fe != null)
			{
				var ac = (ArchiveContent)fe.DataContext;
				if (ac != null)
				{
					if(ac.IsFolder)
					{
						// Opening a folder reloads this panel with the child path, the same share
						// point and the same search date, going through the probe, cancel and
						// clear steps again.
						ShowContentList(this.SharePoint, PathW.Combine(DirPath, ac.Name), this.SearchDate);
					}
					else
					{
						// A file opens a separate version-list window for the same point in time.
						var dialog = new ArchListWindow(SessionID, this.SharePoint, ac, SearchDate);
						dialog.ShowVersionList(PathW.Combine(DirPath, ac.Name), ac);
						WindowUtility.SetSubWindow(WindowUtility.getParentComponent<WindowBase>(this), dialog);
						dialog.Show();
					}
				}
			}
		}

		private void RestoreBtn_Click(object sender, RoutedEventArgs e)
		{
			var ac = (ArchiveContent)((FrameworkElement)sender).DataContext;
			// The restore starts only if checkDownloadPath returns true; the job gets the panel's
			// current share point, folder and search date.
			if(checkDownloadPath(ac, WindowUtility.getParentComponent<WindowBase>(this))) {
				var dialog = new Client.UI.Job.ContentListProgressWindow(SessionID, new download.AliveJob(SharePoint, ac, DirPath, SearchDate));
				WindowUtility.ShowSubWindow(WindowUtility.getParentComponent<WindowBase>(this), dialog);
			}

		}

		/// <summary>
		/// Returns false only when the user answers No to an overwrite prompt. With IsAddDir set,
		/// or with nothing of the same kind at Path\Name, it returns true without asking. For
		/// example, Path "D:\dl" and folder "logs" checks whether directory "D:\dl\logs" exists.
		/// </summary>
		public static bool checkDownloadPath(ArchiveContent ac, Window owner)
		{
			bool hasContinued = true;

			//ダウンロード設定を参照
			var setting = SettingManager.getInstance().getSetting<UserSetting>().download;

			if (!setting.IsAddDir)
			{
				var dPath = setting.Path + "\\" + ac.Name;
				//リストア先の同名チェック
				if (ac.IsFolder && System.IO.Directory.Exists(dPath))
				{
					if (WindowUtility.ShowMessageBox(owner, "注意", "ダウンロード先に同名フォルダが存在します。上書きしますか？") == MessageBoxResult.No)
					{
						hasContinued = false;
					}
				}
				else if (!ac.IsFolder && System.IO.File.Exists(dPath))
				{
					if (WindowUtility.ShowMessageBox(owner, "注意", "ダウンロード先に同名ファイルが存在します。上書きしますか？") == MessageBoxResult.No)
					{
						hasContinued = false;
					}
				}
			}
			return hasContinued;
		}
	}

	/// <summary>
	/// Sort and Order are passed unchanged to every GetArchiveContents call and default to name
	/// ascending; ShowContentList clears and fills the existing ContentList rather than replacing
	/// it.
	/// </summary>
	class ContentListPanelModel : ModelBase
	{
		public const string SORT_NAME = "name";
		public const string SORT_BACKUP_DATE = "backup_date";
		public const string SORT_UPDATE_DATE = "update_date";
		public const string SORT_SIZE = "size";
		public const string ORDER_ASC = "asc";
		public const string ORDER_DESC = "desc";

		private ObservableCollection<ArchiveContent> contentList = new ObservableCollection<ArchiveContent>();
		public ObservableCollection<ArchiveContent> ContentList { get { return contentList; } set { contentList = value; OnPropertyChanged("ContentList"); } }
		private string _sort = SORT_NAME;
		public string Sort { get { return _sort; } set { _sort = value; OnPropertyChanged("Sort"); } }
		private string _order = ORDER_ASC;
		public string Order { get { return _order; } set { _order = value; OnPropertyChanged("Order"); } }
	}
}
