/*
 * Report field shown as a barcode: it sets up the base field with a barcode type and replaces the
 * base styling with a barcode font choice.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Informes
{
    public class FormatoCampoCodigoBarras : FormatoCampo
    {
        /// <summary>
        /// The base parameterless constructor runs first, so Body exists before its style is set;
        /// NumCaracteres keeps its default of 0.
        /// </summary>
        public FormatoCampoCodigoBarras(double width,TextAlignment textAlignment, enumEstiloCampo estilo, TipoCodigoBarras tipoCodigoBarras, string valor)
        {
            this.Body.Estilo = estilo;
             this.Width = width;
            this.Valor = valor;
            this.TextAlignment = textAlignment;
            this.TipoCodigoBarras = tipoCodigoBarras;
        }

        public TipoCodigoBarras TipoCodigoBarras { get; set; } 

        /// <summary>
        /// Ignores isParaImpresion and EstiloCampo; width and height are left automatic.
        /// </summary>
        internal override void SetEstilo(TextBlock textBlock, bool isParaImpresion)
        {

            textBlock.TextAlignment = this.TextAlignment;

            textBlock.TextWrapping = TextWrapping.Wrap;
            textBlock.VerticalAlignment = VerticalAlignment.Bottom;
            textBlock.Width = double.NaN;
            textBlock.Height = double.NaN;

            switch (this.TipoCodigoBarras)
	        {
                case Informes.TipoCodigoBarras.EAN13:
                    // The FontEAN13 style comes from application resources. FontSize set
                    // afterwards is a local value and overrides any size the style sets;
                    // Resaltado, Subrayado and Pequeno keep the style's size.
                    textBlock.Style = (System.Windows.Style)System.Windows.Application.Current.Resources["FontEAN13"];
                    switch (Body.Estilo)
                    {
		                case enumEstiloCampo.Resaltado:
                        case enumEstiloCampo.Subrayado:
                        case enumEstiloCampo.Pequeno:
                             break;
		                case enumEstiloCampo.Normal:
                            textBlock.FontSize = 36;
                            break;
		                case enumEstiloCampo.Titulo:
                            textBlock.FontSize = 100;
                            break;
                        case enumEstiloCampo.Subtitulo:
                            textBlock.FontSize = 72;
                            break;
                         case enumEstiloCampo.Grande:
                            textBlock.FontSize = 48;
                            break;
                    
                    }

                    break;
   
// CODE39 only changes the font family; CODE128 and NONE leave the font untouched.
case TipoCodigoBarras.CODE39:
 textBlock.FontFamily = new System.Windows.Media.FontFamily("IDAutomationHC39M");
                    break;
case TipoCodigoBarras.CODE128:
                    break;
case TipoCodigoBarras.NONE:

                    break;
default:
                    break;
	        }
        }

        
    }
}
