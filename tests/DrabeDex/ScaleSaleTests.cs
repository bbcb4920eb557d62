using System;
using DrabeDex;
using EPELSA;
using Xunit;

namespace Tests.DrabeDex
{
    /// <summary>
    /// The sale as ModelSale drives the project's simulated scale: the item is set, the scale sells
    /// it for the seller and stores the transaction (EPELSA's TransactionService, local database),
    /// whose line ModelDocument builds for the seller's document. Needs the SQL stand-in that
    /// tests/run.sh starts.
    /// </summary>
    [Collection("Configuration.xml")]
    public class ScaleSaleTests
    {
        private static SaleResult Sell(MockScale scale, int idSeller)
        {
            SaleResult result = null;
            scale.SaleCompleted += (sender, e) => result = e.SaleResult;
            scale.SaleAsync(idSeller);
            Assert.True(Wait.Until(() => result != null), "the scale never reported the sale");
            return result;
        }

        private static MockScale StartedScale()
        {
            MockScale scale = new MockScale();
            scale.Initialize(2, 38400);
            return scale;
        }

        [Fact]
        public void WeighedItemIsSoldForTheSellerAndStoredWithItsAmount()
        {
            MockScale scale = StartedScale();
            // ModelSale.AssignItem: 2.30 with two decimals goes to the scale as 230.
            Assert.True(scale.SetItem(1, SaleType.Weighed, 230, false, 0, "Banana").Ok);
            Assert.True(scale.CurrentItem.IsAssigned);
            // The tare key's 200 g.
            Assert.True(scale.Tare().Ok);

            SaleResult result = Sell(scale, 2);

            Assert.True(result.Ok, result.ErrorMessage);
            Transaction transaction = result.Transaction;
            Assert.True(transaction.IdTransaction > 0);
            Assert.Equal(1, transaction.IdItem);
            Assert.Equal(2, transaction.IdSeller);
            Assert.Equal(0M, transaction.Units);
            Assert.Equal(2.324M, transaction.Weight);
            Assert.Equal(0.200M, transaction.Tare);
            // 2.30 x 2.324 kg = 5.3452, rounded to the scale's two decimals.
            Assert.Equal(5.35M, transaction.Import);
            // The item is not fixed, so the scale is ready for the next sale.
            Assert.False(scale.CurrentItem.IsAssigned);

            // The line the seller's document receives (ModelSale's completion handler).
            DocumentLine line = new ModelDocument(scale).BuildDocumentLine("Banana", transaction);
            Assert.True(line.IsWeight);
            Assert.Equal(2.324M, line.Units);
            Assert.Equal(2.30M, line.Price);
            Assert.Equal(5.35M, line.Import);
            Assert.Equal(transaction.IdTransaction, line.IdTransaction);
            new TransactionService().DeleteTransaction(transaction.IdTransaction);
        }

        [Fact]
        public void UnitsSaleIsPricedByUnitsWithoutWeight()
        {
            MockScale scale = StartedScale();
            Assert.True(scale.SetItem(5, SaleType.NoWeighed, 200, false, 3, "Coffee").Ok);

            Transaction transaction = Sell(scale, 1).Transaction;

            Assert.Equal(3M, transaction.Units);
            Assert.Equal(0M, transaction.Weight);
            Assert.Equal(6.00M, transaction.Import);
            DocumentLine line = new ModelDocument(scale).BuildDocumentLine("Coffee", transaction);
            Assert.False(line.IsWeight);
            Assert.Equal(3M, line.Units);
            new TransactionService().DeleteTransaction(transaction.IdTransaction);
        }

        [Fact]
        public void SaleWithNoItemAssignedAndNoPriceIsRefused()
        {
            MockScale scale = StartedScale();
            Assert.False(scale.CurrentItem.IsAssigned);
            // ModelSale.DoSale with no item assigned sells the scale's own price as "Others".
            ItemScale current = scale.CurrentItem;
            Assert.True(scale.SetItem(0, current.SaleType, current.Price, false, current.Units, "Others").Ok);

            SaleResult result = Sell(scale, 1);

            Assert.False(result.Ok);
            Assert.Equal(TypeScaleError.PrecioNoFijado, result.Error);
            Assert.False(string.IsNullOrEmpty(result.ErrorMessage));
        }
    }
}
