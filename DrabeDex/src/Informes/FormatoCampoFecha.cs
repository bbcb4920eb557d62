/*
 * A report field whose text is today's date in the current culture's long date pattern, set once
 * in the constructor; Clone makes a shallow copy.
 */
using System.Windows.Controls;

namespace Informes
{
    public class FormatoCampoFecha : FormatoCampo
    {
        public FormatoCampoFecha(double width,int numCaracteres, enumEstiloCampo estilo, System.DateTime dateTime)
        {
            Header.Template = TemplatesCampos.GetHeaderTemplate(this);                

            System.Globalization.DateTimeFormatInfo dtfi = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat;
            // Uses DateTime.Today, so the text is fixed when the field is built, not when it
            // prints.
            string fecha = System.DateTime.Today.ToString("D", dtfi);

            Width = width;
            NumCaracteres = numCaracteres;
            TextAlignment = System.Windows.TextAlignment.Left;
            Body.Estilo = estilo;
            Valor = fecha;            
        }

        public override object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
