/*
 * Builds a printable grand-total report. The header band shows a title and the start and end
 * dates. The detail band defines one row format that binds a label column to Titulo and a value
 * column to Valor. An empty footer band follows. The rows come from DataGrandTotalSource, which is
 * set as the report's DataContext. Each read of its Data builds a fresh list of label/value pairs
 * from the GrandTotalResult, formatting amounts with a numeric mask for the given decimals plus
 * the currency initials. All layout happens in the constructor, so Generar has nothing to do.
 */
using System;
using System.Collections.Generic;
using EPELSA; 
using System.Windows;
using Informes;

namespace DrabeDex
{
    /// <summary>
    /// Implements a Grand Total Report.
    /// </summary>
    public class GrandTotalReport : Informes.Informe
    {
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="data">Grand Total data</param>
        /// <param name="decimales">Number of decimals</param>
        /// <param name="currencyInitials">Currency initials</param>
        public GrandTotalReport(GrandTotalResult data, int decimales, string currencyInitials)
            : base(350)
        {
            BandaInforme bandaCabecera = this.AddBanda();
            bandaCabecera.AddFila("Grand Total Report", TextAlignment.Center,
                enumEstiloCampo.Titulo);
            bandaCabecera.AddFilaEnBlanco();
            // Header dates show day, abbreviated month, year and hour:minute on one line, while
            // the detail rows later split them into separate date and time rows.
            bandaCabecera.AddFila("Start date :  " + data.StartDate.ToString("dd, MMM yyyy   HH:mm "),
                TextAlignment.Left, enumEstiloCampo.Normal);
            bandaCabecera.AddFila("End date   :  " + data.EndDate.ToString("dd, MMM yyyy   HH:mm "),
                TextAlignment.Left, enumEstiloCampo.Normal);
            bandaCabecera.AddFilaEnBlanco();

            BandaInforme bandaDetalle = this.AddBanda();

            
            
            FormatoFila filaDetalle = bandaDetalle.AddFilaDetalle();
            // The two 175-wide columns add up to the 350 passed to the base constructor; the label
            // sits left in normal style and the value sits right in highlighted style.
            filaDetalle.AddCampo(new FormatoCampo(175, 0, TextAlignment.Left, enumEstiloCampo.Normal,
                "{Binding Path=Titulo}"));
            filaDetalle.AddCampo(new FormatoCampo(175, 0, TextAlignment.Right,
                enumEstiloCampo.Resaltado, "{Binding Path=Valor}"));

            // Supplies the items that the detail row's Titulo and Valor bindings read; the source
            // keeps the result object and formats it only when Data is read.
            this.DataContext = new DataGrandTotalSource(data, decimales, currencyInitials);


            // The footer holds only four blank rows, giving trailing space after the figures.
            BandaInforme bandaPie = this.AddBanda();
            bandaPie.AddFilaEnBlanco();
            bandaPie.AddFilaEnBlanco();
            bandaPie.AddFilaEnBlanco();
            bandaPie.AddFilaEnBlanco();
        }

        /// <summary>
        /// One label/value row; both are already strings, so all number and date formatting happens
        /// in GetData before the row is built.
        /// </summary>
        private class DataGrandTotal
        {
            public DataGrandTotal(string titulo, string valor)
            {
                this.Titulo = titulo;
                this.Valor = valor;
            }
            public string Titulo { get; set; }
            public string Valor { get; set; }
        }

        /// <summary>
        /// Holds the result plus the formatting settings; Decimales and CurrencyInitials are read
        /// on every Data access, so changing them after construction affects the next read.
        /// </summary>
        public class DataGrandTotalSource : ISourceInforme
        {
            private GrandTotalResult data;

            public DataGrandTotalSource(GrandTotalResult data, int decimales, string currencyInitials)
            {
                this.data = data; 
                this.Decimales = decimales;
                this.CurrencyInitials = currencyInitials;
            }

            public int Decimales { get; set; }
            public string CurrencyInitials { get; set; }

            #region ISourceInforme Members

            /// <summary>
            /// Every get calls GetData again and returns a new list, so repeated reads give equal
            /// but separate row objects.
            /// </summary>
            public IEnumerable<object> Data
            {
                get
                {
                    return this.GetData();
                }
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

            /// <summary>
            /// Returns null and ignores assignments, so this source offers no field mappings.
            /// </summary>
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

            #endregion

            private IEnumerable<object> GetData()
            {
                // One mask built from Decimales is used for all four money amounts; counts, mass
                // and units use their default ToString.
                String mascaraImporte = HelperString.GetMascaraNumerica(this.Decimales);
                IList<object> retorno = new List<object>();
                // Rows run in a fixed order: weighed sales first, then non-weighed sales, then the
                // period, with empty rows as spacers between the groups.
                retorno.Add(new DataGrandTotal("W trans", this.data.WeightTransactions.ToString()));
                // Amounts are rendered as the masked number, a space, then the currency initials.
                retorno.Add(new DataGrandTotal("W amount",
                                                       this.data.WeightAmount.ToString(mascaraImporte) + " " +
                                                       this.CurrencyInitials));
                retorno.Add(new DataGrandTotal("W trans (neg)",
                                                       this.data.WeightNegativesTransactions.ToString()));

                retorno.Add(new DataGrandTotal("W amount (neg)",
                                                       this.data.WeightNegativesAmount.ToString(mascaraImporte) + " " + this.CurrencyInitials));
                // Mass values get a fixed " g" suffix without any mask.
                retorno.Add(new DataGrandTotal("Mass", this.data.Mass.ToString() + " g"));
                retorno.Add(new DataGrandTotal("Neg Mass", this.data.MassNegative.ToString() + " g"));
                // An empty label and value produce a blank spacer line between the weighed and
                // non-weighed groups.
                retorno.Add(new DataGrandTotal("", ""));
                retorno.Add(new DataGrandTotal("NW trans",
                                                       this.data.NoWeightTransactions.ToString()));
                retorno.Add(new DataGrandTotal("NW amount",
                                                       this.data.NoWeightAmount.ToString(mascaraImporte) + " " +
                                                       this.CurrencyInitials));
                retorno.Add(new DataGrandTotal("NW trans (neg)",
                                                       this.data.NoWeightNegativesTransactions.ToString()));
                retorno.Add(new DataGrandTotal("NW amount(neg)",
                                                       this.data.NoWeightNegativesAmount.ToString(
                                                           mascaraImporte) + " " + this.CurrencyInitials));
                retorno.Add(new DataGrandTotal("Units", this.data.Units.ToString()));
                retorno.Add(new DataGrandTotal("Neg units", this.data.UnitsNegatives.ToString()));
                retorno.Add(new DataGrandTotal("", ""));
                // The period is repeated here as four separate rows, dates without time and times
                // as hour:minute only.
                retorno.Add(new DataGrandTotal("Start date", this.data.StartDate.ToString("dd, MMM yyyy")));
                retorno.Add(new DataGrandTotal("Start time", this.data.StartDate.ToString("HH:mm")));
                retorno.Add(new DataGrandTotal("End date", this.data.EndDate.ToString("dd, MMM yyyy")));
                retorno.Add(new DataGrandTotal("End time", this.data.EndDate.ToString("HH:mm")));

                return retorno;
            }
        }
        #endregion
        #region Overrides

        /// <summary>
        /// Left empty because the constructor already adds every band and row.
        /// </summary>
        public override void Generar()
        {
        }

        #endregion
    }
}
