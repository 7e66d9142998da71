/*
 * Shows share points grouped under their server display names and reports the one the user clicks
 * to a subscriber. The constructor fills the list with generated sample entries through
 * CreateServerInfolist, which groups them in first-seen order. The model's setServerList builds
 * the same grouping from an array, sorted by display name, and replaces ServerList.
 * CallContentList reads the clicked element's share point and raises SelectSharePointEvent.
 */
using Client.ServiceReference;
using Client.ServiceReference.TMS;
using Common;
using Common.UI.Utility;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Client.UI.Browse
{
	/// <summary>
	/// SharePointListPanel.xaml の相互作用ロジック
	/// </summary>
	public partial class SharePointListPanel : UserControl
	{
		public delegate void SharePointSelectEventHandler(object sender, SharePointSelectEventArgs e);
		/// <summary>
		/// This must be subscribed before any share point is clicked; otherwise CallContentList
		/// throws InvalidOperationException.
		/// </summary>
		public event SharePointSelectEventHandler SelectSharePointEvent = null;

		private string SessionId { get; set; }

		public SharePointListPanel(string sessionId)
		{
			SessionId = sessionId;
			InitializeComponent();
			InitSPList();
		}

		/// <summary>
		/// サーバーリストにサンプルImageを読み込ませる
		/// </summary>
		private void InitSPList()
		{
			var model = (SharePointListPanelModel)DataContext;
			var sampleList = new List<SharePoint>();
			// 3 servers times 3 share points gives 9 entries, for example "SHPoint 2-3" under
			// "SampleServer2", which group into 3 server rows.
			foreach (int i in Enumerable.Range(1, 3))
			{
				foreach (int j in Enumerable.Range(1, 3))
				{
					sampleList.Add(new SharePoint { ServerName = "SampleServer"+i, ServerDisplayName = "SampleServer" + i, Name = string.Format("SHPoint {0}-{1}", i.ToString(), j.ToString()) });
				}
			}
            model.ServerList = CreateServerInfolist(sampleList);
        }

        /// <summary>
        /// Groups by ServerDisplayName in first-appearance order and keeps the input order within
        /// each group; a null list yields an empty collection.
        /// </summary>
        public ObservableCollection<ShareServerInfo> CreateServerInfolist(List<SharePoint> spl)
        {
            ObservableCollection <ShareServerInfo>result = new ObservableCollection<ShareServerInfo> ();
            if (spl != null)
            {
                foreach (var displayName in spl.Select(i => i.ServerDisplayName).Distinct())
                {
                    result.Add(new ShareServerInfo
                    {
                        Name = displayName,
                        SharePoints = spl.Where(j => j.ServerDisplayName == displayName).ToList()
                    });
                }
            }
            return result;

        }

		/// <summary>
		/// コンテンツに情報を要求
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void CallContentList(object sender, RoutedEventArgs e)
		{
			
			//親情報を取得するためのもの。FrameworkElementに型変換しない場合、親の情報を取得出来ない。
			SharePoint sharePoint = (SharePoint)(sender as FrameworkElement).DataContext;

			if (SelectSharePointEvent == null)
			{
				throw new InvalidOperationException("SelectSharePointEventが指定されていません");
			}
			// Passes no path and DateTime.MinValue, so only the share point identifies the
			// selection.
			SelectSharePointEvent.Invoke(this, new SharePointSelectEventArgs(sharePoint, DateTime.MinValue, null));
		}
	}

	class SharePointListPanelModel : ModelBase
	{
		private ObservableCollection<ShareServerInfo> serverList = new ObservableCollection<ShareServerInfo>();
		public ObservableCollection<ShareServerInfo> ServerList { get { return serverList; } set { serverList = value; OnPropertyChanged("ServerList"); } }
		/// <summary>
		/// Same grouping as CreateServerInfolist, but the SortedDictionary orders servers by
		/// display name, and a first occurrence is detected by catching KeyNotFoundException.
		/// Assigning ServerList raises change notification for the bound view.
		/// </summary>
		public void setServerList(SharePoint[] list)
		{
			var serverList = new SortedDictionary<string, List<SharePoint>>();
			foreach (var sp in list)
			{
				List<SharePoint> spns;
				try
				{
					spns = serverList[sp.ServerDisplayName];
				}
				catch (KeyNotFoundException)
				{
					spns = new List<SharePoint>();
					serverList.Add(sp.ServerDisplayName, spns);
				}
				spns.Add(sp);
			}

			var sis = new ObservableCollection<ShareServerInfo>();
			foreach (KeyValuePair<string, List<SharePoint>> item in serverList)
			{
				sis.Add(new ShareServerInfo
				{
					Name = item.Key,
					SharePoints = item.Value
				});
			}
			ServerList = sis;
		}
	}
	public class ShareServerInfo
	{
		public string Name { get; set; }

		public List<SharePoint> SharePoints { get; set; }
	}
}
