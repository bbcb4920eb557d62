using System;
using DrabeDex;
using Xunit;

namespace Tests.DrabeDex
{
    /// <summary>
    /// The ticket's total, its text in the configured currency and the EAN-13 code printed under
    /// it (SaleReport).
    /// </summary>
    public class DocumentTests
    {
        private static Document TwoLineDocument()
        {
            Document document = new Document();
            document.Number = 42;
            document.Lines.Add(new DocumentLine { IdItem = 1, Import = 5.35M, Units = 2.324M, IsWeight = true });
            document.Lines.Add(new DocumentLine { IdItem = 5, Import = 6.00M, Units = 3M });
            return document;
        }

        [Fact]
        public void TotalIsTheSumOfTheLinesInTheDocumentCurrency()
        {
            Document document = TwoLineDocument();

            document.CalcTotal();
            document.SetCurrency("€", false, 2);

            Assert.Equal(11.35M, document.Total);
            Assert.Equal(11.35M.ToString("#0.00") + " €", document.LabelTotal);
            Assert.Equal("€", document.CurrencyInitials);
            // The lines print in the same currency.
            Assert.Equal(6.00M.ToString("#0.00") + " €", document.Lines[1].LabelImport);

            document.SetCurrency("$", true, 0);
            Assert.Equal("$ 11", document.LabelTotal);
        }

        [Fact]
        public void BarCodeJoinsNumberAndTotalWithTheEan13CheckDigit()
        {
            Document document = TwoLineDocument();
            document.CalcTotal();
            document.SetCurrency("€", false, 2);

            // "22", number 00042, total 01135; check digit: odd places 2+0+0+2+1+3 = 8, even
            // places 3 x (2+0+4+0+1+5) = 36, 10 - 44 % 10 = 6.
            Assert.Equal("2200042011356", document.GetBarCode());

            // Five digits hold 999.99 at most with two decimals: 1000.00 gets no code rather than
            // a cut one.
            document.Lines[0].Import = 994.00M;
            document.CalcTotal();
            Assert.Equal("", document.GetBarCode());
            document.Lines[0].Import = 1000.00M;
            Assert.Equal("", document.Lines[0].GetBarCode());

            document.Lines[0].Import = -20M;
            document.CalcTotal();
            Assert.Equal("", document.GetBarCode());
        }
    }
}
