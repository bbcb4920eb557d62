/*
 * Builds font and layout settings for a report field from an enumEstiloCampo value, with one size
 * table for on-screen display and another for printing. The constructor sets shared defaults
 * first, then applies one table, so a table only overrides what its case assigns.
 */
using System.Windows;
using System.Windows.Media;

namespace Informes
{
    public class EstiloCampo
    {
        public EstiloCampo(enumEstiloCampo estilo, bool isParaImpresion)
        {
            // Segoe UI is the family for every style; neither table changes it.
            FontFamily = new FontFamily("Segoe UI");
            // Bottom alignment is the default; only the print Normal style replaces it.
            VerticalAlignment = VerticalAlignment.Bottom;

            // Chooses exactly one table. An enum value not listed in that table leaves FontSize
            // and Height at 0 and FontWeight unset.
            if (isParaImpresion)
                SetFormatoImpresion(estilo);
            else
                SetFormatoVisualizacion(estilo);
        }

        public FontFamily FontFamily { get; set; }

        public FontWeight FontWeight { get; set; }

        public double FontSize { get; set; }

        public Thickness Margin { get; set; }

        public VerticalAlignment VerticalAlignment { get; set; }

        public double Height { get; set; }

        /// <summary>
        /// Display sizes are smaller than the print ones, e.g. Titulo gets 24 here against 28 when
        /// printed.
        /// </summary>
        private void SetFormatoVisualizacion(enumEstiloCampo estilo)
        {
            switch (estilo)
            {
                case enumEstiloCampo.Titulo:
                    FontWeight = System.Windows.FontWeights.Bold;
                    FontSize = 24;
                    // Height is fixed a few units above the font size, e.g. 24 in 33, so the text
                    // fits its row.
                    Height = 33;
                    break;
                case enumEstiloCampo.Subtitulo:
                    FontWeight = System.Windows.FontWeights.Black;
                    FontSize = 20;
                    Height = 27;
                    break;
                case enumEstiloCampo.Grande:
                    FontWeight = System.Windows.FontWeights.Black;
                    FontSize = 18;
                    // NaN is WPF's automatic height, so the field grows with its content when this
                    // value is applied to an element's Height.
                    Height = double.NaN;
                    break;
                case enumEstiloCampo.Normal:
                    // FontWeight is not assigned here, so Normal keeps whatever weight the
                    // property holds.
                    FontSize = 12;
                    Height = double.NaN;
                    break;
                case enumEstiloCampo.Resaltado:
                    FontSize = 14;
                    Height = 19;
                    FontWeight = System.Windows.FontWeights.Bold;
                    break;
                // Subrayado uses exactly the same values as Resaltado on screen.
                case enumEstiloCampo.Subrayado:
                    FontSize = 14;
                    Height = 19;
                    FontWeight = System.Windows.FontWeights.Bold;
                    break;
                case enumEstiloCampo.Pequeno:
                    FontSize = 8;
                    Height = 12;
                    break;
                case enumEstiloCampo.PequenoResaltado:
                    FontSize = 8;
                    FontWeight = System.Windows.FontWeights.Bold;
                    Height = 12;
                    break;
            }

        }

        /// <summary>
        /// Print table: applied when the constructor is called with isParaImpresion true.
        /// </summary>
        private void SetFormatoImpresion(enumEstiloCampo estilo)
        {
            switch (estilo)
            {
                case enumEstiloCampo.Titulo:
                    FontWeight = System.Windows.FontWeights.Bold;
                    FontSize = 28;
                    Height = 42;
                    break;
                case enumEstiloCampo.Subtitulo:
                    FontWeight = System.Windows.FontWeights.Black;
                    FontSize = 20;
                    Height = 30;
                    break;
                case enumEstiloCampo.Grande:
                    FontWeight = System.Windows.FontWeights.Black;
                    FontSize = 25;
                    Height = 30;
                    break;
                case enumEstiloCampo.Normal:
                    // The only case in either table that changes VerticalAlignment, centring
                    // normal print text.
                    VerticalAlignment = VerticalAlignment.Center;
                    FontSize = 22;
                    Height = double.NaN;
                    break;
                case enumEstiloCampo.Resaltado:
                    FontSize = 22;
                    Height = 30;
                    FontWeight = System.Windows.FontWeights.Bold;
                    break;
                case enumEstiloCampo.Subrayado:
                    FontSize = 14;
                    Height = 25;
                    FontWeight = System.Windows.FontWeights.Bold;
                    break;
                case enumEstiloCampo.Pequeno:
                    // In print, Pequeno is as large as Normal (22), unlike its 8 on screen.
                    FontSize = 22;
                    Height = double.NaN;
                    break;
                case enumEstiloCampo.PequenoResaltado:
                    FontSize = 22;
                    FontWeight = System.Windows.FontWeights.Bold;
                    Height = double.NaN;
                    break;
            }
        }
    }
}
