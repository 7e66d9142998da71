/*
 * Formats the size of an ArchiveContent for display: folders show a dash, files go through
 * Common.FileSizeConverter.formatFileSize, and any other value gives UnsetValue. The binding must
 * pass the whole ArchiveContent, not its Size.
 */
using Client.ServiceReference.TMS;
using System;
using System.Windows.Data;

namespace Client.UI.Converter
{
    /// <summary>ファイルサイズの数値からフォーマットされた文字列に変換</summary>
    public class FileSizeConverter : IValueConverter
    {
        /// <summary>
        /// 数値からフォーマットされた文字列に変換
        /// </summary>
        /// <param name="value">値</param>
        /// <param name="targetType">バインド先のプロパティの型</param>
        /// <param name="parameter">コンバーターパラメーター</param>
        /// <param name="culture">カルチャー情報</param>
        /// <returns>フォーマットされた文字列</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is ArchiveContent)
            {
                ArchiveContent ac = (ArchiveContent)value;
                // The folder check comes first, so a folder's Size is never formatted.
                if (ac.IsFolder)
                {
                    return "-";
                }
                else
                {
                    return Common.FileSizeConverter.formatFileSize(ac.Size);
                }
            }
            // A null value or a value of any other type also lands here.
            return System.Windows.DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
