/*
 * Turns a bound DateTime into display text as "dd MMM yyyy  HH:mm", with two spaces before the
 * time, or as the date alone when any converter parameter is given. A null value or
 * DateTime.MinValue shows as an empty string. Converting back always yields null.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace DrabeDex
{
    [ValueConversion(typeof(DateTime), typeof(string))]
    public class DateTimeToStringConverter : IValueConverter
    {
        #region IValueConverter Members
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-null value is cast straight to DateTime, so a boxed value of any other type
            // throws InvalidCastException here.
            if (value != null)
            {
                DateTime dtValue = (DateTime)value;
                // DateTime.MinValue marks an unset date, so it shows as blank instead of the first
                // day of year 1.
                if (dtValue == DateTime.MinValue)
                {
                    return "";
                }

                // The parameter's content is never read; being non-null is enough to drop the time
                // part.
                if (parameter != null)
                {
                    return dtValue.ToString("dd MMM yyyy");
                }
                return dtValue.ToString("dd MMM yyyy") + "  " +
                    dtValue.ToString("HH:mm");
            }
            else
            {
                return "";
            }
        }//end:Convert

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }//end:ConvertBack
        #endregion
    }
}
