/*
 * ModelSale drives sales and labels on a scale and records each one in the current document held
 * by a ModelDocument. DoSale and DoLabel check the printer and put an item on the scale.
 * Unassigned amounts go in as an "Others" item. They then subscribe a one-shot handler to
 * scale.SaleCompleted and start SaleAsync. The handler builds a document line from the
 * transaction, inserts it and reports through SaleActionCompleted. DoTotal closes the document of
 * the last seller and shows the total on the scale display for four seconds. Online state falls
 * when ModelDocument reports ConnectionOffLine and comes back when ModelTestConnection finds the
 * server.
 */
#region Using directives

using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using System.Windows;
using EPELSA;

#endregion

namespace DrabeDex
{
    /// <summary>
    /// Carries a status code and optional text for OnSaleMessage; callers in this class pass an
    /// empty string when the code alone is enough.
    /// </summary>
    public class SaleMessageEventArgs : EventArgs
    {
        public SaleMessageEventArgs(SaleMessageType messageType, string message)
        {
            this.MessageType = messageType;
            this.Message = message;
        }

        public SaleMessageType MessageType { get; private set; }
        public String Message { get; private set; }
    }

    /// <summary>
    /// Outcome of DoSale, DoLabel or their completion handlers; Message stays null when a printer
    /// check fails, so a false IsOk with no text means the printer test failed.
    /// </summary>
    public class SaleActionResult
    {
        public bool IsOk { get; set; }
        public string Message { get; set; }
    }

    public class SaleActionCompletedEventArgs : EventArgs
    {
        public SaleActionCompletedEventArgs(SaleActionResult saleActionResult)
        {
            this.SaleActionResult = saleActionResult;
        }

        #region attributes

        public SaleActionResult SaleActionResult { get; private set; }

        #endregion
    }

    public class ModelSale : NotifyPropertyClass, IModelSale
    {
        #region Campos

        /// <summary>
        /// These four fields cache the last applied configuration so Initialize can tell whether
        /// anything changed; they start empty, not null.
        /// </summary>
        string networkConnection = "";
        string localConnection = "";
        string receiptPrinter = "";
        string packingPrinter = "";

        IScale scale;
        IConfiguration configuration;
        ModelDocument modelDocument;
        ModelTestConnection modelTestConnection;
        bool isOnLine;
        /// <summary>
        /// lastSeller and lastLineDescription are set when an action starts and read by the
        /// completion handler, so they must not change until SaleCompleted fires.
        /// </summary>
        Seller lastSeller;
        string lastLineDescription = "";
        /// <summary>
        /// Clears the scale's alphanumeric line four seconds after a successful DoTotal; DoSale
        /// also stops it early.
        /// </summary>
        System.Windows.Threading.DispatcherTimer timerTotal;

        public event EventHandler<SaleMessageEventArgs> OnSaleMessage;
        public event EventHandler<SaleActionCompletedEventArgs> SaleActionCompleted;
        #endregion

        /// <summary>
        /// Captured when the field initializer runs, so it is the dispatcher of the thread that
        /// builds ModelSale; SendSaleActionCompleted queues every result onto it.
        /// </summary>
        System.Windows.Threading.Dispatcher dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;

        #region Constructor

        /// <summary>
        /// Only wires collaborators and the total timer; nothing is loaded or connected until
        /// Initialize is called.
        /// </summary>
        public ModelSale(IScale scale, IConfiguration configuration)
        {
            this.configuration = configuration;
            this.scale = scale;            
            modelDocument = new ModelDocument(scale);
            modelDocument.OnDocumentMessage += new EventHandler<DocumentMessageEventArgs>(modelDocument_OnDocumentMessage);            
            modelTestConnection = new ModelTestConnection();
            modelTestConnection.OnConnectionAvailable += new EventHandler(OnConnectionAvailable);

            timerTotal = new DispatcherTimer();
            timerTotal.Interval = new TimeSpan(0, 0, 4);
            timerTotal.IsEnabled = false;

            timerTotal.Tick += new EventHandler(timerTotal_Tick);
        }

        public void Initialize()
        {
            // Reloads configuration every call, but the block below runs only if a connection
            // string or printer name differs from the cached value. If all four come back as empty
            // strings, even the first call skips it and sends no message.
            configuration.Load();
            if (this.localConnection != configuration.GetLocalConnection() || this.networkConnection != configuration.GetNetworkConnection()
                || this.receiptPrinter != configuration.ReceiptPrinter || this.packingPrinter != configuration.PackingPrinter)
            {
                this.networkConnection = configuration.GetNetworkConnection();
                this.localConnection = configuration.GetLocalConnection();
                this.receiptPrinter = configuration.ReceiptPrinter;
                this.packingPrinter = configuration.PackingPrinter;
                modelDocument.Initialize(this.localConnection, this.networkConnection, configuration.CurrencyInitials, this.receiptPrinter, this.packingPrinter);
                // The connection tester is stopped before its connection string changes; it is
                // restarted only when a ConnectionOffLine message arrives.
                modelTestConnection.Stop();
                modelTestConnection.ConnectionString = this.networkConnection;
                // Online mode needs both the server flag and a non-empty network connection
                // string; otherwise the model works locally and says so through
                // OnlyLocalConnection.
                if (configuration.IsConnectedToServer && !String.IsNullOrEmpty(this.networkConnection))
                {
                    this.IsOnLine = true;
                    SendMessage(SaleMessageType.ServerConnection, "");
                }
                else
                {
                    this.IsOnLine = false;
                    SendMessage(SaleMessageType.OnlyLocalConnection, "");
                }
            }
        }

        #endregion

        #region propiedades

        public bool IsOnLine
        {
            get { return isOnLine; }
            // PropertyChanged fires only on a real change, so repeated offline reports raise it
            // once.
            set
            {
                if (isOnLine != value)
                {
                    isOnLine = value;
                    SendPropertyChanged("IsOnLine");
                }
            }
        }

        public IScale Scale
        {
            get { return scale; }
        }

        public IModelDocument ModelDocument
        {
            get { return modelDocument; }
        }

        #endregion

     
        #region Sale
        /// <summary>
        /// Asigna el artículo 
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public ResultFunction AssignItem(Item item)
        {            
            // The scale takes prices as integers in its smallest unit; see GetPriceFromDecimal.
            var price = GetPriceFromDecimal(item.Price);
            // Unit-sold items pass 1 for the not-weighed flag; weighed items pass 0.
            int pluNoPesado = item.SaleType == SaleType.UnitsSale ? 1 : 0;                        
            return Scale.SetItem(item.IdItem, item.SaleType, price, false, pluNoPesado, item.Description);
        }

        /// <summary>
        /// Asigna el precio
        /// </summary>
        /// <param name="price"></param>
        /// <returns></returns>
        public ResultFunction AssignPrice(int price)
        {
            return Scale.SetPrice(price);
        }

        /// <summary>
        /// Asigna el número de unidades
        /// </summary>
        /// <param name="units"></param>
        /// <returns></returns>
        public ResultFunction AssignUnits(int units)
        {
            return Scale.SetUnits(units);
        }

        public bool IsItemAssigned()
        {
            return Scale.CurrentItem.IsAssigned;            
        }
        #endregion        

        #region tterminarVenta
        /// <summary>
        /// Realiza el asentamiendo de venta.
        /// </summary>
        /// <param name="seller">
        /// A null value indicates seller not selected.
        /// </param>
        public void DoSale(Seller seller)
        {
            // A new sale cuts short any total still shown from DoTotal, stopping the timer and
            // clearing the display line.
            if (timerTotal.IsEnabled)
            {
                timerTotal.Stop();
                Scale.ClearAlfanumericLine();
            }
            lastSeller = seller;
            try
            {
                // A failed printer test ends the action at once with IsOk false and no message.
                if (!ModelDocument.TestPrinter(this.configuration.ReceiptPrinter))
                {
                    SaleActionResult saleActionResult = new SaleActionResult();
                    saleActionResult.IsOk = false;
                    SendSaleActionCompleted(saleActionResult);
                    return;
                }
                
                // With no item assigned, the current price and units are sold as a generic item
                // with id 0 described as "Others".
                if (scale.CurrentItem.IsAssigned)
                {
                    // Saved for scale_SaleCompleted, which builds the document line from this
                    // description and the scale transaction.
                    lastLineDescription = scale.CurrentItem.Description;
                    scale.SaleCompleted += new EventHandler<SaleCompletedEventArgs>(scale_SaleCompleted);
                    // A null seller throws here. The catch below removes the handler and reports
                    // it as a failed action.
                    Scale.SaleAsync(seller.IdSeller);                    
                }
                else
                {
                    lastLineDescription = "Others";
                    ResultFunction result = Scale.SetItem(0, scale.CurrentItem.SaleType, scale.CurrentItem.Price, false, scale.CurrentItem.Units, lastLineDescription);                                        
                    if (result.Ok)
                    {
                        scale.SaleCompleted += new EventHandler<SaleCompletedEventArgs>(scale_SaleCompleted);
                        Scale.SaleAsync(seller.IdSeller);
                    }
                    else
                    {
                        SaleActionResult saleActionResult = new SaleActionResult();
                        saleActionResult.IsOk = false;
                        saleActionResult.Message = result.ErrorMessage;
                        SendSaleActionCompleted(saleActionResult);
                        return;
                    }
                }
            }
            catch (Exception ex)
            {                
                // No sale was started, so no completion will remove the handler.
                scale.SaleCompleted -= new EventHandler<SaleCompletedEventArgs>(scale_SaleCompleted);
                SaleActionResult saleActionResult = new SaleActionResult();
                saleActionResult.IsOk = false;
                saleActionResult.Message = ex.Message;
                SendSaleActionCompleted(saleActionResult);
                return;
            }            
        }

        /// <summary>
        /// Unsubscribes first so the handler acts once per sale. The finally block sends a result
        /// even if building or inserting the line throws.
        /// </summary>
        void scale_SaleCompleted(object sender, SaleCompletedEventArgs e)
        {
            scale.SaleCompleted -= new EventHandler<SaleCompletedEventArgs>(scale_SaleCompleted);            
            SaleActionResult saleActionResult = new SaleActionResult();
            try
            {                
                if (e.SaleResult.Ok)
                {                                                                                                
                    // The line is inserted for the seller saved at DoSale time, in online or local
                    // mode according to IsOnLine at completion.
                    DocumentLine documentLine = modelDocument.BuildDocumentLine(this.lastLineDescription, e.SaleResult.Transaction);
                    ModelDocument.InsertDocumentLine(documentLine, lastSeller, IsOnLine);
                    saleActionResult.IsOk = true;                    
                }
                else
                {
                    saleActionResult.IsOk = false;
                    saleActionResult.Message = e.SaleResult.ErrorMessage; 
                }                
            }
            catch (Exception ex)
            {
                saleActionResult.IsOk = false;
                saleActionResult.Message = ex.Message;                
            }
            finally
            {
                SendSaleActionCompleted(saleActionResult);
            }            
        }

        #endregion

        #region DoLabel

        /// <summary>
        /// Realiza el asentamiendo de venta.
        /// </summary>
        /// <param name="seller">
        /// A null value indicates seller not selected.
        /// </param>
        public void DoLabel(Seller seller)
        {
            lastSeller = seller;
            try
            {
                if (!ModelDocument.TestPrinter(this.configuration.PackingPrinter))
                {
                    SaleActionResult saleActionResult = new SaleActionResult();
                    saleActionResult.IsOk = false;                    
                    SendSaleActionCompleted(saleActionResult);
                    return;
                }
                
                if (scale.CurrentItem.IsAssigned)
                {
                    lastLineDescription = scale.CurrentItem.Description;
                    scale.SaleCompleted += new EventHandler<SaleCompletedEventArgs>(scale_SaleDoLabelCompleted);
                    Scale.SaleAsync(seller.IdSeller);
                    return;
                }                
                else
                {                    
                    // los "Others" no pueden ser precio cero.
                    // Evitar ventas de peso cero.
                    if (scale.State.HayPesoCero && !scale.State.IsProductoNoPesado)
                    {
                        SaleActionResult saleActionResult = new SaleActionResult();
                        saleActionResult.IsOk = false;
                        saleActionResult.Message = Strings.Get("sPesoCero");
                        SendSaleActionCompleted(saleActionResult);
                        return;                        
                    }                    
                    

                    // An "Others" label with a zero price is refused with the wrong price or
                    // amount message.
                    if (scale.CurrentItem.Price == 0.0M)
                    {                        
                        SaleActionResult saleActionResult = new SaleActionResult();
                        saleActionResult.IsOk = false;
                        saleActionResult.Message = Strings.Get("sPrecioOrImporteErroneo");
                        SendSaleActionCompleted(saleActionResult);
                        return;                        
                    }

                    lastLineDescription = "Others";
                    ResultFunction result = Scale.SetItem(0, scale.CurrentItem.SaleType, scale.CurrentItem.Price, false, scale.CurrentItem.Units, lastLineDescription);                                        
                    if (result.Ok)
                    {
                        scale.SaleCompleted += new EventHandler<SaleCompletedEventArgs>(scale_SaleDoLabelCompleted);
                        Scale.SaleAsync(seller.IdSeller);
                        return;                        
                    }
                    else
                    {
                        SaleActionResult saleActionResult = new SaleActionResult();
                        saleActionResult.IsOk = false;
                        saleActionResult.Message = result.ErrorMessage;                        
                        SendSaleActionCompleted(saleActionResult);
                        return;                        
                    }
                }
            }
            catch (Exception ex)
            {                
                // No label was started, so no completion will remove the handler.
                scale.SaleCompleted -= new EventHandler<SaleCompletedEventArgs>(scale_SaleDoLabelCompleted);
                SaleActionResult saleActionResult = new SaleActionResult();
                saleActionResult.IsOk = false;
                saleActionResult.Message = ex.Message;
                SendSaleActionCompleted(saleActionResult);
                return;                
            }
        }

        /// <summary>
        /// Like scale_SaleCompleted, but stamps the scale's decimal places and the configured
        /// currency on the line before InsertLabel.
        /// </summary>
        void scale_SaleDoLabelCompleted(object sender, SaleCompletedEventArgs e)
        {
            scale.SaleCompleted -= new EventHandler<SaleCompletedEventArgs>(scale_SaleDoLabelCompleted);
            SaleActionResult saleActionResult = new SaleActionResult();            
            try
            {
                if (e.SaleResult.Ok)
                {                                        
                    DocumentLine documentLine = modelDocument.BuildDocumentLine(this.lastLineDescription, e.SaleResult.Transaction);                                        
                    documentLine.decimalPoints = scale.Configuration.DecimalPoint;
                    documentLine.currencyInitials = this.configuration.CurrencyInitials;
                    // True when NetworkServer is null or empty; passed to InsertLabel as the
                    // server-database flag.
                    bool isInServerDataBase = String.IsNullOrEmpty(this.configuration.NetworkServer);
                    ModelDocument.InsertLabel(documentLine, lastSeller, IsOnLine, isInServerDataBase);                    
                    saleActionResult.IsOk = true;                    
                }
                else
                {
                    saleActionResult.IsOk = false;
                    saleActionResult.Message = e.SaleResult.ErrorMessage;                      
                }                
            }
            catch (Exception ex)
            {
                saleActionResult.IsOk = false;
                saleActionResult.Message = ex.Message;                     
            }
            finally
            {
                SendSaleActionCompleted(saleActionResult);
            }
        }

        #endregion

        #region DoTotal
        /// <summary>
        /// Remembers the seller so DoTotal can reload the document later. Currency settings are
        /// applied only when a document came back.
        /// </summary>
        public Document LoadDocument(Seller seller)
        {
            lastSeller = seller;
            Document document = ModelDocument.LoadDocument(seller, IsOnLine);
            if (document != null)
            {
                document.SetCurrency(this.configuration.CurrencyInitials, this.configuration.CurrencyInitialsBefore, this.Scale.Configuration.DecimalPoint);
            }            
            return document;
        }

        /// <summary>
        /// Also forgets the seller, so a DoTotal after this reports SellerNotSelected.
        /// </summary>
        public void ClearDocument()
        {
            ModelDocument.ClearDocument();
            lastSeller = null;
        }

        /// <summary>
        /// Cierra el documento actual.
        /// </summary>
        public bool DoTotal()
        {
            if (lastSeller != null)
            {
                // Reloads the document so the line count and total below match the stored state.
                LoadDocument(lastSeller);                
            }
            else
            {
                SendMessage(SaleMessageType.SellerNotSelected, "");
                return false;
            }

            if (ModelDocument.CurrentDocument != null && Scale.IsEnabled)
            {
                // un documento sin líneas no se puede cerrar
                if (ModelDocument.CurrentDocument.Lines.Count == 0)
                {
                    SendMessage(SaleMessageType.DocumentWithoutLines, "");
                    return false;
                }
                                
                // First display line shows the number of lines, e.g. three lines give "OPER 3".
                string numPosicionesLinea1 = String.Format("OPER {0}", ModelDocument.CurrentDocument.Lines.Count);
                
                string description = ModelDocument.CurrentDocument.LabelTotal;
                // Currency symbols in the total label are replaced by plain letters before the
                // text goes to the scale display.
                description = description.Replace("€", "E");
                description = description.Replace("¥", "Y");
                description = description.Replace("₩", "W");
                description = description.Replace("£", "L");
                description = description.Replace("zł", "zl");
                                
                // Pads to 16 characters with TOTAL on the left and the amount on the right; see
                // FormatearIzdaDerecha.
                string txtTotal = FormatearIzdaDerecha("TOTAL", description, 16);                
                
                // IsInServer is set to true when NetworkServer is null or empty, before the
                // document is closed.
                ModelDocument.CurrentDocument.IsInServer = String.IsNullOrEmpty(this.configuration.NetworkServer);                
                bool result = ModelDocument.DoTotal();                
                if (result)
                {
                    Scale.SetAlfanumericLine(numPosicionesLinea1, txtTotal);
                    // The total stays on the display until the timer ticks after four seconds or
                    // DoSale starts. The seller is cleared, so the next total needs a new
                    // LoadDocument.
                    timerTotal.Start();
                    lastSeller = null;
                }
                return result;
            }
            return false;
        }

        /// <summary>
        /// Puts totalCaracteres minus both lengths in blanks between the two values. For example,
        /// "TOTAL" (5) and "12.50 E" (7) in 16 give 4 blanks. If the values fill or exceed the
        /// width, no blanks are added and the result is not truncated.
        /// </summary>
        string FormatearIzdaDerecha(string valorIzda, string valorDcha, int totalCaracteres)
        {
            int numCIzda = valorIzda.Length;
            int numCDcha = valorDcha.Length;
            int numBlancos = totalCaracteres - (numCIzda + numCDcha);
            string blancos = "";
            if (numBlancos > 0)
            {
                blancos = HelperString.FillWithCharacter(" ", numBlancos);
            }
            return String.Format("{0}{1}{2}", valorIzda, blancos, valorDcha);
        }

        void timerTotal_Tick(object sender, EventArgs e)
        {
            // The check keeps a tick that arrives after DoSale already stopped the timer from
            // clearing the line again.
            if (timerTotal.IsEnabled)
            {
                timerTotal.Stop();
                Scale.ClearAlfanumericLine();
            }
        }

        #endregion

        #region Sale
        public void DeleteSale(DocumentLine line)
        {
            // Removes the stored transaction of the given line through a new TransactionService on
            // each call.
            TransactionService transactionsService = new TransactionService();
            transactionsService.DeleteTransaction(line.IdTransaction);
        }

        #endregion

        #region eventos

        void modelDocument_OnDocumentMessage(object sender, DocumentMessageEventArgs e)
        {
            switch (e.MessageType)
            {
                // Only the offline message is handled: the model goes offline and starts polling
                // the server through ModelTestConnection with an argument of 5.
                case DocumentMessageType.ConnectionOffLine:
                    IsOnLine = false;
                    modelTestConnection.Start(5);
                    break;
            }            
        }

        void OnConnectionAvailable(object sender, EventArgs e)
        {
            // Polling stops as soon as the connection is back, then listeners learn of it through
            // ConnectionAvailable.
            modelTestConnection.Stop();
            IsOnLine = true;
            SendMessage(SaleMessageType.ConnectionAvailable, "");
        }

        void OnDataServiceException(object sender, DataServiceExceptionEventArgs e)
        {
            SendMessage(SaleMessageType.Error, e.Exception.Message);
        }

        /// <summary>
        /// Raised synchronously on the calling thread, unlike SendSaleActionCompleted.
        /// </summary>
        void SendMessage(SaleMessageType messageType, string message)
        {
            if (this.OnSaleMessage != null)
            {
                this.OnSaleMessage(this, new SaleMessageEventArgs(messageType, message));
            }
        }

        void SendSaleActionCompleted(SaleActionResult saleActionResult)
        {
            // BeginInvoke queues the event on the captured dispatcher, so even failures found
            // inside DoSale or DoLabel reach listeners after those methods return. Subscribers are
            // checked when the queued delegate runs.
            dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(
                    delegate()
                    {
                        // DESDE HILO SECUNDARIO
                        if (this.SaleActionCompleted != null)
                        {                            
                            this.SaleActionCompleted(this, new SaleActionCompletedEventArgs(saleActionResult));
                        }
                    }
            ));            
        }

        #endregion

        #region Utilidades
        /// <summary>
        /// Scales a decimal price by 10 to the power of the scale's decimal places and truncates.
        /// For example, with 2 places 12.345 becomes 1234.5 and then 1234.
        /// </summary>
        int GetPriceFromDecimal(decimal value)
        {
            int unidades = (int)Math.Pow(10, scale.Configuration.DecimalPoint);
            return (int)(value * unidades);
        }

        #endregion
    }
}
