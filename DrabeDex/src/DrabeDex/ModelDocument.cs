/*
 * Keeps a seller's open sale document in CurrentDocument and moves it between a local store and a
 * central one through DocumentService. LoadDocument looks in the local store first, then in the
 * central one when online, and otherwise creates a new document. InsertDocumentLine builds on
 * LoadDocument and switches to local mode when the central connection is lost. InsertLabel stores
 * a separate one-line packing document and prints a label, while DoTotal checks the receipt
 * printer, totalizes and prints the current document and then drops it. Caught errors and status
 * changes are reported as OnDocumentMessage events rather than exceptions, and Initialize supplies
 * the connection strings and printer names the other methods use.
 */
using System;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Windows.Threading;		// DispatcherTimer
using System.ComponentModel;
using EPELSA;

namespace DrabeDex
{
    public class ModelDocument : IModelDocument, INotifyPropertyChanged
    {
        DocumentService service;

        IScale scale;
        /// <summary>
        /// Captured from the constructing thread so SendDocumentMessage can raise events on that
        /// thread whichever thread calls it.
        /// </summary>
        Dispatcher dispatcher;

        Document currentDocument;
        /// <summary>
        /// Set by LoadDocument and InsertLabel and read by NewDocument and ChangeToLocalMode, so a
        /// new document takes the seller from the latest of those calls.
        /// </summary>
        Seller currentSeller;
        string currencyInitials;
        string receiptPrinter;
        string packingPrinter;

        public ModelDocument(IScale scale)
        {
            this.scale = scale;

            service = new DocumentService();

            // Event handlers later run on the dispatcher of whichever thread builds this instance,
            // so it should be built on the UI thread.
            dispatcher = Dispatcher.CurrentDispatcher;
        }

        public void Initialize(string localConnection, string networkConnection,
            string currencyInitials, string receiptPrinter, string packingPrinter)
        {
            service.LocalConnectionString = localConnection;
            service.NetworkConnectionString = networkConnection;
            this.currencyInitials = currencyInitials;
            this.receiptPrinter = receiptPrinter;
            this.packingPrinter = packingPrinter;
        }

        #region Comandos

        public Document CurrentDocument
        {
            get { return currentDocument; }
            set 
            { 
                currentDocument = value;
                SendPropertyChanged("CurrentDocument");
            }
        }

        public Document LoadDocument(Seller seller,  bool isOnLine)
        {
            currentSeller = seller;
            // Conectando en local busca documento abierto
            try
            {
                // false selects the local store; the same call with true queries the central one
                // below.
                int? documentId = service.GetActiveDocumentId(seller.IdSeller, false);
                if (documentId.HasValue)
                {
                    CurrentDocument = service.GetDocument(documentId.Value, false);
                    CurrentDocument.CalcTotal();
                    return CurrentDocument;
                }
            }
            catch(Exception ex)
            {
                // Simplemente informar en este caso pero no detener el diálogo
                SendDocumentMessage(DocumentMessageType.Error, ex.Message);
                // Any failure in the local lookup, not only a data-service one, yields null and
                // ends the search without trying the central store.
                CurrentDocument = null;
                return CurrentDocument;
            }

            // Si no está en local y estamos conectados, buscar en la central
            if (isOnLine)
            {
                // Exceptions other than DataServiceException raised in this block are not caught
                // and reach the caller.
                try
                {
                    // Conectando en central busca documento abierto
                    int? documentId = service.GetActiveDocumentId(seller.IdSeller, true);
                    if (documentId.HasValue)
                    {
                        CurrentDocument = service.GetDocument(documentId.Value, true);
                        CurrentDocument.CalcTotal();
                        return CurrentDocument;
                    }

                    // Si no hay documento local ni remoto hay que crear uno nuevo
                    CurrentDocument = NewDocument(false);
                    return CurrentDocument;
                }
                catch (DataServiceException ex)
                {
                    // Only a lost connection falls back to a new local document; any other
                    // data-service error leaves no document at all.
                    if (ex.ExceptionType == DataServiceExceptionType.ConnectionNotAvailable)
                    {
                        // Si está local pero no puede conectar avisamos que está en local
                        SendDocumentMessage(DocumentMessageType.ConnectionOffLine, "");
                        // Utilizamos el documento local
                        CurrentDocument = NewDocument(true);
                        return CurrentDocument;
                    }
                    else
                    {
                        SendDocumentMessage(DocumentMessageType.Error, ex.Message);
                        CurrentDocument = null;
                        return CurrentDocument;
                    }
                }
            }
            else
            {
                // Si no hay documento local y estamos desconectados, utilizar uno local nuevo
                CurrentDocument = NewDocument(true);
                return CurrentDocument;
            }
        }

        /// <summary>
        /// A Units value of zero marks a sale by weight, and Units then carries the Weight. For
        /// example, Units 0 with Weight 350 gives IsWeight true and Units 350, while Units 2 gives
        /// IsWeight false and Units 2.
        /// </summary>
        public DocumentLine BuildDocumentLine(string lineDescription, Transaction transaction)
        {
            DocumentLine line = new DocumentLine();
            line.IdItem = transaction.IdItem;
            line.Description = lineDescription;
            line.Price = transaction.Price;
            line.Import = transaction.Import;
            if (transaction.Units != 0)
            {
                line.IsWeight = false;
                line.Units = transaction.Units;
            }
            else
            {
                line.IsWeight = true;
                line.Units = transaction.Weight;
            }
            line.IdTransaction = transaction.IdTransaction;
            // Records which machine created the line.
            line.Terminal = Environment.MachineName;
            return line;
        }

        // Aquí se incluye la nueva línea al documento, creando el documento si no está, y ya se puede imprimir el ticket del vendedor
        public void InsertDocumentLine(DocumentLine line, Seller seller, bool isOnLine)
        {
            try
            {
                // The document is reloaded on every insert, so the line goes to whatever open
                // document the stores hold now rather than to a cached object.
                CurrentDocument = LoadDocument(seller, isOnLine);
                if (CurrentDocument == null)
                    return;
                // Where the document lives decides where the line is written, and that can differ
                // from isOnLine when a local document was found first.
                bool isDocumentOnLine = !currentDocument.IsLocal;
                // Incluimos la línea
                currentDocument.Lines.Add(line);
                currentDocument.CalcTotal();
                if (currentDocument.IsNew)
                {
                    // Cuando insertamos un nuevo documento con una línea, viene incluida y se gestionan las transacciones en el insert
                    service.InsertDocument(currentDocument, isDocumentOnLine, false);
                    currentDocument.IsNew = false;
                }
                else
                {
                    // Para documentos existentes hay que asignar el identificador a la línea
                    line.IdDocument = currentDocument.IdDocument;
                    service.InsertDocumentLine(line, isDocumentOnLine);
                }
            }
            catch (DataServiceException ex)
            {
                // Si se ha perdido la comunicación con la central conmutamos el documento a local
                if (ex.ExceptionType == DataServiceExceptionType.ConnectionNotAvailable && isOnLine != false)
                {
                    // The retry passes isOnLine false, so a second connection failure cannot
                    // recurse again; exceptions other than DataServiceException are not caught
                    // here.
                    ChangeToLocalMode(line);
                }
                else
                {
                    SendDocumentMessage(DocumentMessageType.Error, ex.Message);
                }
            }
        }

        /// <summary>
        /// The checks run in order and the first failing group decides the message, so a printer
        /// that is offline and also out of paper reports PrinterOffLine. Success also posts
        /// PrinterOK.
        /// </summary>
        public bool TestPrinter(string printerName)
        {
            Informes.Impresora printer = null;
            if (!String.IsNullOrEmpty(printerName))
                printer = Informes.ServidorImpresion.GetImpresoraLocal(printerName);

            // Comprobando si hay impresora disponible
            if (printer == null)
            {
                SendDocumentMessage(DocumentMessageType.PrinterNotConfigured, "");
                return false;
            }

            // Comprobando que la impresora esté disponible
            if (printer.PrintQueue.IsOffline || printer.PrintQueue.IsNotAvailable || printer.PrintQueue.IsInError || printer.PrintQueue.IsPaused)
            {
                SendDocumentMessage(DocumentMessageType.PrinterOffLine, "");
                return false;
            }

            // Comprobando que la impresora no tenga falta de papel
            if (printer.PrintQueue.IsOutOfPaper || printer.PrintQueue.IsPaperJammed || printer.PrintQueue.HasPaperProblem)
            {
                SendDocumentMessage(DocumentMessageType.PrinterOutOfPaper, "");
                return false;
            }

            SendDocumentMessage(DocumentMessageType.PrinterOK, "");
            return true;
        }

        /// <summary>
        /// Works on a new document and leaves CurrentDocument untouched, but it still replaces
        /// currentSeller. If the packing printer is missing, printing is skipped and the method
        /// still returns true once the data is stored.
        /// </summary>
        public bool InsertLabel(DocumentLine line, Seller seller, bool isOnLine, bool isInServer)
        {
            try
            {
                Informes.Impresora printer = Informes.ServidorImpresion.GetImpresoraLocal(packingPrinter);

                // Creamos un documento tipo packing
                bool isLocal = !isOnLine;
                currentSeller = seller;
                Document document = NewDocument(isLocal);
                document.IsInServer = isInServer;
                // Sólo incluiremos la línea
                document.Lines.Add(line);
                document.CalcTotal();

                service.InsertLabel(document, isOnLine);
                // Imprimimos la etiqueta
                LabelReportPrinter report = new LabelReportPrinter(line);
                if (printer != null)
                {
                    // Paper size and graphic mode are set again on each call before the label is
                    // printed.
                    printer.WidthPapel = 204;
                    printer.HeightPapel = 341;
                    printer.IsModoGrafico = true;
                    printer.Imprimir(report);
                }
                return true;
            }
            catch (DataServiceException ex)
            {
                // Si se ha perdido la comunicación con la central conmutamos el documento a local
                if (ex.ExceptionType == DataServiceExceptionType.ConnectionNotAvailable && isOnLine != false)
                {
                    SendDocumentMessage(DocumentMessageType.ConnectionOffLine, "");
                    // Retries offline with isInServer false. The retry's result is not passed on,
                    // so this call returns false either way.
                    InsertLabel(line, seller, false, false);
                }
                else
                {
                    SendDocumentMessage(DocumentMessageType.Error, ex.Message);
                }
                return false;
            }
        }

        /// <summary>
        /// Setting CurrentDocument through the property raises PropertyChanged, so bound views
        /// clear as well.
        /// </summary>
        public void ClearDocument()
        {
            CurrentDocument = null;
            currentSeller = null;
        }

        /// <summary>
        /// Posts the offline notice, then replays the insert against the local store for the
        /// remembered seller.
        /// </summary>
        private void ChangeToLocalMode(DocumentLine line)
        {
            SendDocumentMessage(DocumentMessageType.ConnectionOffLine, "");
            InsertDocumentLine(line, currentSeller, false);
        }

        /// <summary>
        /// Without a current seller, the seller fields keep their defaults. IsNew tells
        /// InsertDocumentLine to store the whole document rather than a single line.
        /// </summary>
        public Document NewDocument(bool isLocal)
        {
            Document document = new Document();
            if (currentSeller != null)
            {
                document.IdSeller = currentSeller.IdSeller;
                document.SellerName = currentSeller.Name;
            }
            document.IsNew = true;
            document.IsClosed = false;
            document.Total = 0;
            document.Date = DateTime.Now;
            document.IsLocal = isLocal;
            return document;
        }

        #endregion

        #region Evento

        /// <summary>
        /// Backing delegate for OnDocumentMessage. It is read only when the queued callback runs,
        /// so the handlers attached at that moment are the ones notified.
        /// </summary>
        event EventHandler<DocumentMessageEventArgs> onDocumentMessage;

        public event EventHandler<DocumentMessageEventArgs> OnDocumentMessage
        {
            add { onDocumentMessage += value; }
            remove { onDocumentMessage -= value; }
        }

        public void SendDocumentMessage(DocumentMessageType messageType, string message)
        {
            // BeginInvoke returns at once, and the handlers run later on the captured dispatcher
            // at SystemIdle priority, so a message arrives after the method that sent it has
            // returned.
            dispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new System.Threading.ThreadStart(() =>
                {
                    if (onDocumentMessage != null)
                        onDocumentMessage(this, new DocumentMessageEventArgs(messageType, message));
                }));
        }

        #endregion

        #region Impresión

        /// <summary>
        /// With no current document it does nothing and returns true. Any exception returns false
        /// and leaves the document current; printer problems have already been posted by
        /// TestPrinter.
        /// </summary>
        public bool DoTotal()
        {
            try
            {
                if (currentDocument != null)
                {
                    // Comprobamos la impresora
                    Informes.Impresora printer = null;
                    if (!TestPrinter(receiptPrinter))
                        return false;

                    printer = Informes.ServidorImpresion.GetImpresoraLocal(receiptPrinter);
                    // Recalculamos el total del ticket
                    currentDocument.CalcTotal();
                    // Actualizar el documento totalizado
                    service.TotalizeDocument(currentDocument);
                    // Despues imprimimos el ticket
                    SaleReport report = new SaleReport(currentDocument);
                    if (printer != null)
                    {
                        printer.IsModoGrafico = true;
                        printer.Imprimir(report);
                    }
                    // Reached only after totalizing and printing, so the seller's next sale starts
                    // from a fresh LoadDocument lookup.
                    CurrentDocument = null;
                }
                return true;
            }
            catch (DataServiceException ex)
            {
                if (ex.ExceptionType == DataServiceExceptionType.ConnectionNotAvailable)
                {
                    SendDocumentMessage(DocumentMessageType.ConnectionOffLine, "");
                    return false;
                }
                else
                {
                    SendDocumentMessage(DocumentMessageType.Error, ex.Message);
                    return false;
                }
            }
            catch (Exception ex)
            {
                SendDocumentMessage(DocumentMessageType.Error, ex.Message);
                return false;
            }
        }

        #endregion

        #region PropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised synchronously on the calling thread, unlike document messages.
        /// </summary>
        protected void SendPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
