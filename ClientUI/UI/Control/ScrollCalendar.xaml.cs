using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Client.UI.Browse;
using Common.UI.Controls;
using Common.UI.Utility;

namespace Client.UI.Control
{
    /*
     * ファイル名   : ScrollCalendar.xaml.cs  
     * @class       : ScrollCalendar
     * 
     * 概要         : 日付UIクラス
     * 
     * 作成日       : 2014/07/01
     *
     * 更新日       : 2014/09/02 8:30
     * 更新理由     : コーディングガイドライン準拠
    */
    #region [ScrollCalendar]
    /// <summary>
    /// ScrollCalendar.xaml の相互作用ロジック
    /// </summary>
    public partial class ScrollCalendar : System.Windows.Controls.UserControl
    {
        #region [フィールド]
        /* --- デリゲート設定処理 --- */
        public delegate void DateSelectEventHandler(object sender, SharePointSelectEventArgs e);
        #endregion
        #region [イベント]
        /// <summary>
        /// 日付変更時のイベント
        /// </summary>
        public event DateSelectEventHandler DateSelectEvent;
        #endregion
        #region [フィールド]
        /// <summary>
        /// 日付情報リスト
        /// </summary>
        private BackGroundReadList<TimeSelectPanel> brl;
        /// <summary>
        /// Number of day panels added so far. It is also how many days back the next panel goes.
        /// </summary>
        private int count = 0;
        #endregion
        #region [構築処理]
        /*
         * メソッド名   : ScrollCalendar  
         * @method      : ScrollCalendar
         * 
         * 概要         : コンストラクタ
         * 
         * 作成日       : 2014/07/01
         *
         * 更新日       : 2014/09/02 8:30
         * 更新理由     : コーディングガイドライン準拠
         */
        public ScrollCalendar()
        {
            /* --- XAMLコンポーネントの記憶 --- */
            this.InitializeComponent();

            /* --- 初期化処理 --- */
            brl = new BackGroundReadList<TimeSelectPanel>(BK);
            // The list is bound before reading starts, so each panel appears as soon as BK adds
            // it.
            listBox.ItemsSource = brl.List;

            // 画面が非表示になった時に呼ばれるイベントを登録
            brl.setUnload(this);

            // BackGroundReadListの処理を開始
            brl.StartRead();
        }

        /// <summary>
        /// Adds one day panel per call, on the UI thread, and returns true until the fourteenth
        /// panel has been added.
        /// </summary>
        public bool BK(ObservableCollection<TimeSelectPanel> contentControlList)
        {
            /*
            * メソッド名 : BK
            * @method    : BK
            * 
            * 概略       : BackGroundReadListの処理を行うメソッド
            * 
            * 作成日     : 2014/11/10
            *
            * 更新日     : 2014/09/02 8:30
            * 更新理由   : コーディングガイドライン準拠
            */

            this.Dispatcher.Invoke(new System.Action(() =>
            {
                // Today's midnight is read on every call, not once for the whole list.
                DateTime date = DateTime.Now;
                date = date.Date;

                TimeSelectPanel child = new TimeSelectPanel(date.AddDays(-count));
                child.DateSelectEvent += new TimeSelectPanel.DateSelectEventHandler(
                            this.CallContentListUpdate);

                contentControlList.Add(child);
                // count is incremented inside the synchronous Invoke, so the return below sees the
                // new value.
                count++;

            }));

            // The first call adds today, and count becomes 1 (true). The fourteenth call adds
            // today minus 13 days, and count becomes 14 (false).
            return count < 14;
        }
        #endregion
        #region [呼出しメソッド]
        #region [付属イベント処理]
        /*
         * メソッド名   : CallContentListUpdate
         * @method      : CallContentListUpdate
         * 
         * 概要         : 内部処理：日付変更時のイベント
         * 
         * 作成日       : 2014/07/01
         *
         * 更新日       : 2014/09/02 8:30
         * 更新理由     : コーディングガイドライン準拠
         */
        private void CallContentListUpdate(object sender, SharePointSelectEventArgs e)
        {
            // Panel selections are re-raised with this control as the sender.
            if (this.DateSelectEvent != null)
            {
                this.DateSelectEvent(this, e);
            }
        }
        #endregion
        #region [ユーザ命令処理]
        /*
         * メソッド名 : UpdateDate  
         * @method    : UpdateDate
         * 
         * 概要       : 表示日付を更新
         * 
         * 作成日     : 2014/07/01
         *
         * 更新日     : 2014/09/02 8:30
         * 更新理由   : コーディングガイドライン準拠
         */
        public void UpdateDate(DateTime date)
        {
            // The model and calendar are updated before the event is raised, so handlers see the
            // control already showing the date.
            UpdateView(date);

            SharePointSelectEventArgs args =  new SharePointSelectEventArgs(null, date, null);
            if (this.DateSelectEvent != null)
            {
                this.DateSelectEvent(this, args);
            }
       }

        /*
         * メソッド名 : UpdateView  
         * @method    : UpdateView
         * 
         * 概要       : 内部処理：表示情報の更新
         * 
         * 作成日     : 2014/07/01
         *
         * 更新日     : 2014/09/02 8:30
         * 更新理由     : コーディングガイドライン準拠
         */
        public void UpdateView(DateTime date)
        {
            ScrollCalendarModel model = (ScrollCalendarModel)this.DataContext;

            // モデル更新
            model.Current_Date = date;
            // Both values are stored as two-digit strings. SubmitCal_Click parses them back.
            model.Time_h = date.ToString("HH");
            model.Time_m = date.ToString("mm");

            // カレンダーから日付変更を行った時に設定するため
            model.BasePointDate = date;

            this.PopupCalender.SelectedDate = date;
        }

        /*
         * メソッド名 : SubmitCal_Click
         * @method    : SubmitCal_Click
         *
         * 概要       : カレンダー上での日付設定
         * 
         * 作成日     : 2014/07/01
         *
         * 更新日     : 2014/09/02 8:30
         * 更新理由     : コーディングガイドライン準拠
         */
        private void SubmitCal_Click(object sender, RoutedEventArgs e)
        {
            ScrollCalendarModel model = (ScrollCalendarModel)this.DataContext;

            // If no day is selected, the click does nothing and the popup stays open.
            if (this.PopupCalender.SelectedDate.HasValue)
            {
                // The selected day is combined with Time_h and Time_m; for example, "09" and "30"
                // give 09:30 on that day. An hour or minute that is not two digits in range
                // (00–23, 00–59) is not accepted: the click does nothing and the popup stays open.
                DateTime date;
                if (!DateTime.TryParseExact(string.Format("{0}{1}{2}",
                    this.PopupCalender.SelectedDate.Value.ToString("yyyy/MM/dd", DateTimeFormatInfo.InvariantInfo),
                    model.Time_h, model.Time_m),
                    "yyyy/MM/ddHHmm",
                    DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None, out date))
                {
                    return;
                }

                UpdateDate(date);

                // カレンダーのpopupを閉じる処理
                this.CalPopup.IsOpen = false;
            }
        }

        /// <summary>
        /// Only the model and the calendar move to the current time. BasePointDate is kept and
        /// DateSelectEvent is not raised, so nothing is committed until 決定 is pressed.
        /// </summary>
        private void AdjustCal_Click(object sender, RoutedEventArgs e)
        {
            ScrollCalendarModel model = (ScrollCalendarModel)this.DataContext;

            model.Current_Date = DateTime.Now;
            model.Time_h = DateTime.Now.ToString("HH");
            model.Time_m = DateTime.Now.ToString("mm");

            this.PopupCalender.SelectedDate = DateTime.Now;
            this.PopupCalender.DisplayDate = DateTime.Now;
        }


        /*
         * メソッド名 : CalBtn_Click
         * @method    : CalBtn_Click
         *
         * 概要       : カレンダーを開く処理を行うメソッド
         * 
         * 作成日     : 2014/07/01
         *
         * 更新日     : 2014/09/02 8:30
         * 更新理由     : コーディングガイドライン準拠
         */
        private void CalBtn_Click(object sender, RoutedEventArgs e)
        {
            ScrollCalendarModel model = (ScrollCalendarModel)this.DataContext;

            // The calendar is reset to the last committed date each time the button is clicked.
            // Before any UpdateView, that date is DateTime.MinValue.
            this.PopupCalender.SelectedDate = model.BasePointDate;
            this.PopupCalender.DisplayDate = model.BasePointDate;

            // The button toggles the popup. Because StaysOpen is false, a click elsewhere also
            // closes it.
            this.CalPopup.IsOpen = !this.CalPopup.IsOpen;
        }

        #endregion
        #endregion
    }
    #endregion
}
