/*
 * WPF one-way converter that turns an ArchiveContent into its small list icon by asking the shared
 * icon cache. Any other value yields no icon, and converting back is not supported.
 */
using Client.ServiceReference.TMS;
using System;
using System.Windows.Data;

namespace Client.UI.Converter
{
    /// <summary>コンテンツ（ファイル・フォルダ）から一覧表示用の小さいアイコンに変換</summary>
    public class ContentIconConverter : IValueConverter
    {
        /// <summary>
        /// コンテンツからアイコン画像に変換
        /// </summary>
        /// <param name="value">値（ArchiveContent）</param>
        /// <param name="targetType">バインド先のプロパティの型</param>
        /// <param name="parameter">コンバーターパラメーター</param>
        /// <param name="culture">カルチャー情報</param>
        /// <returns>アイコン画像</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            ArchiveContent ac = value as ArchiveContent;
            if (ac != null)
            {
                // Only the folder flag and the name of the content are passed to the cache.
                return IconCacheSingleton.GetInstance().GetIconImage(ac.IsFolder, ac.Name, true);
            }
            // UnsetValue for null or non-ArchiveContent values lets the binding use its fallback
            // or default value instead of an image.
            return System.Windows.DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
