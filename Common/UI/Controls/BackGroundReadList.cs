/*
 * Fills an ObservableCollection on a background thread by calling a caller-supplied reader
 * repeatedly, until the reader returns false or a watched element unloads. The caller constructs
 * the list with the reader, optionally calls setUnload, then calls StartRead. The reader adds
 * items to List itself and decides when reading ends.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;

namespace Common.UI.Controls
{
    /// <summary>
    /// 別スレッドで少しずつ項目を読み込むリスト
    /// </summary>
    /// <typeparam name="T">項目の型</typeparam>
    public class BackGroundReadList<T>
    {
        private static ILogger logger = LogManager.GetLogger();

        /// <summary>
        /// 読み込み処理。リストに項目を追加し、続けて読み込む場合は true を返す
        /// </summary>
        private readonly Func<ObservableCollection<T>, bool> reader;

        /// <summary>
        /// 読み込みを止めるか（画面が非表示になった）
        /// </summary>
        private volatile bool isStopped;

        /// <summary>
        /// 読み込んだ項目の一覧
        /// </summary>
        public ObservableCollection<T> List { get; } = new ObservableCollection<T>();

        /// <param name="reader">読み込み処理。リストに項目を追加し、続けて読み込む場合は true を返す</param>
        public BackGroundReadList(Func<ObservableCollection<T>, bool> reader)
        {
            this.reader = reader;
        }

        /// <summary>
        /// 要素が非表示（Unloaded）になったら読み込みを止めるよう登録する
        /// </summary>
        /// <param name="element">監視する要素</param>
        public void setUnload(FrameworkElement element)
        {
            element.Unloaded += (sender, e) =>
            {
                // The volatile flag lets the reading thread see this change, but it is checked
                // only between reader calls, so a call already running completes first.
                isStopped = true;
            };
        }

        /// <summary>
        /// 別スレッドで読み込みを開始する。読み込み処理が false を返すか、要素が非表示になるまで繰り返す
        /// </summary>
        public void StartRead()
        {
            // IsBackground lets the process exit without waiting for this thread to finish.
            new Thread(read) { IsBackground = true }.Start();
        }

        private void read()
        {
            try
            {
                while (!isStopped && reader(List))
                {
                }
            }
            catch (Exception e)
            {
                // An exception from the reader ends reading for good; it is logged and not
                // rethrown.
                logger.Error("一覧の読み込みに失敗しました", e);
            }
        }
    }
}
