/*
 * The simulated scale's grand-total reply is parsed into GrandTotalResult, and
 * DataGrandTotalSource must turn those figures into report rows. Counts and masses are compared as
 * integers and amounts as decimals with two places. The report rows are then read back by title
 * through reflection.
 */
using System;
using System.Linq;
using DrabeDex;
using EPELSA;
using Xunit;

namespace Tests.EPELSA
{
    public class GrandTotalTests
    {
        /// <summary>
        /// The grand-total report's figures, as the project's simulated scale sends them: its
        /// "key: value;" text, amounts in cents with the scale's two decimals.
        /// </summary>
        [Fact]
        public void ScaleGrandTotalGivesTheReportTotals()
        {
            GrandTotalResult total = new MockScale().GetGrandTotal();

            // Ok must be true before any figure is meaningful.
            Assert.True(total.Ok);
            Assert.Equal(34, total.WeightTransactions);
            Assert.Equal(28, total.NoWeightTransactions);
            Assert.Equal(2, total.WeightNegativesTransactions);
            Assert.Equal(3, total.NoWeightNegativesTransactions);
            Assert.Equal(129.98M, total.WeightAmount);
            Assert.Equal(321.12M, total.NoWeightAmount);
            Assert.Equal(9.87M, total.WeightNegativesAmount);
            Assert.Equal(12.88M, total.NoWeightNegativesAmount);
            // Mass, negative mass and units stay whole numbers; only the amounts carry decimals.
            Assert.Equal(15002, total.Mass);
            Assert.Equal(2000, total.MassNegative);
            Assert.Equal(46, total.Units);
            Assert.Equal(3, total.UnitsNegatives);
            Assert.Equal(new DateTime(2010, 1, 12, 11, 35, 1), total.StartDate);
            Assert.Equal(new DateTime(2010, 2, 13, 23, 5, 54), total.EndDate);

            // The printed report gives each row its own figure.
            object[] rows = new GrandTotalReport.DataGrandTotalSource(total, 2, "EUR").Data.ToArray();
            // Rows are read through their Titulo and Valor properties by reflection; a missing
            // property name makes GetProperty return null and the test fail.
            Func<object, string, string> text = (row, name) => (string)row.GetType().GetProperty(name).GetValue(row);
            // First throws when no row has the title, which also fails the test.
            Func<string, string> valor = titulo => text(rows.First(r => text(r, "Titulo") == titulo), "Valor");
            Assert.Equal("2", valor("W trans (neg)"));
            Assert.Equal("28", valor("NW trans"));
            Assert.Equal("3", valor("NW trans (neg)"));
            // Amount rows show the value with two decimals followed by a space and the currency.
            Assert.Equal(12.88M.ToString("0.00") + " EUR", valor("NW amount(neg)"));
        }
    }
}
