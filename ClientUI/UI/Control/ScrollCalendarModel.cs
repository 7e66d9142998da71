/*
 * Holds the state behind ScrollCalendar's date-and-time picker: the chosen date, the hour and
 * minute as two-character text, and the date the calendar popup opens on. ScrollCalendar casts its
 * DataContext to this type. It writes all four values when a date is applied, and reads
 * BasePointDate back when the popup is opened. Every setter stores the value and then calls
 * OnPropertyChanged with the property's own name.
 */
using System;
using System.Windows;
using Client.download;
using Common.UI.Utility;
using Common.UI.Controls;
using System.Windows.Controls;
using System.Xml.Serialization;
using Common;

namespace Client.UI.Control
{
    /*
     * ファイル名   : ScrollCalendarModel.cs  
     * @class       : ScrollCalendarModel
     * 
     * 概要         : 時間表示モデルクラス
     * 
     * 作成日       : 2014/07/01
     *
     * 更新日       : 2014/09/02 8:30
     * 更新理由     : コーディングガイドライン準拠
    */
    #region [ScrollCalendarModel]
    class ScrollCalendarModel : ModelBase
    {
        #region [フィールド]
        /// <summary>
        /// 日付
        /// </summary>
        public DateTime Current_Date
        {
            get
            {
                return current_Date;
            }
            set
            {
                current_Date = value;
                OnPropertyChanged("Current_Date");
            }
        }

        /// <summary>
        /// 時
        /// </summary>
        public String Time_h
        {
            get
            {
                return time_h;
            }
            set
            {
                int val = 0;
                // Null or empty input is stored as "00". Any other text goes through int.Parse.
                if (!String.IsNullOrEmpty(value))
                {
                    val = int.Parse(value);
                }
                // The "00" format pads to at least two digits, so "7" is stored as "07".
                // ScrollCalendar can then join the hour and minute into the HHmm part of the
                // string it parses.
                time_h = val.ToString("00");
                OnPropertyChanged("Time_h");
            }
        }

        /// <summary>
        /// 分
        /// </summary>
        public string Time_m
        {
            get
            {
                return time_m;
            }
            set
            {
                int val = 0;
                // Same normalisation as Time_h: empty gives "00" and "5" gives "05".
                if (!String.IsNullOrEmpty(value))
                {
                    val = int.Parse(value);
                }
                time_m = val.ToString("00");
                OnPropertyChanged("Time_m");
            }
        }

        /// <summary>
        /// カレンダーを開いた時の基準日付
        /// </summary>
        public DateTime BasePointDate
        {
            get
            {
                return basePointDate;
            }
            set
            {
                basePointDate = value;
                OnPropertyChanged("BasePointDate");
            }
        }
        #endregion
        #region [構築処理]
        public ScrollCalendarModel()
        {}
        /// <summary>
        /// Both dates stay DateTime.MinValue until they are set. If UpdateView never runs, the
        /// popup opens on MinValue.
        /// </summary>
        private DateTime current_Date = DateTime.MinValue;
        private string time_h = "00";
        private string time_m = "00";
        private DateTime basePointDate = DateTime.MinValue;
        #endregion
    }
    #endregion
}
