/*
 * One-way WPF converter that turns a bool into one of two Korean gender labels for display;
 * converting back throws NotSupportedException.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace RozRank
{
    public sealed class GenderConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast is unchecked, so a null or non-bool value throws here.
            return ((bool)value) ? "여" : "남";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
