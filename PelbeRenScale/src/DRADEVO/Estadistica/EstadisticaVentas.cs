using System;
using DrabeDex;
using EPELSA;

namespace DRADEVO.Modules.Estadistica
{
    /// <summary>
    /// Closes the statistics with this result. ConfiguracionCancelada: the run was cancelled before
    /// its normal end, and sales reopens in menu mode.
    /// </summary>
    public class ResultEstadistica
    {
        public bool ConfiguracionCancelada { get; set; }
    }

    /// <summary>
    /// The sales totals of a period, in the scale's grand-total form so GrandTotalReport shows
    /// them. A line by weight counts as a weight transaction with its kilograms as grams of mass,
    /// any other as a unit transaction; a line with a negative amount (a return) goes to the
    /// negative counters as its absolute value.
    /// </summary>
    public class EstadisticaVentas
    {
        private readonly IDataServiceEstadistica dataService;

        public EstadisticaVentas(IDataServiceEstadistica dataService)
        {
            this.dataService = dataService;
        }

        public GrandTotalResult Calcular(DateTime desde, DateTime hasta)
        {
            GrandTotalResult totales = new GrandTotalResult();
            totales.StartDate = desde;
            totales.EndDate = hasta;

            foreach (DocumentLine linea in this.dataService.GetLineasVendidas(desde, hasta))
            {
                decimal importe = Math.Abs(linea.Import);

                if (linea.IsWeight)
                {
                    int gramos = (int)Math.Round(Math.Abs(linea.Units) * 1000);

                    if (linea.Import < 0)
                    {
                        totales.WeightNegativesTransactions++;
                        totales.WeightNegativesAmount += importe;
                        totales.MassNegative += gramos;
                    }
                    else
                    {
                        totales.WeightTransactions++;
                        totales.WeightAmount += importe;
                        totales.Mass += gramos;
                    }
                }
                else
                {
                    int unidades = (int)Math.Abs(linea.Units);

                    if (linea.Import < 0)
                    {
                        totales.NoWeightNegativesTransactions++;
                        totales.NoWeightNegativesAmount += importe;
                        totales.UnitsNegatives += unidades;
                    }
                    else
                    {
                        totales.NoWeightTransactions++;
                        totales.NoWeightAmount += importe;
                        totales.Units += unidades;
                    }
                }
            }

            return totales;
        }

        /// <summary>
        /// What was taken: the sales less the returns.
        /// </summary>
        public static decimal GetTotalVentas(GrandTotalResult totales)
        {
            return totales.WeightAmount + totales.NoWeightAmount - totales.WeightNegativesAmount - totales.NoWeightNegativesAmount;
        }
    }
}
