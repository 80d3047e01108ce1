/*
 * One-way WPF converter that shows a bool as O for true and X for false; converting back throws
 * NotSupportedException.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace RozRank
{
    public sealed class OXConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The unchecked cast throws on null or non-bool input.
            return ((bool)value) ? "O" : "X";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
