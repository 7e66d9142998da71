/*
 * Carries a share point, a date and a path, fixed at construction and read-only afterwards. The
 * browsing window's handlers each read part of it: share selection uses SharePoint, a calendar
 * pick uses Date, and a path update uses the share point's name together with Path.
 */
using Client.ServiceReference.TMS;
using System;
using System.Windows;

namespace Client.UI.Browse
{
    /// <summary>
    ///  SharePointSelectHandler の引数を格納するためのクラス
    /// </summary>
    public class SharePointSelectEventArgs : System.Windows.RoutedEventArgs
    {
        private SharePoint sharePoint;
        private DateTime date;
        private String path;

        public SharePoint SharePoint
        {
            get { return sharePoint; }
        }

        public DateTime Date
        {
            get { return date; }
        }

        public String Path
        {
            get { return path; }
        }

        public SharePointSelectEventArgs(SharePoint shpoint, DateTime date_t, String new_path)
        {
            this.sharePoint = shpoint;
            this.date = date_t;
            this.path = new_path;
        }
    }
}
