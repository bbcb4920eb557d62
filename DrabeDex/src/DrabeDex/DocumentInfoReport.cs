/*
 * Builds a printable report for one sales document. It has a title band with the serie and number,
 * date and seller, then a header band, then a detail band repeated for each document line, then a
 * totals band. All layout is set up in the constructor. DataContext is then assigned a
 * SourceDocument, which hands the report the document's lines as its data rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Informes;
using System.Windows;

namespace DrabeDex
{
    public class DocumentInfoReport:Informe
    {
        public DocumentInfoReport(Document document,int decimales)
            : base(345)
        {
            BandaInforme bandaTitulo = AddBanda();
            // Combined text such as "SLab01 - 7", shared by both title variants below.
            string serieNumber = document.Serie + " - " + document.Number.ToString();
            // Case-insensitive test: a serie of "SLab01" lowers to "slab01" and contains "lab", so
            // the title reads "Label SLab01 - 7". A serie of "S001" gives "Document S001 - 7"
            // instead.
            if (document.Serie.ToLower().Contains("lab"))
            {
                bandaTitulo.AddFila("Label " + serieNumber, TextAlignment.Left, enumEstiloCampo.Titulo);
            }
            else
            {
                bandaTitulo.AddFila("Document " + serieNumber, TextAlignment.Left, enumEstiloCampo.Titulo);
            }
              
            bandaTitulo.AddFilaEnBlanco();
            // Custom pattern: two-digit day, abbreviated month name, four-digit year, then three
            // spaces and the time in 24-hour hours and minutes.
            bandaTitulo.AddFila(document.Date.ToString("dd MMM yyyy   HH:mm"), TextAlignment.Left, enumEstiloCampo.Normal);
            bandaTitulo.AddFila(document.SellerName, TextAlignment.Left, enumEstiloCampo.Normal);
            bandaTitulo.AddFilaEnBlanco();

            BandaInforme bandaCabeceras = AddBanda();
            FormatoFila filaCabeceras = new FormatoFila();

            // Header widths 75 + 170 + 100 add up to 345, the same value passed to the base
            // constructor. The detail fields below reuse these widths so each value sits under its
            // heading.
            filaCabeceras.AddCampo(new FormatoCampo(75, 0, TextAlignment.Left, enumEstiloCampo.Resaltado, "Units"));
            filaCabeceras.AddCampo(new FormatoCampo(170, 0, TextAlignment.Left, enumEstiloCampo.Resaltado, "Description"));
            filaCabeceras.AddCampo(new FormatoCampo(100, 0, TextAlignment.Right, enumEstiloCampo.Resaltado, "Import"));
            bandaCabeceras.AddFila(filaCabeceras);
            bandaCabeceras.AddFilaSeparacion();

            BandaInforme bandaTickets = AddBanda();
            // Only the detail row is bound to data. Its "{Binding Path=...}" texts name properties
            // of each DocumentLine that SourceDocument.Data returns.
            FormatoFila filaDatos = bandaTickets.AddFilaDetalle();

            filaDatos.AddCampo(new FormatoCampo(75, 0, TextAlignment.Left, enumEstiloCampo.Normal, "{Binding Path=Units}"));
            filaDatos.AddCampo(new FormatoCampo(170, 0, TextAlignment.Left, enumEstiloCampo.Normal, "{Binding Path=Description}"));
            filaDatos.AddCampo(new FormatoCampo(100, 0, TextAlignment.Right, enumEstiloCampo.Normal, "{Binding Path=LabelImport}"));

            // These two further detail fields, 100 + 245, also add up to 345.
            filaDatos.AddCampo(new FormatoCampo(100, 0, TextAlignment.Left, enumEstiloCampo.Normal, "Transaction:"));
            filaDatos.AddCampo(new FormatoCampo(245, 0, TextAlignment.Left, enumEstiloCampo.Normal, "{Binding Path=Transaction}"));

            BandaInforme bandaTotales = AddBanda();            
            bandaTotales.AddFilaEnBlanco();
            // The total text uses document.LabelTotal rather than the numeric Total field.
            bandaTotales.AddFila("Total:    " + document.LabelTotal, TextAlignment.Left, enumEstiloCampo.Resaltado);

            bandaTotales.AddFilaEnBlanco();
            bandaTotales.AddFilaEnBlanco();
            
            //Para que se vea bien el fin del ticket ahy que imprimir siempre algo al final
            bandaTotales.AddFila(".", TextAlignment.Left, enumEstiloCampo.Normal);

            // Wraps the document so the report reads its lines through ISourceInforme.Data.
            DataContext = new SourceDocument(document);
        }

        public override void Generar()
        {
        }

        public class SourceDocument : ISourceInforme
        {
            private Document document;

            public SourceDocument(Document document)
            {
                this.document = document;
            }

            public IEnumerable<object> Data
            {
                get { return GetData(); }
                set
                {
                    throw new NotImplementedException();
                }
            }

            public IFiltroInforme Filtro
            {
                get
                {
                    throw new NotImplementedException();
                }
                set
                {
                    throw new NotImplementedException();
                }
            }

            public IMappingCamposInforme Mappings
            {
                get
                {
                    return null;
                }
                set
                {
                }
            }

            private IEnumerable<object> GetData()
            {
                // Cast and ToList build a new list on every read of Data. The report therefore
                // gets the lines as they stand at that moment, and an empty Lines gives an empty
                // list.
                return document.Lines.Cast<Object>().ToList<Object>();
            }
        }
    }
}
