/*
 * Saves six documents through DocumentService into a fresh BaseDatosPrueba, then reads them back
 * through DataServiceEstadistica with EstadisticaVentas and ArqueoCaja. Only the two closed sales
 * inside the day should count. The open sale, the LLab01 series and the sales just before and
 * after the day are left out. xUnit builds a new instance for each test, so each test gets its own
 * database through the field.
 */
using System;
using DrabeDex;
using DRADEVO.Modules.Arqueo;
using DRADEVO.Modules.Estadistica;
using EPELSA;
using Xunit;

namespace Tests.PelbeRenScale
{
    /// <summary>
    /// The statistics' totals and the till count, over documents the scale program's
    /// DocumentService wrote.
    /// </summary>
    public class EstadisticaTests
    {
        private static readonly DateTime Dia = new DateTime(2026, 3, 10);

        private readonly BaseDatosPrueba baseDatos = new BaseDatosPrueba();

        private void Guardar(string serie, bool cerrado, DateTime fecha, params DocumentLine[] lineas)
        {
            Document document = new Document() { IdSeller = 1, SellerName = "Ana", Serie = serie, Number = 1, IsClosed = cerrado, Date = fecha };
            document.Lines.AddRange(lineas);
            document.CalcTotal();

            DocumentService service = new DocumentService() { LocalConnectionString = this.baseDatos.ConnectionString };
            service.InsertDocument(document, false, true);
        }

        private static DocumentLine Linea(bool peso, decimal unidades, decimal importe)
        {
            return new DocumentLine() { IsWeight = peso, Units = unidades, Import = importe, Terminal = "T1" };
        }

        private void GuardarDia()
        {
            // Counted: two closed sales of the day, one with a return.
            Guardar("L001", true, Dia.AddHours(9),
                Linea(true, 1.25M, 10M),
                Linea(false, 3M, 6M));
            Guardar("S001", true, Dia.AddHours(18),
                Linea(true, 0.5M, -4M),
                Linea(false, 1M, -2M),
                Linea(false, 2M, 5M));
            // Not counted: a sale still open, a label, and sales of the days before and after.
            Guardar("L001", false, Dia.AddHours(10), Linea(false, 1M, 100M));
            Guardar("LLab01", true, Dia.AddHours(11), Linea(true, 1M, 200M));
            // One second before midnight lies outside the period starting at Dia, and
            // Dia.AddDays(1) is expected to be excluded too, so the end bound is exclusive.
            Guardar("L001", true, Dia.AddSeconds(-1), Linea(false, 1M, 300M));
            Guardar("L001", true, Dia.AddDays(1), Linea(false, 1M, 400M));
        }

        [Fact]
        public void TotalsCountTheClosedSalesOfThePeriodSplitByWeightAndReturns()
        {
            GuardarDia();

            GrandTotalResult totales = new EstadisticaVentas(new DataServiceEstadistica(this.baseDatos)).Calcular(Dia, Dia.AddDays(1));

            // Worked numbers: positive weight import is 10, and its 1.25 units give Mass 1250. The
            // return's -4 and 0.5 give 4 and 500. Non-weight import is 6 + 5 = 11 with 3 + 2 = 5
            // units, and the -2 line gives 2 and 1 unit.
            Assert.Equal(1, totales.WeightTransactions);
            Assert.Equal(10M, totales.WeightAmount);
            Assert.Equal(1250, totales.Mass);
            Assert.Equal(1, totales.WeightNegativesTransactions);
            Assert.Equal(4M, totales.WeightNegativesAmount);
            Assert.Equal(500, totales.MassNegative);
            Assert.Equal(2, totales.NoWeightTransactions);
            Assert.Equal(11M, totales.NoWeightAmount);
            Assert.Equal(5, totales.Units);
            Assert.Equal(1, totales.NoWeightNegativesTransactions);
            Assert.Equal(2M, totales.NoWeightNegativesAmount);
            Assert.Equal(1, totales.UnitsNegatives);
            // Total sales of 15 is 10 + 11 - 4 - 2, the sales minus the returns.
            Assert.Equal(15M, EstadisticaVentas.GetTotalVentas(totales));
        }

        [Fact]
        public void TillCountSetsTheCashAgainstTheDaysSales()
        {
            GuardarDia();
            ArqueoCaja arqueo = new ArqueoCaja(new DataServiceEstadistica(this.baseDatos));

            // With 12.5 counted against 15 of sales, Diferencia is counted minus sold: 12.5 - 15 =
            // -2.5.
            arqueo.Calcular(Dia.AddHours(20), 12.5M);
            Assert.Equal(15M, arqueo.TotalVentas);
            Assert.Equal(-2.5M, arqueo.Diferencia);

            // A day without sales: all the cash counted is over.
            arqueo.Calcular(Dia.AddDays(5), 7M);
            Assert.Equal(0M, arqueo.TotalVentas);
            Assert.Equal(7M, arqueo.Diferencia);
        }
    }
}
