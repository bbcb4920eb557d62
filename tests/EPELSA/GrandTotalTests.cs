using System;
using EPELSA;
using Xunit;

namespace Tests.EPELSA
{
    public class GrandTotalTests
    {
        /// <summary>
        /// The grand-total text as the scale sends it (the project's simulated scale sends this
        /// one); amounts come in cents with two decimals.
        /// </summary>
        [Fact]
        public void ScaleGrandTotalTextGivesTheReportTotals()
        {
            const string data = ":+We_Tra.: 34;+NW_Tra.: 28;-We_Tra.: 2;-NW_Tra.: 3;+We_Amnt.: 12998;" +
                "+NW_Amnt.: 32112;-We_Amnt.: 987;-NW_Amnt.: 1288;" +
                "+Mass: 15002;-Mass: 2000;+Units: 46;-Units: 3;" +
                "Start_Date:12/01/10_:11:35:01;End_Date:13/02/10_:23:05:54;";
            GrandTotalResult total = new GrandTotalResult();

            total.ParseDataGrandTotal(data, 2);

            Assert.True(total.Ok);
            Assert.Equal(34, total.WeightTransactions);
            Assert.Equal(28, total.NoWeightTransactions);
            Assert.Equal(2, total.WeightNegativesTransactions);
            Assert.Equal(3, total.NoWeightNegativesTransactions);
            Assert.Equal(129.98M, total.WeightAmount);
            Assert.Equal(321.12M, total.NoWeightAmount);
            Assert.Equal(9.87M, total.WeightNegativesAmount);
            Assert.Equal(12.88M, total.NoWeightNegativesAmount);
            Assert.Equal(15002, total.Mass);
            Assert.Equal(2000, total.MassNegative);
            Assert.Equal(46, total.Units);
            Assert.Equal(3, total.UnitsNegatives);
            Assert.Equal(new DateTime(2010, 1, 12, 11, 35, 1), total.StartDate);
            Assert.Equal(new DateTime(2010, 2, 13, 23, 5, 54), total.EndDate);
        }
    }
}
