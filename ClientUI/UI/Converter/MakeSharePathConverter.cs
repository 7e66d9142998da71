/*
 * Joins a host and a share name from two bound values into a UNC-style path for display;
 * converting back throws NotSupportedException.
 */
using System;

using System.Windows.Data;
using System.Windows;

namespace Client.UI.Converter
{
    public class MakeSharePathConverter : IMultiValueConverter
    {
        public object Convert(object[] value, Type type, object parameter,
        System.Globalization.CultureInfo culture)
        {
            // Direct casts: a null value becomes null, but a non-string value throws
            // InvalidCastException.
            var host = ((string)value[0]); 
            var sharePoint = ((string)value[1]); 

            // An empty host gives an empty string even when a share name is present.
            if(string.IsNullOrEmpty(host))
            {
                return string.Empty;
            }
            else if (string.IsNullOrEmpty(sharePoint))
            {
                return string.Format(@"\\{0}", host.Trim(new char[] { '\\' }));
            }

            // Backslashes are trimmed from both ends of each part, so host "\\srv" and share
            // "docs\" give "\\srv\docs".
            return string.Format(@"\\{0}\{1}", host.Trim(new char[] { '\\' }), sharePoint.Trim(new char[] {'\\'}));
        }

        public object[] ConvertBack(object value, Type[] type, object parameter,
        System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
