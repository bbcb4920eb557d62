/*
 * Builds a printable label for one document line. The constructor fills a single band top to
 * bottom: the description, the packing and expiry dates, headings for quantity, price and amount
 * with their values below, and an EAN-13 barcode. AddBanda creates the band, each AddFila starts a
 * new row, and each AddCampo appends a field to the row most recently returned, so the order of
 * the calls is the order printed.
 */
using System;
using System.Windows;

namespace DrabeDex
{
    using Informes;

    /// <summary>
    /// A fixed 450-unit label laid out entirely in the constructor, so Generar has nothing to add.
    /// </summary>
    public class LabelReportPrinter : Informes.Informe
    {
        /// <summary>
        /// The 450 passed to the base is the width that the date rows fill exactly. The quantity
        /// rows sum to 445 (170 + 95 + 80 + 100), and the barcode row sums to 420 (170 + 250).
        /// </summary>
        public LabelReportPrinter(DocumentLine docLine):base(450)
        {
            // Every row opens with an empty 170-unit field as a left indent. 170 + 135 + 145 fills
            // the 450 width exactly.
            BandaInforme banda = AddBanda();
            FormatoFila fila = banda.AddFila();
            fila.AddCampo(new FormatoCampo(170, 0, TextAlignment.Left, enumEstiloCampo.Normal, ""));
            fila.AddCampo(docLine.Description, TextAlignment.Left, enumEstiloCampo.Grande);

            banda.AddFilaSeparacion(170);
            // ToShortDateString follows the current culture, so the two dates print in the
            // machine's short date pattern.
            string caducityDate = docLine.CaducityDate.ToShortDateString();
            // The packing date is taken when the label object is built.
            string packingDate = System.DateTime.Now.ToShortDateString();
            fila = banda.AddFila();
            fila.AddCampo(new FormatoCampo(170, 0, TextAlignment.Left, enumEstiloCampo.Normal, ""));
            fila.AddCampo(new FormatoCampo(135, 0, TextAlignment.Left, enumEstiloCampo.Normal, "Packing date")); 
            fila.AddCampo(new FormatoCampo(145, 0, TextAlignment.Right, enumEstiloCampo.Resaltado, packingDate));
            fila = banda.AddFila();
            fila.AddCampo(new FormatoCampo(170, 0, TextAlignment.Left, enumEstiloCampo.Normal, ""));
            fila.AddCampo(new FormatoCampo(135, 0, TextAlignment.Left, enumEstiloCampo.Normal, "Expiring date"));
            fila.AddCampo(new FormatoCampo(145, 0, TextAlignment.Right, enumEstiloCampo.Resaltado, caducityDate));
            banda.AddFilaEnBlanco();
            fila = banda.AddFila();
            fila.AddCampo(new FormatoCampo(170, 0, TextAlignment.Left, enumEstiloCampo.Normal, ""));
            // The heading follows IsWeight, the same test as the value row below, so "Weight" sits
            // over "1.250kg" and "Units" sits over "NWx3".
            if (docLine.IsWeight)
            {
                fila.AddCampo(new FormatoCampo(95, 0, TextAlignment.Left, enumEstiloCampo.Normal, "Weight"));
            }
            else
            {
                fila.AddCampo(new FormatoCampo(95, 0, TextAlignment.Left, enumEstiloCampo.Normal, "Units"));
            }
            fila.AddCampo(new FormatoCampo(80, 0, TextAlignment.Right,enumEstiloCampo.Normal, "Price"));
            fila.AddCampo(new FormatoCampo(100, 0, TextAlignment.Right, enumEstiloCampo.Normal, "Amount"));
            fila = banda.AddFila();
            fila.AddCampo(new FormatoCampo(170, 0, TextAlignment.Left, enumEstiloCampo.Normal, "")); 
            // Weight shows three decimals, so 1.25 gives "1.250kg". Units are whole numbers with
            // the NWx prefix, so 3 gives "NWx3". Both use the current culture's format.
            if (docLine.IsWeight)
            {
                fila.AddCampo(new FormatoCampo(95, 0, TextAlignment.Left, enumEstiloCampo.Resaltado, docLine.Units.ToString("0.000") + "kg"));
            }
            else
            {
                fila.AddCampo(new FormatoCampo(95, 0, TextAlignment.Left, enumEstiloCampo.Resaltado, "NWx" + docLine.Units.ToString("0")));
            }
            // LabelPrice and LabelImport are placed as they come, with no formatting applied here.
            fila.AddCampo(new FormatoCampo(80, 0, TextAlignment.Right, enumEstiloCampo.Resaltado, docLine.LabelPrice));
            fila.AddCampo(new FormatoCampo(100, 0, TextAlignment.Right, enumEstiloCampo.Resaltado, docLine.LabelImport));
            banda.AddFilaSeparacion(170);
            fila = banda.AddFila();
            fila.AddCampo(new FormatoCampo(170, 0, TextAlignment.Left, enumEstiloCampo.Normal, "")); 
            // The barcode field is 250 wide and centred, and it encodes whatever GetBarCode
            // returns as EAN-13.
            fila.AddCampo(new FormatoCampoCodigoBarras(250, TextAlignment.Center, enumEstiloCampo.Titulo, TipoCodigoBarras.EAN13, docLine.GetBarCode()));
            banda.AddFilaEnBlanco();
        }

        /// <summary>
        /// Every value is read while the object is built, so a changed DocumentLine needs a new
        /// label object.
        /// </summary>
        public override void Generar()
        {
        }
    }
}
