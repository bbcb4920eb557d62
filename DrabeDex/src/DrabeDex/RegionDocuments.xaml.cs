using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using EPELSA;
using Informes;

namespace DrabeDex
{
    /// <summary>
    /// Finds documents by number in the local database and, when on line, on the server; shows
    /// the chosen one, the transaction of a line or the scale's grand total, and prints what is
    /// shown on the receipt printer.
    /// </summary>
    public partial class RegionDocuments : UserControl, IRegionDocuments
    {
        bool isRegionVisible;
        Document document;
        /// <summary>
        /// Builds the report on show. Printing builds a new one, because the viewer keeps the
        /// elements it generated.
        /// </summary>
        Func<Informe> currentReport;

        public RegionDocuments()
        {
            InitializeComponent();

            btSearch.Click += (sender, e) => Search();
            tBoxNumber.OnExitPorTeclado += (sender, e) => Search();
            PopupDocuments.DocumentSelected += (sender, e) =>
            {
                PopupDocuments.Visibility = Visibility.Collapsed;
                ShowDocument(e.Document);
            };
            documentViewer.OnLineSelected += new EventHandler<ItemSelectedEventArgs>(documentViewer_OnLineSelected);
            btGrandTotal.Click += new RoutedEventHandler(btGrandTotal_Click);
            btPrint.Click += new RoutedEventHandler(btPrint_Click);
        }

        #region IRegionDocuments Members

        public IMainController Controller
        {
            get { return this.DataContext as IMainController; }
        }

        /// <summary>
        /// Each opening starts empty, with the focus in the number box.
        /// </summary>
        public bool IsRegionVisible
        {
            get { return isRegionVisible; }
            set
            {
                if (isRegionVisible != value)
                {
                    isRegionVisible = value;
                    if (isRegionVisible)
                    {
                        tBoxNumber.Text = "";
                        PopupDocuments.Visibility = Visibility.Collapsed;
                        document = null;
                        documentViewer.Document = null;
                        ShowReport(null);
                    }
                    this.Visibility = isRegionVisible ? Visibility.Visible : Visibility.Collapsed;
                    // Focused once the region just made visible has been laid out.
                    if (isRegionVisible)
                        Dispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new Action(() => Keyboard.Focus(tBoxNumber)));
                }
            }
        }

        #endregion

        int Decimals
        {
            get { return Controller.Scale.Configuration.DecimalPoint; }
        }

        DocumentService GetService()
        {
            DocumentService service = new DocumentService();
            service.LocalConnectionString = Controller.Configuration.GetLocalConnection();
            service.NetworkConnectionString = Controller.Configuration.GetNetworkConnection();
            return service;
        }

        /// <summary>
        /// The server is searched too while the sale model is on line. Several matches are offered
        /// in a list.
        /// </summary>
        void Search()
        {
            int number;
            if (!Int32.TryParse(tBoxNumber.Text, out number))
            {
                Controller.ShowMessagePopup("Invalid document number");
                return;
            }

            try
            {
                List<Document> documents = GetService().GetDocumentsByNumber(number, !Controller.ModelSale.IsOnLine);
                if (documents.Count == 0)
                    Controller.ShowMessagePopup("Document not found");
                else if (documents.Count == 1)
                    ShowDocument(documents[0]);
                else
                    PopupDocuments.Show(documents);
            }
            catch (Exception ex)
            {
                Controller.ShowMessagePopup(ex.Message);
            }
        }

        /// <summary>
        /// The search gives only the header, so the document is read again, with its lines, from
        /// the database it came from.
        /// </summary>
        void ShowDocument(Document found)
        {
            try
            {
                Document loaded = GetService().GetDocument(found.IdDocument, !found.IsLocal);
                loaded.SetCurrency(Controller.Configuration.CurrencyInitials, Controller.Configuration.CurrencyInitialsBefore, Decimals);
                document = loaded;
                documentViewer.Document = loaded;
                ShowReport(() => new DocumentInfoReport(loaded, Decimals));
            }
            catch (Exception ex)
            {
                Controller.ShowMessagePopup(ex.Message);
            }
        }

        /// <summary>
        /// A line shows the scale transaction it was sold in.
        /// </summary>
        void documentViewer_OnLineSelected(object sender, ItemSelectedEventArgs e)
        {
            DocumentLine line = e.Value as DocumentLine;
            if (line == null || document == null)
                return;

            Transaction transaction = new Transaction();
            transaction.IdTransaction = line.IdTransaction;
            transaction.IdItem = line.IdItem;
            transaction.IdSeller = document.IdSeller;
            transaction.Date = document.Date;
            transaction.Price = line.Price;
            transaction.Import = line.Import;
            if (line.IsWeight)
                transaction.Weight = line.Units;
            else
                transaction.Units = line.Units;
            transaction.IsReturn = line.Import < 0;

            string currencyInitials = Controller.Configuration.CurrencyInitials;
            int decimals = Decimals;
            ShowReport(() => new TransactionReport(transaction, decimals, currencyInitials));
        }

        void btGrandTotal_Click(object sender, RoutedEventArgs e)
        {
            GrandTotalResult result = Controller.Scale.GetGrandTotal();
            if (!result.Ok)
            {
                Controller.ShowMessagePopup(result.ErrorMessage);
                return;
            }

            string currencyInitials = Controller.Configuration.CurrencyInitials;
            int decimals = Decimals;
            ShowReport(() => new GrandTotalReport(result, decimals, currencyInitials));
        }

        void ShowReport(Func<Informe> report)
        {
            currentReport = report;
            reportViewer.Informe = (report != null) ? report() : null;
        }

        void btPrint_Click(object sender, RoutedEventArgs e)
        {
            if (currentReport == null)
                return;

            string printerName = Controller.Configuration.ReceiptPrinter;
            if (String.IsNullOrEmpty(printerName))
            {
                Controller.ShowMessagePopup("Receipt printer is not configured");
                return;
            }

            try
            {
                Impresora printer = ServidorImpresion.GetImpresoraLocal(printerName);
                if (printer == null)
                {
                    Controller.ShowMessagePopup("Printer is OffLine");
                    return;
                }
                printer.IsModoGrafico = true;
                printer.Imprimir(currentReport());
            }
            catch (Exception ex)
            {
                Controller.ShowMessagePopup(ex.Message);
            }
        }
    }
}
