/*
 * WPF binding converter that negates a boolean in both directions, and turns a null source into
 * false.
 */
using System;
using System.Windows.Data;


namespace DrabeDex
{
    public class NotConverter : IValueConverter
    {

        public object Convert(object o, Type type, object parameter, System.Globalization.CultureInfo culture)
        {
            if (o == null)
            {
                // A null source yields false rather than true, so an unset value reads as false.
                return false;
            }
            else
            {
                return !((bool)o);
            }
        }

        public object ConvertBack(object o, Type type, object parameter, System.Globalization.CultureInfo culture)
        {
            return !((bool)o);
        }

    }
}
