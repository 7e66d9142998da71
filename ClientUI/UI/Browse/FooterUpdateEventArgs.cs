/*
 * Carries two counts, a content count and a remaining-job count, as read-only values fixed at
 * construction. The browsing window's footer handler reads only Content from it.
 */
using System;
using System.Windows;

namespace Client.UI.Browse
{
    /// <summary>
    ///  FooterUpdateHandler の引数を格納するためのクラス
    /// </summary>
    public class FooterUpdateEventArgs : System.Windows.RoutedEventArgs
    {
        private Int32 content;
        private Int32 remainJobs;

        public Int32 Content
        {
            get { return content; }
        }

        public Int32 RemainJobs
        {
            get { return remainJobs; }
        }

        public FooterUpdateEventArgs(Int32 content_cnt, Int32 remjobs)
        {
            this.content = content_cnt;
            this.remainJobs = remjobs;
        }
    }
}
