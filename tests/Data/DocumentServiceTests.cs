/*
 * DocumentService is exercised here against one real database by repeating the steps the sale
 * model takes. AddLine finds the seller's open document or builds a new one, then stores either
 * the whole document or only the added line. The tests then read documents back through
 * GetDocument and GetActiveDocumentId, totalise documents or insert labels, and check their
 * series, numbers, totals and flags. Each test uses its own seller ids so open documents do not
 * cross between tests. Series counters are shared by every test, so numbers are only compared with
 * each other.
 */
using System;
using System.Collections.Generic;
using DrabeDex;
using Xunit;

namespace Tests.Data
{
    /// <summary>
    /// The seller's documents as ModelDocument keeps them through DocumentService, in the ScalePos
    /// database of the SQL stand-in that tests/run.sh starts. Local and server connections both point
    /// at it. Each test has its own sellers; the series are shared, so numbers are compared relatively.
    /// </summary>
    public class DocumentServiceTests
    {
        /// <summary>
        /// Local and network strings are the same, so every call meant for the server reads and
        /// writes the same tables as the local ones; the short connect timeout makes a missing
        /// database fail within seconds.
        /// </summary>
        private const string Connection =
            "Data Source=127.0.0.1,14330;Initial Catalog=ScalePos;User ID=sa;Password=ScalePos.2026;Connect Timeout=5;MultipleActiveResultSets=True";

        /// <summary>
        /// xUnit creates a new instance of the class for each test, so each test gets a fresh
        /// service.
        /// </summary>
        private readonly DocumentService service = new DocumentService
        {
            LocalConnectionString = Connection,
            NetworkConnectionString = Connection
        };

        /// <summary>
        /// Import is units times price rounded to two places, as the scale does; for example 2.324
        /// × 2.30 = 5.3452 gives 5.35. Terminal is the machine name so the round trip of that
        /// column can be checked.
        /// </summary>
        private static DocumentLine Line(int idItem, decimal units, decimal price, bool isWeight, long idTransaction)
        {
            return new DocumentLine
            {
                IdItem = idItem,
                Description = "Item " + idItem,
                Units = units,
                Price = price,
                Import = Math.Round(units * price, 2),
                IsWeight = isWeight,
                Terminal = Environment.MachineName,
                IdTransaction = idTransaction
            };
        }

        /// <summary>As ModelDocument.NewDocument makes it for the current seller (ModelDocument needs WPF).</summary>
        private static Document NewDocument(int idSeller, bool isLocal)
        {
            // IsNew set to true is what makes AddLine insert the whole document instead of a
            // single line.
            return new Document
            {
                IdSeller = idSeller,
                SellerName = "Seller " + idSeller,
                IsNew = true,
                Date = DateTime.Now,
                IsLocal = isLocal
            };
        }

        /// <summary>
        /// ModelDocument.InsertDocumentLine: the line goes to the seller's open document, or a new one
        /// is stored together with it.
        /// </summary>
        private Document AddLine(int idSeller, DocumentLine line, bool isLocal = true)
        {
            int? idDocument = service.GetActiveDocumentId(idSeller, !isLocal);
            // An existing open document is loaded with all its lines from the same side; otherwise
            // a fresh unsaved one is built.
            Document document = idDocument.HasValue ? service.GetDocument(idDocument.Value, !isLocal) : NewDocument(idSeller, isLocal);
            document.Lines.Add(line);
            // The total is recomputed after every added line, so a new document is stored with its
            // correct total.
            document.CalcTotal();
            if (document.IsNew)
            {
                // A new document goes in with all its lines in one call, which gives it its
                // IdDocument.
                service.InsertDocument(document, !document.IsLocal, false);
                // Clearing IsNew makes the returned object match what is now stored.
                document.IsNew = false;
            }
            else
            {
                // An already stored document receives only the new line, which must carry the
                // document's id to be attached to it.
                line.IdDocument = document.IdDocument;
                service.InsertDocumentLine(line, !document.IsLocal);
            }
            // The returned document holds every line, earlier ones included, so callers can
            // compare ids across calls.
            return document;
        }

        [Fact]
        public void SellersLinesGoToTheOpenDocumentFoundAgain()
        {
            // The first call creates the document for seller 9101; the second must find it open
            // and append to it.
            Document first = AddLine(9101, Line(1, 2.324M, 2.30M, true, 5000000001L));
            Document second = AddLine(9101, Line(5, 3M, 2M, false, 5000000002L));

            Assert.True(first.IdDocument > 0);
            Assert.Equal(first.IdDocument, second.IdDocument);
            Assert.Equal(first.IdDocument, service.GetActiveDocumentId(9101, false));

            Document stored = service.GetDocument(first.IdDocument, false);
            Assert.False(stored.IsNew);
            Assert.False(stored.IsClosed);
            Assert.True(stored.IsLocal);
            Assert.Equal(9101, stored.IdSeller);
            Assert.Equal("Seller 9101", stored.SellerName);
            Assert.Equal(2, stored.Lines.Count);
            // The assertions rely on lines coming back in insertion order.
            DocumentLine weighed = stored.Lines[0], units = stored.Lines[1];
            Assert.True(weighed.IdDocumentLine > 0);
            Assert.NotEqual(weighed.IdDocumentLine, units.IdDocumentLine);
            Assert.Equal(2.324M, weighed.Units);
            Assert.Equal(2.30M, weighed.Price);
            // 5.35 is the rounded 5.3452 from Line, stored and read back unchanged.
            Assert.Equal(5.35M, weighed.Import);
            Assert.True(weighed.IsWeight);
            Assert.Equal(5000000001L, weighed.IdTransaction);
            Assert.Equal(Environment.MachineName, weighed.Terminal);
            Assert.Equal("Item 5", units.Description);
            Assert.False(units.IsWeight);
            Assert.Equal(3M, units.Units);
            stored.CalcTotal();
            // 5.35 for the weighed line plus 3 × 2.00 = 6.00 gives 11.35.
            Assert.Equal(11.35M, stored.Total);
            // Another seller has no open document.
            Assert.Null(service.GetActiveDocumentId(9199, false));
        }

        [Fact]
        public void TotalisedDocumentsAreNumberedInTheirSeriesClosedAndNoLongerActive()
        {
            // Seller 9112's document is created through the network connection, so it is marked
            // non-local.
            Document local = AddLine(9111, Line(1, 1M, 4.50M, false, 1));
            Document onServer = AddLine(9112, Line(1, 1M, 1M, false, 2), false);
            Document next = AddLine(9113, Line(2, 0.5M, 3M, true, 3));

            foreach (Document document in new[] { local, onServer, next })
            {
                // ModelDocument.DoTotal
                document.CalcTotal();
                // Totalising gives the document a series and number and closes it.
                service.TotalizeDocument(document);
            }

            // The series depends on where the document lives: L001 for local ones, S001 for the
            // server copy.
            Assert.Equal("L001", local.Serie);
            Assert.Equal("S001", onServer.Serie);
            Assert.Equal("L001", next.Serie);
            // The server's series keeps its own sequence.
            Assert.Equal(local.Number + 1, next.Number);

            Document stored = service.GetDocument(local.IdDocument, false);
            Assert.True(stored.IsClosed);
            Assert.Equal("L001", stored.Serie);
            Assert.Equal(local.Number, stored.Number);
            Assert.Equal(4.50M, stored.Total);
            // The stored date has to match the in-memory date to within 5 ms either way.
            Assert.InRange((stored.Date - local.Date).TotalMilliseconds, -5, 5);
            // Closed documents stop being active for their seller, on either connection.
            Assert.Null(service.GetActiveDocumentId(9111, false));
            Assert.Null(service.GetActiveDocumentId(9112, true));

            // The seller's next sale opens a new document.
            Assert.NotEqual(local.IdDocument, AddLine(9111, Line(3, 1M, 1M, false, 4)).IdDocument);
        }

        [Fact]
        public void LabelsAreNumberedInTheirOwnSeriesStoredClosedAndNeverActive()
        {
            // Labels bypass AddLine; only the first gets an explicit CalcTotal, and its stored
            // total is the one checked.
            Document label = NewDocument(9121, true);
            label.Lines.Add(Line(7, 0.75M, 8M, true, 11));
            label.CalcTotal();
            Document serverLabel = NewDocument(9121, true);
            // Though built as local, this label is sent to the server series because IsInServer is
            // set.
            serverLabel.IsInServer = true;
            serverLabel.Lines.Add(Line(7, 1M, 8M, true, 12));
            Document nextLabel = NewDocument(9121, true);
            nextLabel.Lines.Add(Line(8, 1M, 2M, false, 13));

            // ModelDocument.InsertLabel
            service.InsertLabel(label, false);
            service.InsertLabel(serverLabel, false);
            service.InsertLabel(nextLabel, false);

            Assert.Equal("LLab01", label.Serie);
            Assert.Equal("SLab01", serverLabel.Serie);
            // Only the server label comes between the two local labels, and it takes its number in
            // SLab01, so the local numbers are consecutive.
            Assert.Equal(label.Number + 1, nextLabel.Number);
            // Storing labels never leaves an open document for the seller.
            Assert.Null(service.GetActiveDocumentId(9121, false));

            Document stored = service.GetDocument(label.IdDocument, false);
            Assert.True(stored.IsClosed);
            Assert.Equal("LLab01", stored.Serie);
            // 0.75 × 8.00 = 6.00 is the label's total.
            Assert.Equal(6M, stored.Total);
            Assert.Single(stored.Lines);
            Assert.Equal(0.75M, stored.Lines[0].Units);
        }

        [Fact]
        public void DocumentsAreFoundByNumberLocallyFirstThenOnTheServer()
        {
            Document label = NewDocument(9131, true);
            label.Lines.Add(Line(9, 1M, 1M, false, 21));
            service.InsertLabel(label, false);

            // True asks for local documents only; false adds the server's documents after them.
            List<Document> local = service.GetDocumentsByNumber(label.Number, true);
            List<Document> both = service.GetDocumentsByNumber(label.Number, false);

            // Other documents may share the number because series are shared, hence the search by
            // id.
            Document found = local.Find(d => d.IdDocument == label.IdDocument);
            Assert.NotNull(found);
            Assert.Equal("LLab01", found.Serie);
            Assert.True(found.IsLocal);
            Assert.All(local, d => Assert.Equal(label.Number, d.Number));
            // Here the server is the same database, so each document is found there too, after the local ones.
            Assert.Equal(2 * local.Count, both.Count);
            // Local matches come first and server matches follow, with IsLocal false.
            Assert.All(both.GetRange(0, local.Count), d => Assert.True(d.IsLocal));
            Assert.All(both.GetRange(local.Count, local.Count), d => Assert.False(d.IsLocal));
        }

        [Fact]
        public void LineWithNoTerminalIsStoredWithItsDocument()
        {
            // Inserted directly and never totalised, this document stays open and becomes the
            // seller's active one.
            Document document = NewDocument(9141, true);
            DocumentLine line = Line(1, 1M, 1M, false, 31);
            // As GetDocument reads a line back from a NULL column; it is stored as NULL again.
            line.Terminal = null;
            document.Lines.Add(line);

            service.InsertDocument(document, false, false);

            // A null Terminal must survive the insert and come back null.
            Assert.Null(Assert.Single(service.GetDocument(document.IdDocument, false).Lines).Terminal);
            Assert.Equal(document.IdDocument, service.GetActiveDocumentId(9141, false));
        }
    }
}
