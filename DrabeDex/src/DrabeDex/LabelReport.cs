/*
 * Lays out a printable label for one DocumentLine: its description, packing and expiry dates, a
 * quantity, price and amount block, and an EAN13 barcode. The whole layout is added row by row, in
 * print order, to a single band in the constructor, so the label content is fixed once the object
 * is built.
 */
using System;
using Informes;
using EPELSA;

namespace DrabeDex
{
    /// <summary>
    /// Definición de la estructura de un Informe
    /// </summary>
    public class LabelReport : Informe
    {
        /// <summary>
        /// Inicializa una nueva instancia de la clase <see cref="LabelReport"/>.
        /// </summary>
        public LabelReport(DocumentLine docLine)
            : base(345)
        {
            BandaInforme banda = this.AddBanda();
            FormatoFila fila = banda.AddFila();

            fila.AddCampo(docLine.Description, System.Windows.TextAlignment.Left, enumEstiloCampo.Grande);
            banda.AddFilaSeparacion();

            // Both dates use ToShortDateString, so their format follows the current culture. The
            // packing date is DateTime.Now, taken when this object is constructed.
            string caducidadString;
            caducidadString = docLine.CaducityDate.ToShortDateString();
            string PrepackedString;
            PrepackedString = DateTime.Now.ToShortDateString();

            // Each label/value row uses two 135-wide fields, 270 in total. That is the same total
            // as the 80+80+110 quantity rows below.
            fila = banda.AddFila();
            fila.AddCampo(new FormatoCampo(135, 0, System.Windows.TextAlignment.Left, enumEstiloCampo.Normal, "Packing date"));
            fila.AddCampo(new FormatoCampo(135, 0, System.Windows.TextAlignment.Right, enumEstiloCampo.Resaltado, PrepackedString));

            fila = banda.AddFila();
            fila.AddCampo(new FormatoCampo(135, 0, System.Windows.TextAlignment.Left, enumEstiloCampo.Normal, "Expiring date"));
            fila.AddCampo(new FormatoCampo(135, 0, System.Windows.TextAlignment.Right, enumEstiloCampo.Resaltado, caducidadString));

            banda.AddFilaEnBlanco();

            fila = banda.AddFila();

            // IsWeight is tested twice, here for the header and below for the value, and the two
            // branches must stay in step so the header matches its figure.
            if (docLine.IsWeight)
            {
                fila.AddCampo(new FormatoCampo(80, 0, System.Windows.TextAlignment.Left, enumEstiloCampo.Normal, "Weight"));
            }
            else
            {
                fila.AddCampo(new FormatoCampo(80, 0, System.Windows.TextAlignment.Left, enumEstiloCampo.Normal, "Units"));
            }
            
            fila.AddCampo(new FormatoCampo(80, 0, System.Windows.TextAlignment.Right, enumEstiloCampo.Normal, "Price"));
            fila.AddCampo(new FormatoCampo(110, 0, System.Windows.TextAlignment.Right, enumEstiloCampo.Normal, "Amount"));

            fila = banda.AddFila();

            if (docLine.IsWeight)
            {
                // Weight shows three decimals, e.g. Units 0.5 gives "0.500 kg"; the units branch
                // formats a whole number, e.g. 2 gives "NW x2".
                fila.AddCampo(new FormatoCampo(80, 0, System.Windows.TextAlignment.Left, enumEstiloCampo.Resaltado, docLine.Units.ToString("0.000") + " kg"));
            }
            else
            {
                fila.AddCampo(new FormatoCampo(80, 0, System.Windows.TextAlignment.Left, enumEstiloCampo.Resaltado, "NW x" + docLine.Units.ToString("0")));
            }
            
            fila.AddCampo(new FormatoCampo(80, 0, System.Windows.TextAlignment.Right, enumEstiloCampo.Resaltado, docLine.LabelPrice));
            fila.AddCampo(new FormatoCampo(110, 0, System.Windows.TextAlignment.Right, enumEstiloCampo.Resaltado, docLine.LabelImport));

            banda.AddFilaSeparacion(0);
            fila = banda.AddFila();
            // An 80-wide blank field pushes the 200-wide barcode right, so it starts under the
            // Price column.
            fila.AddCampo(new FormatoCampoSeparacion(80, 0));
            fila.AddCampo(new FormatoCampoCodigoBarras(200, System.Windows.TextAlignment.Left, enumEstiloCampo.Subtitulo, TipoCodigoBarras.EAN13, docLine.GetBarCode()));

            banda.AddFilaEnBlanco();
        }

        /// <summary>
        /// Genera el informe
        /// </summary>
        public override void Generar()
        {
        }
    }
}
