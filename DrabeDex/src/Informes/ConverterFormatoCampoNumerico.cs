/*
 * Formats a bound value for a report field, using the FormatoCampoNumerico passed as the binding
 * parameter. A decimal zero is shown as that format's zero text when one is set. Every other value
 * goes to FormatearValor.
 */
using System;
using System.Windows.Data;

namespace Informes
{
    public class ConverterFormatoCampoNumerico : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            FormatoCampoNumerico formato = (FormatoCampoNumerico)parameter;
            // The zero text applies only to a boxed decimal; an int or double zero goes to the
            // formatter.
            if (value is decimal && ((decimal)value) == 0 && !String.IsNullOrEmpty(formato.TextoAImprimirSiEsCero))
            {
                return formato.TextoAImprimirSiEsCero;
            }

            return FormatoCampoNumerico.FormatearValor(formato, value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

}
