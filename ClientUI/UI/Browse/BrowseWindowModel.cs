/*
 * Holds the browsing window's bound state: the panels it can show, the current share point, time
 * and directory, the footer counts and several visibility switches. Properties with backing fields
 * raise change notifications through OnPropertyChanged; the panel, share point and time properties
 * are plain auto-properties and raise none. Setters whose value feeds a computed property also
 * notify that property, as RemainJobs does for RemainJobsVisibility and DirPathList does for
 * DirPathListForPopUp. DirPath has no field of its own: it is written as a path string, split into
 * DirPathList and read back as that list's first entry.
 */
using Client.ServiceReference.TMS;
using Client.UI.Control;
using Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;

namespace Client.UI.Browse
{
    /// <summary>
    /// 参照画面モデル
    /// </summary>
    internal class BrowseWindowModel : ModelBase
    {
        /// <summary>
        /// 共有ポイント一覧画面
        /// </summary>
        public SharePointListPanel SharePointList { get; set; }


        /// <summary>
        /// ファイル一覧画面
        /// </summary>
        public ContentListPanel ContentList { get; set; }

        /// <summary>
        /// 表示ファイル無し画面
        /// </summary>
        public NoContentListPanel NoContentList { get; set; }

        /// <summary>
        /// カレンダー画面
        /// </summary>
        public ScrollCalendar ScCalendar { get; set; }

        /// <summary>
        /// 現在選択されている共有ポイント
        /// </summary>
        public SharePoint CurrentSharePoint { get; set; }

        /// <summary>
        /// 現在選択されている日時
        /// </summary>
        public DateTime CurrentTime { get; set; }

        /// <summary>
        /// 現在のパス
        /// </summary>
        public String DirPath
        {
            set
            {
                // 先頭の区切り文字を除いてから、パス階層リスト取得処理に連携する。
                DirPathList = new ObservableCollection<String>(Common.Utility.getPathHierarchyList(value.TrimStart('\\')));
                // Replacing DirPathList above already notifies DirPathList and
                // DirPathListForPopUp; this line adds the notification for DirPath itself.
                OnPropertyChanged("DirPath");
            }
            get
            {
                // Returns the first hierarchy entry, or null before any path has been set, because
                // the list starts empty.
                return DirPathList.FirstOrDefault();
            }
        }

        /// <summary>
        /// Starts empty rather than null, so the DirPath getter, DirPathListForPopUp and the
        /// window's Count checks work before any path arrives.
        /// </summary>
        private ObservableCollection<String> dirPathList = new ObservableCollection<String>();

        /// <summary>
        /// 現在のパス階層一覧
        /// </summary>
        public ObservableCollection<String> DirPathList
        {
            get
            {
                return dirPathList;
            }
            set
            {
                // Only replacing the collection through this setter notifies DirPathListForPopUp.
                // Adding items to or removing them from the existing collection would not refresh
                // it.
                dirPathList = value;
                OnPropertyChanged("DirPathListForPopUp");
                OnPropertyChanged("DirPathList");
            }
        }
        /// <summary>
        /// 現在のパス(最後の要素を除く)
        /// </summary>
        public List<String> DirPathListForPopUp
        {
            get
            {
                // Drops index 0, the entry DirPath returns, and builds a new list on each read.
                // With fewer than two entries it returns null rather than an empty list.
                if (DirPathList.Count > 1)
                {
                    return DirPathList.Skip(1).ToList();
                }
                return null;
            }
        }

        private Int32 remainJobs = 0;

        /// <summary>
        /// ダウンロードジョブ残り個数
        /// </summary>
        public Int32 RemainJobs
        {
            set
            {
                remainJobs = value;
                // RemainJobsVisibility has no setter, so it is refreshed by raising its
                // notification whenever the count changes.
                OnPropertyChanged("RemainJobsVisibility");
                OnPropertyChanged("RemainJobs");
            }
            get
            {
                return remainJobs;
            }
        }

        /// <summary>
        /// ダウンロードジョブ残り個数の表示フラグ
        /// </summary>
        public Visibility RemainJobsVisibility
        {
            get
            {
                // A count of zero or less hides the counter; a count of 3, for example, shows it.
                if (RemainJobs <= 0)
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
        }

        private Int32 contentCount = 0;

        /// <summary>
        /// コンテンツ数
        /// </summary>
        public Int32 ContentCount
        {
            set
            {
                contentCount = value;
                // Set by the window for both the share-point view and the content view.
                OnPropertyChanged("ContentCount");
            }
            get
            {
                return contentCount;
            }
        }

        /// <summary>
        /// Starts as an empty placeholder control until the window switches to one of its panels.
        /// </summary>
        private UserControl currentContent = new UserControl();

        /// <summary>
        /// 現在選択されているUserControl
        /// </summary>
        public UserControl CurrentContent
        {
            set
            {
                currentContent = value;
                OnPropertyChanged("CurrentContent");
            }
            get
            {
                return currentContent;
            }

        }

        private Visibility visibleCalendar = Visibility.Collapsed;

        /// <summary>
        /// カレンダー表示
        /// </summary>
        public Visibility VisibleCalendar
        {
            set
            {
                visibleCalendar = value;
                OnPropertyChanged("VisibleCalendar");
            }
            get
            {
                return visibleCalendar;
            }
        }

        private bool isLoading = false;

        /// <summary>
        /// ローディング中か
        /// </summary>
        public bool IsLoading
        {
            get
            {
                return isLoading;
            }
            set
            {
                // The loading view and the main view are set to opposite visibilities together;
                // IsLoading itself is stored only after both are set.
                if (value)
                {
                    VisibleLoadingView = Visibility.Visible;
                    VisibleMainView = Visibility.Collapsed;
                }
                else
                {
                    VisibleMainView = Visibility.Visible;
                    VisibleLoadingView = Visibility.Collapsed;
                }

                isLoading = value;
                OnPropertyChanged("IsLoading");
            }
        }

        private Visibility visibleMainView = Visibility.Visible;

        /// <summary>
        /// メインコンテンツ表示
        /// </summary>
        public Visibility VisibleMainView
        {
            set
            {
                visibleMainView = value;
                OnPropertyChanged("VisibleMainView");
            }
            get
            {
                return visibleMainView;
            }
        }

        private Visibility visibleLoadingView = Visibility.Collapsed;

        /// <summary>
        /// ローディング中か
        /// </summary>
        public Visibility VisibleLoadingView
        {
            set
            {
                visibleLoadingView = value;
                OnPropertyChanged("VisibleLoadingView");
            }
            get
            {
                return visibleLoadingView;
            }
        }

        /// <summary>
        /// コンテンツ一覧表示か
        /// </summary>
        private bool isContentList;

        /// <summary>
        /// コンテンツ一覧表示かを取得する
        /// </summary>
        public bool IsContentList
        {
            get
            {
                return isContentList;
            }
            set
            {
                // The window sets this to true when a content list is loaded and to false when the
                // share-point list is shown.
                isContentList = value;
                OnPropertyChanged("IsContentList");
            }
        }
    }
}
