/*
 * Two WPF value converters that turn a bound value into a Visibility: the first shows an element
 * only for a non-null value, the second only for null. Both are one-way, as ConvertBack returns
 * null.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace DrabeDex
{
    public class ObjectToVisibilityConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            // Only null counts as absent: an empty string, zero or false still gives Visible.
            return value == null ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

        #endregion
    }

    public class ObjectToNoVisibilityConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            return value == null ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

        #endregion
    }
}
