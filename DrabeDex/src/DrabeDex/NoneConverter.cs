/*
 * Identity value converter for WPF bindings: both directions return the input object unchanged,
 * ignoring the target type, parameter and culture.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace DrabeDex
{
    public class NoneConverter : IValueConverter
    {
        public object Convert(object o, Type type, object parameter,
          System.Globalization.CultureInfo culture)
        {
            return o;
        }

        public object ConvertBack(object o, Type type, object parameter,
          System.Globalization.CultureInfo culture)
        {
            return o;
        }
    }
}
