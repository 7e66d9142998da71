/*
 * Shows one date as its label and turns a click on any of its time buttons into a DateSelectEvent
 * carrying that date and time.
 */
using Common;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace Client.UI.Browse
{
    /// <summary>
    /// 時間選択ボタンの固まり
    /// </summary>
    public partial class TimeSelectPanel : UserControl
    {
        public delegate void DateSelectEventHandler(object sender, SharePointSelectEventArgs e);

        public event DateSelectEventHandler DateSelectEvent;

        public TimeSelectPanel(DateTime date)
        {
            this.InitializeComponent();
            // The label holds the date in invariant yyyy/MM/dd form, which TimeBtn_Click later
            // parses back.
            label.Content = date.ToString("yyyy/MM/dd", DateTimeFormatInfo.InvariantInfo);
        }

        /// <summary>
        /// 時間選択ボタン 押下時のイベント
        /// </summary>
        /// <param name="sender">呼び出し先</param>
        /// <param name="e"></param>
        private void TimeBtn_Click(object sender, RoutedEventArgs e)
        {
            string time = ((TextBlock)((Button)sender).Content).Text;
            // The label date and button text such as 09:30 are joined with no separator and parsed
            // as yyyy/MM/ddHH:mm; text in any other form makes ParseExact throw FormatException.
            var date = DateTime.ParseExact((string)label.Content + time, "yyyy/MM/ddHH:mm", DateTimeFormatInfo.InvariantInfo);
            if (DateSelectEvent != null)
            {
                // Only the date is filled into the event args; the other two arguments are null.
                DateSelectEvent(this, new SharePointSelectEventArgs(null, date, null));
            }
        }
    }
}
