/*
 * Converters that turn calendar day values into display values for bindings, with the mode chosen
 * by an integer ConverterParameter string. CalenderMultiConverter compares a day with a selected
 * day and returns either a background colour or a same-day flag. CalenderConverter returns a
 * background, a future-day flag or a mouse-over colour for a single day. Days after today get
 * grey, and values that are not DateTime give DependencyProperty.UnsetValue. Neither converter
 * supports converting back.
 */
using System;
using System.Windows.Data;

namespace Client.UI.Converter
{
    class CalenderMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // parameter must be a digit string: 0 selects the background, 1 the same-day flag and
            // any other number UnsetValue; a null or non-numeric parameter makes int.Parse throw.
            int i = int.Parse((string)parameter);
            if (0 == i)
            {
                return getBackGround(values);
            }
            else if (1 == i)
            {
                return IsBasePointDay(values);
            }
            else
            {
                return System.Windows.DependencyProperty.UnsetValue;
            }
        }

        private object IsBasePointDay(object[] values)
        {
            // values[0] is the day shown and values[1] the selected day; both must be DateTime,
            // and fewer than two values throws IndexOutOfRangeException.
            if ((values[0] is DateTime) && (values[1] is DateTime))
            {
                // Only the date parts are compared, so different times on the same day still
                // match.
                DateTime compare = ((DateTime)values[0]).Date;
                DateTime selected = ((DateTime)values[1]).Date;
                if (compare == selected)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return System.Windows.DependencyProperty.UnsetValue;
            }
        }

        /// <summary>
        /// CalenderDayに設定されている日時でボタンの背景色を決めて返す
        /// 今日より未来だったら灰色、選択日と一致していたら焦点色、違っていたら白色
        /// </summary>
        /// <param name="values">CalenderDay</param>
        /// <returns>背景色</returns>
        public object getBackGround(object[] values)
        {
            if ((values[0] is DateTime) && (values[1] is DateTime))
            {
                DateTime calenderDay = ((DateTime)values[0]).Date;
                // Today itself compares equal rather than later, so it is treated as a past day
                // and not greyed.
                if (DateTime.Today.CompareTo(calenderDay) < 0)
                {
                    return System.Windows.Media.ColorConverter.ConvertFromString("#FFe3e3e3");
                }
                else
                {
                    DateTime selectedDay = ((DateTime)values[1]).Date;
                    if (calenderDay == selectedDay)
                    {
                        return System.Windows.Media.ColorConverter.ConvertFromString("#FFd0e9dd");
                    }
                    else
                    {
                        return System.Windows.Media.ColorConverter.ConvertFromString("#FFffffff");
                    }
                }
            }
            else
            {
                return System.Windows.DependencyProperty.UnsetValue;
            }

        }

        /// <summary>
        /// One-way only; a binding that tries to write back gets NotSupportedException.
        /// </summary>
        object[] IMultiValueConverter.ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// CalenderDayに設定されている日時から、パラメータに応じて背景色・未来日かどうか・マウスオーバー時の色を返す
    /// </summary>
    public class CalenderConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int i = int.Parse((string)parameter);
            if (0 == i)
            {
                return getBackGround(value);
            }
            else if (1 == i)
            {
                return getTextColor(value);
            }
            else if (2 == i)
            {
                return getMouseOverColor(value);
            }
            else
            {
                return System.Windows.DependencyProperty.UnsetValue;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public object getBackGround(object value)
        {
            if (value is DateTime)
            {
                // Here the full value is compared with today's midnight, so any time after
                // midnight today counts as future: today at 10:00 is greyed, unlike in the multi
                // converter, which compares dates only.
                if (DateTime.Today.CompareTo((DateTime)value) < 0)
                {
                    return System.Windows.Media.ColorConverter.ConvertFromString("#FFe3e3e3");
                }
                else
                {
                    return System.Windows.Media.ColorConverter.ConvertFromString("#FFffffff");
                }
            }
            else
            {
                return System.Windows.DependencyProperty.UnsetValue;
            }
        }

        public object getTextColor(object value)
        {
            if (value is DateTime)
            {
                // Returns a bool rather than a colour, true for values after today's midnight; for
                // example, tomorrow gives true and today at 00:00 gives false.
                if (DateTime.Today.CompareTo((DateTime)value) < 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return System.Windows.DependencyProperty.UnsetValue;
            }
        }

        public object getMouseOverColor(object value)
        {
            if (value is DateTime)
            {
                // Past and current days get a light highlight on hover, while future days keep the
                // same grey as their background.
                if (DateTime.Today.CompareTo((DateTime)value) < 0)
                {
                    return System.Windows.Media.ColorConverter.ConvertFromString("#FFe3e3e3");
                }
                else
                {
                    return System.Windows.Media.ColorConverter.ConvertFromString("#FFCCE5FF");
                }
            }
            else
            {
                return System.Windows.DependencyProperty.UnsetValue;
            }
        }
    }
}
