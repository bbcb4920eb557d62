/*
 * A spacer field whose value and header title are numEspacios spaces, with width and character
 * count taken from the arguments.
 */
using System.Windows;

namespace Informes
{
    public class FormatoCampoSeparacion : FormatoCampo
    {
        public FormatoCampoSeparacion(double width, int numEspacios)
            : base()
        {
            Width = width;
            NumCaracteres = numEspacios;
            Valor = HelperString.Repeat(" ", numEspacios);
            Header.Titulo = Valor;
        }
    }
}
