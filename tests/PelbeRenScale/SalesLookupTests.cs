/*
 * Checks the sales lookup against the database named by the LocalConnection setting of the test
 * configuration, not a fresh test database. One test opens the connection from
 * PelbeRenScale.LocalConnectionFactory. The other writes a closed document with DocumentService
 * and reads it back through DataServiceDocumento.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using DRADEVO.DataService;
using DrabeDex;
using Xunit;

namespace Tests.PelbeRenScale
{
    /// <summary>
    /// The sales lookup reads the documents that the scale program writes, on the connection the
    /// program's settings give.
    /// </summary>
    public class SalesLookupTests
    {
        [Fact]
        public void LocalConnectionOpensOnTheSettingsDatabase()
        {
            // The factory hands the connection back unopened, and the caller opens and disposes of
            // it.
            using (IDbConnection connection = new global::PelbeRenScale.LocalConnectionFactory().GetConnection())
            {
                Assert.Equal(ConnectionState.Closed, connection.State);
                connection.Open();
                Assert.Equal("ScalePos", connection.Database);
            }
        }

        [Fact]
        public void FindsAndShowsADocumentTheScaleProgramWrote()
        {
            // The settings database is not created fresh for the test, so a random number from
            // 100000 upward keeps GetDocumentsByNumber to the document this run wrote.
            int number = new Random().Next(100000, int.MaxValue);
            Document document = new Document { IdSeller = 70001, SellerName = "Ana", Serie = "L001", Number = number, Date = DateTime.Now, IsClosed = true };
            document.Lines.Add(new DocumentLine { IdItem = 3, Description = "Manzanas", Units = 1.5M, Price = 2M, Import = 3M, IsWeight = true, Terminal = "T1", IdTransaction = 9 });
            DocumentService scale = new DocumentService { LocalConnectionString = ConfigurationManager.ConnectionStrings["LocalConnection"].ConnectionString };
            scale.InsertDocument(document, false, false);

            DataServiceDocumento lookup = new DataServiceDocumento();
            List<Document> found = lookup.GetDocumentsByNumber(number, true);

            Assert.Equal(document.IdDocument, Assert.Single(found).IdDocument);
            // GetDocument gets the found document's id and the negation of its IsLocal flag, as
            // the lookup returned them.
            Document shown = lookup.GetDocument(found[0].IdDocument, found[0].IsLocal == false);
            Assert.Equal("Ana", shown.SellerName);
            Assert.Equal(3M, Assert.Single(shown.Lines).Import);
            Assert.Equal("Manzanas", shown.Lines[0].Description);
        }
    }
}
