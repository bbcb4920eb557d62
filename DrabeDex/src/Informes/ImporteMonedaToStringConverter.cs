/*
 * Multi-binding converter that turns an amount and an optional currency into display text. It
 * returns blank while either value is unset and a caller-chosen text for zero. Otherwise it
 * formats the amount with the currency's mask and places its initials before or after.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace Informes
{
    public class ImporteMonedaToStringConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values[0] != System.Windows.DependencyProperty.UnsetValue 
                && values[1] != System.Windows.DependencyProperty.UnsetValue)
            {
                // values[0] must box a decimal and values[1] an IMoneda or null; any other type
                // makes these casts throw.
                decimal importe = (decimal)values[0];
                IMoneda moneda = (IMoneda)values[1];

                string mascara = "###,###,###.##";

                // Zero is handled before the currency. The parameter "CeroEnBlanco" gives an empty
                // string, and any other string, such as "-", is returned as is. With no parameter,
                // zero is formatted like any other amount.
                if (importe == 0 && parameter != null)
                {
                    if ((parameter as string).Equals("CeroEnBlanco"))
                    {
                        return "";
                    }                    

                    return parameter as string;
                }

                if (moneda != null)
                {
                    mascara = moneda.GetMascara();

                    if (!moneda.InicialesDelante)
                    {
                        // When InicialesDelante is false, the initials follow the number; when
                        // true, they come first. Both forms use one space, and the mask is applied
                        // with the current thread culture.
                        return string.Format("{0} {1}", importe.ToString(mascara), moneda.Iniciales); 
                    }
                    else
                    {
                        return string.Format("{0} {1}", moneda.Iniciales, importe.ToString(mascara));
                    }                    
                }
                else
                {
                    return importe.ToString(mascara);
                }
                
            }
            else
            {
                return "";
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
