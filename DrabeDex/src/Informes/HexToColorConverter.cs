/*
 * A one-way WPF converter that turns "#AARRGGBB" strings into a Color and returns black for
 * anything else.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using System.Globalization;

namespace Informes
{
    public class HexToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string hexValue = value == null ? string.Empty : value.ToString();
            // Only nine characters starting with '#' are parsed, so "#80FF0000" gives A=128,
            // R=255, G=0, B=0, while "#FF0000" returns black. A right-length string with non-hex
            // characters makes byte.Parse throw FormatException.
            if (hexValue.StartsWith("#") && hexValue.Length == 9)
            {
                byte a = byte.Parse(hexValue.Substring(1, 2), System.Globalization.NumberStyles.HexNumber);
                byte r = byte.Parse(hexValue.Substring(3, 2), System.Globalization.NumberStyles.HexNumber);
                byte g = byte.Parse(hexValue.Substring(5, 2), System.Globalization.NumberStyles.HexNumber);
                byte b = byte.Parse(hexValue.Substring(7, 2), System.Globalization.NumberStyles.HexNumber);
                return Color.FromArgb(a, r, g, b);
            }
            return Colors.Black;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Throws, so bindings using this converter must be one-way.
            throw new NotImplementedException();
        }
    }
}
