/*
 * Static string helpers for digit checks, numeric format masks, EAN-13 check digits and strings
 * built by repeating a character.
 */
#region RequiredNamespaces 


using System;
using System.Linq;
using System.Text;

#endregion

namespace DrabeDex
{
    public static class HelperString
    {
        /// <summary>
        /// True when every character encodes to an ASCII code from 48 to 57, the digits 0 to 9;
        /// signs, separators and non-ASCII characters fail, and an empty string passes.
        /// </summary>
        public static bool IsNumeric(string cadena)
        {
            bool valorNumerico=true;

            for (int c = 0; c < cadena.Length; c++)
            {
                byte[] caracterAscii = ASCIIEncoding.ASCII.GetBytes(new char[] { cadena[c] });
                if (caracterAscii[0] < 48 || caracterAscii[0] > 57)
                {
                    valorNumerico = false;
                    break;
                }
            }

            return valorNumerico;
        }

        /// <summary>
        /// Builds a custom numeric format such as "#0.00" for 2 decimals; zero or negative gives
        /// "#0".
        /// </summary>
        public static string GetMascaraNumerica(int numDecimales)
        {
            StringBuilder mascara = new StringBuilder();
            
            mascara.Append("#0");
            if (numDecimales>0)
            {
                mascara.Append(".");
                for (int n = 0; n < numDecimales; n++)
                {
                    mascara.Append("0"); 
                }
            }
            
            return mascara.ToString();
        }

        /// <summary>
        /// Needs exactly 12 characters, else returns an empty string; a non-digit makes
        /// Convert.ToInt32 throw. Positions counted from the left at 1 weigh 3 when even and 1 when
        /// odd, and the result tops the sum up to a multiple of 10; e.g. "123456789012": 26 + 3 ×
        /// 22 = 92, giving "8".
        /// </summary>
        public static string GetEAN13DigitControl(string codBarras)
        {
            if (codBarras.Length != 12)
                return "";

            int suma = 0, digito = 0;

            for (int i = codBarras.Length; i >= 1; i--)
            {
                digito = Convert.ToInt32(codBarras.Substring(i - 1, 1));
                if (i % 2 == 0)
                    suma += digito * 3;
                else
                    suma += digito;
            }
            return ((10 - suma % 10) % 10).ToString();
        }

        /// <summary>
        /// Prepends caracter longitud times, e.g. ("0", 3) gives "000"; zero or negative length
        /// gives an empty string.
        /// </summary>
        public static string FillWithCharacter(string caracter, int longitud)
        {
            string cadena = "";

            if (longitud > 0)
            {
                for (int c = 0; c < longitud; c++)
                {
                    cadena = caracter + cadena;
                }
            }

            return cadena;
        }
    }
}
