using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace Informes
{
    /// <summary>
    /// Arithmetic of a field's text: field references written %{Nombre}, and expressions of
    /// decimal numbers with + - * / and parentheses.
    /// </summary>
    public class ExpressionParser
    {
        private const string CARACTERES_EXPRESION = "0123456789.,+-*/() ";
        private static readonly Regex definicionCampo = new Regex(@"%\{[^{}]+\}");

        private string expresion;
        private int posicion;
        private IFormatProvider formato;

        /// <summary>
        /// The field references in the text, each as written, in order of appearance.
        /// </summary>
        public List<string> GetDefinicionCampos(string cadena)
        {
            return definicionCampo.Matches(cadena).Cast<Match>().Select(m => m.Value).ToList();
        }

        /// <summary>
        /// True when the text holds a number and nothing but numbers, operators and parentheses.
        /// </summary>
        public bool IsExpression(string cadena)
        {
            return cadena.Any(char.IsDigit) && cadena.All(c => CARACTERES_EXPRESION.IndexOf(c) > -1);
        }

        /// <summary>
        /// Evaluates the expression; numbers are read with the given format (null: current
        /// culture). Malformed text throws FormatException; a division by zero throws too.
        /// </summary>
        public decimal Parse(string cadena, IFormatProvider formato)
        {
            this.expresion = cadena;
            this.posicion = 0;
            this.formato = formato;

            decimal resultado = LeerSuma();
            if (Siguiente() != '\0')
                throw new FormatException("Unexpected '" + Siguiente() + "' at " + posicion);
            return resultado;
        }

        private decimal LeerSuma()
        {
            decimal valor = LeerProducto();
            while (Siguiente() == '+' || Siguiente() == '-')
            {
                valor = (expresion[posicion++] == '+') ? valor + LeerProducto() : valor - LeerProducto();
            }
            return valor;
        }

        private decimal LeerProducto()
        {
            decimal valor = LeerFactor();
            while (Siguiente() == '*' || Siguiente() == '/')
            {
                valor = (expresion[posicion++] == '*') ? valor * LeerFactor() : valor / LeerFactor();
            }
            return valor;
        }

        private decimal LeerFactor()
        {
            char c = Siguiente();
            if (c == '-' || c == '+')
            {
                posicion++;
                return (c == '-') ? -LeerFactor() : LeerFactor();
            }
            if (c == '(')
            {
                posicion++;
                decimal valor = LeerSuma();
                if (Siguiente() != ')')
                    throw new FormatException("Missing ')' at " + posicion);
                posicion++;
                return valor;
            }

            int inicio = posicion;
            while (posicion < expresion.Length && (char.IsDigit(expresion[posicion]) || expresion[posicion] == '.' || expresion[posicion] == ','))
                posicion++;
            return decimal.Parse(expresion.Substring(inicio, posicion - inicio), NumberStyles.AllowDecimalPoint, formato);
        }

        /// <summary>
        /// The next character that is not a space, or '\0' at the end.
        /// </summary>
        private char Siguiente()
        {
            while (posicion < expresion.Length && expresion[posicion] == ' ')
                posicion++;
            return (posicion < expresion.Length) ? expresion[posicion] : '\0';
        }
    }
}
