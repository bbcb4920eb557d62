/*
 * Coordinates the weighing scale, the sale model and the main window's regions. The constructor
 * captures the UI thread's dispatcher, loads configuration, registers the regions, creates the
 * real or mock scale and starts its start-up test, then builds the sale model and subscribes to
 * its sale and document messages, which become status flags and popups. Which region is shown
 * lives in a dictionary that ShowRegion and HideRegion change and RefreshView pushes to the
 * window. Slow scale and network work runs on BackgroundWorker or thread-pool threads, and popups
 * and completion events are posted back through the captured dispatcher. FlagsCommands keeps the
 * printer and connection status entries.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Configuration;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows.Threading;
using EPELSA;

namespace DrabeDex
{
    public class MainController : NotifyPropertyClass, IMainController
    {
        #region Definitions

        IMainWindow window;
        ISplash splash;
        IScale scale;
        IConfiguration configuration;
        IRegionReset regionReset;  
        IModelSale modelSale;
        ILogoPanel logoPanel;
        FirmwareInfo firmwareInfo;
  
        /// <summary>
        /// Keyed by RegionType; every region read by IsRegionVisible or RefreshView must first be
        /// added by InitializeRegions, or the lookup throws KeyNotFoundException.
        /// </summary>
        Dictionary<RegionType, bool> visibleRegions;
        Dictionary<RegionType, bool> enabledRegions;
        /// <summary>
        /// Dispatcher of the thread that built the controller; ShowMessagePopup, Reset and the Send
        /// methods post to it so window work runs there even when started from worker threads.
        /// </summary>
        Dispatcher dispatcher;

        #endregion Definitions

        #region Initialize

        public MainController(IMainWindow mainWindow)
        {
            // Captured first, so the controller has to be constructed on the UI thread for later
            // posts to reach the window.
            dispatcher = Dispatcher.CurrentDispatcher;
            //Inicializar referencas
            this.window = mainWindow;
            // Configuration must exist before InitializeScale, whose LoadScaleConfiguration fills
            // it, and regions are registered before the scale so the state-change and splash-close
            // handlers find their dictionary entries.
            this.Configuration = new EPELSA.Configuration();
            //Inicializar regiones disponibles
            visibleRegions = new Dictionary<RegionType, bool>();
            enabledRegions = new Dictionary<RegionType, bool>();

            InitializeRegions();
            InitializeScale();
    
            // The sale model takes the scale, so it is built only after InitializeScale; its
            // handlers are attached before Initialize so messages raised during that call reach
            // them.
            modelSale = new ModelSale(scale, Configuration);
            modelSale.OnSaleMessage += new EventHandler<SaleMessageEventArgs>(modelSale_OnSaleMessage);
            modelSale.ModelDocument.OnDocumentMessage += new EventHandler<DocumentMessageEventArgs>(ModelDocument_OnDocumentMessage);
            scale.ClearDisplay();

            modelSale.Initialize();

            window.RegionKeyboard.PassthrowMode = true;
        }

        #region Eventos

        private void modelSale_OnSaleMessage(object sender, SaleMessageEventArgs e)
        {
            // Connection messages update both the sale and packing flag lists, so either region is
            // current when shown; ConnectionLost changes nothing here, and the offline flag is set
            // by ConnectionOffLine in ModelDocument_OnDocumentMessage.
            switch (e.MessageType)
            {
                case SaleMessageType.DocumentWithoutLines:
                    this.ShowMessagePopup("Document without lines");
                    break;
                case SaleMessageType.SellerNotSelected:
                    this.ShowMessagePopup("Seller is not selected");
                    break;
                case SaleMessageType.OnlyLocalConnection:
                    window.RegionSale.Flags.HideServerConnection();
                    window.RegionPacking.Flags.HideServerConnection();
                    break;
                case SaleMessageType.ServerConnection:
                    window.RegionSale.Flags.SetOnLine(true);
                    window.RegionPacking.Flags.SetOnLine(true);
                    break;
                case SaleMessageType.ConnectionLost:
                    break;
                case SaleMessageType.ConnectionAvailable:
                    window.RegionSale.Flags.SetOnLine(true);
                    window.RegionPacking.Flags.SetOnLine(true);
                    ShowMessagePopup("Server connection available");
                    break;
            }
        }

        private void ModelDocument_OnDocumentMessage(object sender, DocumentMessageEventArgs e)
        {
            switch (e.MessageType)
            {
                case DocumentMessageType.ConnectionOffLine:
                    window.RegionSale.Flags.SetOnLine(false);
                    window.RegionPacking.Flags.SetOnLine(false);
                    ShowMessagePopup("Server connection Lost" + Environment.NewLine + "Connecting to local server");
                    break;
                case DocumentMessageType.PrinterNotConfigured:
                    // Printer flags go only to the visible region, Sale checked first, and change
                    // nothing if neither is visible. Not-configured uses the offline wording of
                    // ShowPrinterError(false) and shows its popup only when one of the two regions
                    // is visible, while the offline and out-of-paper popups always show.
                    if (this.IsRegionVisible(RegionType.Sale))
                    {
                        window.RegionSale.Flags.ShowPrinterError(false);
                        ShowMessagePopup("Receipt printer is not configured");
                    }
                    else if (this.IsRegionVisible(RegionType.Packing))
                    {
                        window.RegionPacking.Flags.ShowPrinterError(false);
                        ShowMessagePopup("Packing printer is not configured");
                    }
                    break;
                case DocumentMessageType.PrinterOffLine:
                    if (this.IsRegionVisible(RegionType.Sale))
                    {
                        window.RegionSale.Flags.ShowPrinterError(false);
                    }
                    else if (this.IsRegionVisible(RegionType.Packing))
                    {
                        window.RegionPacking.Flags.ShowPrinterError(false);
                    }
                    ShowMessagePopup("Printer is OffLine");
                    break;
                case DocumentMessageType.PrinterOutOfPaper:
                    if (this.IsRegionVisible(RegionType.Sale))
                    {
                        window.RegionSale.Flags.ShowPrinterError(true);
                    }
                    else if (this.IsRegionVisible(RegionType.Packing))
                    {
                        window.RegionPacking.Flags.ShowPrinterError(true);
                    }
                    ShowMessagePopup("Printer is Out of paper");
                    break;
                case DocumentMessageType.PrinterOK:
                    if (this.IsRegionVisible(RegionType.Sale))
                    {
                        window.RegionSale.Flags.HidePrinterError();
                    }
                    else if (this.IsRegionVisible(RegionType.Packing))
                    {
                        window.RegionPacking.Flags.HidePrinterError();
                    }
                    break;
                case DocumentMessageType.Error:
                    // ShowError builds its region directly on the calling thread instead of
                    // posting through the dispatcher.
                    ShowError(e.Message);
                    break;
            }
        }

        #endregion Eventos

        #endregion Initialize

        #region Properties

        public IConfiguration Configuration
        {
            get { return configuration; }
            set
            {
                configuration = value;
                SendPropertyChanged("Configuration");
            }
        }

        public FirmwareInfo FirmwareInfo
        {
            get { return firmwareInfo; }
            set
            {
                firmwareInfo = value;
                SendPropertyChanged("FirmwareInfo");
            }
        }

        public IScale Scale
        {
            get { return scale; }
        }

        public IModelSale ModelSale
        {
            get { return modelSale; }
        }

        #endregion Properties

        #region Functions

        private void InitializeScale()
        {
            // Cargamos la configuraciónr relativa a la báscula antes de inicializar 
            // la clase y conectar con la báscula para que esta lo haga con parámetros credigos
            LoadScaleConfiguration();

            // The setting must read exactly "True"; any other text, or a missing key, selects the
            // real EPELSA scale.
            if (ConfigurationManager.AppSettings["UseMockScale"] == "True")
            {
               scale = new MockScale();
            }
            else
            {
               scale = new EPELSA.Scale();         
            }


            // The splash and logo panel are created before ExecuteScaleTest, which hands the
            // splash to the test and shows the logo panel; closing the splash later opens the Sale
            // region.
            scale.StateChanged += new EventHandler<EPELSA.RefreshEventArgs>(scale_StateChanged);
            splash = new Splash(window.RootPanel);
            splash.OnClose += new EventHandler(splash_OnClose);
            logoPanel = new LogoPanel(window.RootPanel);
            //Lanzamos la secuencia de inicializacion de la báscula
            this.ExecuteScaleTest();
        }

        private void LoadScaleConfiguration()
        {
            // Every exception is swallowed, so a failed load or save leaves Configuration in
            // whatever state it reached and start-up continues.
            try
            {
                // Whether this file exists picks the branch: when missing, the configuration is
                // loaded, given port COM2 and 38400 baud, and saved; otherwise it is only loaded.
                string fileName = AppDomain.CurrentDomain.BaseDirectory + @"Configuration.xml";

                if (!File.Exists(fileName))
                {
                    try
                    {
                        //Con esto se crea un fichero con la configuracion por defecto
                        this.Configuration.Load();
                        this.Configuration.Port = "COM2";
                        this.Configuration.Bauds = "38400";
                        this.Configuration.Save();
                    }
                    catch { }
                }
                else this.Configuration.Load();
            }
            catch { }
        }

        void scale_StateChanged(object sender, EPELSA.RefreshEventArgs e)
        {
            if (window != null)
            {
                // The toolbar's numeric-tare and K buttons follow the flags the scale reports on
                // each state change.
                window.RegionToolBar.IsNumericTareCommandOn = e.DisplayInfo.Flags.IsTaraNumerica;
                window.RegionToolBar.IsKCommandOn = e.DisplayInfo.Flags.IsProductoNoPesado;

                if (this.IsRegionVisible(RegionType.Packing))
                {
                    // With no item assigned on the scale, null is passed to ShowReport instead of
                    // a label built from the display reading, currency initials and decimal point.
                    Informes.Informe etiqueta = null;
                    if (scale.CurrentItem.IsAssigned)
                    {
                        etiqueta = LabelBuilder.Build(e.DisplayInfo, scale.CurrentItem,
                                                        configuration.CurrencyInitials,
                                                        scale.Configuration.DecimalPoint);
                    }
                    window.RegionPacking.ShowReport(etiqueta);
                }
            }
        }

        public void InitializeDisplay()
        {
            // Reloads the configuration before applying currency and capacity, so values saved
            // since start-up are used.
            this.Configuration.Load();
            window.Display.SetCurrency(this.Configuration.CurrencyInitials,
                                          scale.Configuration.DecimalPoint);
            window.Display.SetCapacity(this.Configuration.Capacity);
        }

        public void ExecuteScaleTest()
        {
            /*
            * Ejecutamos los tests de la báscula y grabamos el resultado
            */
            ISystemTest test = new SystemTest(this.scale, this.splash, this.configuration);
            // Subscribed before ExecuteTests so the completion is caught even if the test finishes
            // inside that call.
            test.OnSystemTestFinished += (sender, e) =>
            {
                this.FirmwareInfo = this.splash.FirmwareInfo;//Se lo pasamos a la fachada, para poder mostrar la información de firmware en cualquier pantalla
                // Rellenamos a demanda la barra de divisores de los decimales
                // igualmente ponemos las inciales de la moneda
                window.Display.SetCurrency(this.configuration.CurrencyInitials, scale.Configuration.DecimalPoint);
                window.Display.SetCapacity(this.configuration.Capacity);
                Teclado.InicialesMonedaPpal = this.configuration.CurrencyInitials;
                scale.MinimumWeight = scale.Configuration.GetMinimumWeight();
                // A disconnected scale is left enabled; a connected one is enabled only when both
                // checksum and version pass. Example: connected, checksum correct, version wrong
                // gives false.
                scale.IsEnabled = !scale.IsConnected
                                  || (test.IsCorrectChecksum && test.IsCorrectVersion);
            };
            test.ExecuteTests();        

            // Shown as soon as ExecuteTests returns, not when the test finishes; splash_OnClose
            // hides it again.
            logoPanel.Show();
        }

        void splash_OnClose(object sender, EventArgs e)
        {
            // ShowRegion hides every other listed region, so the sale screen is what remains after
            // the splash.
            this.ShowRegion(RegionType.Sale);
            this.logoPanel.Hide();
        }

        public void InitializeRegions()
        {
            // Clearing first lets this run again without duplicate-key errors from Add.
            visibleRegions.Clear();
            enabledRegions.Clear();

            // MainMenu starts visible and is the one entry never reset by HideRegions nor pushed
            // by RefreshView.
            visibleRegions.Add(RegionType.MainMenu, true);
            visibleRegions.Add(RegionType.Documents, false);
            visibleRegions.Add(RegionType.NetworkConfig, false);
            visibleRegions.Add(RegionType.Configuration, false);
            visibleRegions.Add(RegionType.SpecialOptions, false);
            visibleRegions.Add(RegionType.Sale, false);
            visibleRegions.Add(RegionType.Packing, false);
            visibleRegions.Add(RegionType.PopupPassword, false);
        }

        public void ResetScale()
        {
            /*
             * Reseteamos la peso de la báscula
             * Notas: El reset de la báscula se tiene que hacer en el mismo
             *        hilo del form (no usar async!)
             */
            ResultFunction result;

            // Runs synchronously on the caller's thread; on success the reset window opens with
            // waitNoWeight false, on failure the scale's error text is shown.
            result = this.scale.Reset(true);
            if (result.Ok) this.ShowResetWindow(false);
            else this.ShowMessagePopup(result.ErrorMessage);
        }

        public void SaveNetworkConfiguration()
        {
            // Guardar la configuracion dell COM en la báscula
            ScaleConfiguration scaleConfig = this.Scale.Configuration;
            EPELSA.ResultFunction result;

            // The scale is rewritten only when connected and its baud string differs from the
            // saved one, e.g. scale "9600" and configuration "38400"; otherwise the settings are
            // just saved, the start-up test reruns and the network region closes.
            if (this.Scale.IsConnected &&
                scaleConfig.GetBauds() != this.Configuration.Bauds)
            {
                // The application configuration is saved before the scale write, so it keeps the
                // new baud rate even when that write fails.
                scaleConfig.SetBauds(this.Configuration.Bauds);
                this.Configuration.Save();
  
                // Guardar la configuración en la báscula
                result = this.Scale.SaveConfiguration(false);
                if (result.Ok)
                {
                    // After a successful write, a successful commit closes the region and resets
                    // with a test afterwards; a failed commit shows its error and resets without a
                    // test.
                    result = Scale.CommitChangesConfiguration(true);
                    if (result.Ok)
                    {
                        this.HideRegion(RegionType.NetworkConfig);
                        this.Reset(true);
                    }
                    else
                    {
                        this.ShowMessagePopup(result.ErrorMessage);
                        this.Reset(false);
                    }
                }
                else
                {
                    // When the write fails, changes are committed with false, and the reset
                    // without a test runs only if that commit succeeds.
                    this.ShowMessagePopup(result.ErrorMessage);
                    result = Scale.CommitChangesConfiguration(false);
                    if (result.Ok)
                    {
                        this.Reset(false);
                    }
                }
            }
            else
            {
                this.Configuration.Save();
                this.ExecuteScaleTest();
                this.HideRegion(RegionType.NetworkConfig);
            }
        }

        private void Reset(bool executeTestAfterReset)
        {
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (sender, e) =>
            {
                // DoWork runs on a pool thread, so the reset window is posted to the UI dispatcher
                // at idle priority while the thread sleeps for the scale's reset duration.
                dispatcher.BeginInvoke(DispatcherPriority.SystemIdle,
                    (ThreadStart)delegate()
                    {
                        this.ShowResetWindow(false);
                    });
                System.Threading.Thread.Sleep(EPELSA.Scale.DURATION_RESET);
            };
            // RunWorkerCompleted is raised through the starting thread's synchronization context,
            // which on the UI thread lets ExecuteScaleTest touch the window.
            worker.RunWorkerCompleted += (sender, e) =>
            {
                if (executeTestAfterReset)
                {
                    ExecuteScaleTest();
                }
            };
            worker.RunWorkerAsync();
        }

        public void ShowResetWindow(bool waitNoWeight)
        {
            // Each call builds a new RegionReset and overwrites the field.
            this.regionReset = new RegionReset();
            this.regionReset.Show(window.RootPanel, this.Scale, waitNoWeight);
        }

        public void RemoveTemporalyWeightCalibration()
        {
            BackgroundWorker worker = new BackgroundWorker();

            worker.DoWork += (sender, e) =>
            {
                e.Result = this.scale.RemoveTemporalyWeightCalibration();
            };

            worker.RunWorkerCompleted += (sender, e) =>
            {
                // e.Result rethrows the worker's exception, so it is read only when there is none.
                EPELSA.ResultFunction result = e.Error == null ? e.Result as EPELSA.ResultFunction : null;
                if (e.Error != null) this.ShowMessagePopup(e.Error.Message);
                else if (result != null && !result.Ok) this.ShowMessagePopup(result.ErrorMessage);
            };

            // The reset window is shown on the calling thread before the work starts; an exception
            // or a non-OK result becomes a popup, while a null result shows nothing.
            this.ShowResetWindow(false);
            worker.RunWorkerAsync();
        }

        public void ShowMessagePopup(string caption)
        {
            // Posted rather than invoked, so it may be called from any thread and returns before
            // the popup appears; popups at equal priority run in posting order.
            dispatcher.BeginInvoke(DispatcherPriority.Normal,
                (ThreadStart)delegate()
                {
                    window.ShowMessagePopup(caption);
                });
        }

        public void ShowError(string message)
        {
            RegionErrorMessage errorRegion = new RegionErrorMessage();
            errorRegion.Show(window.RootPanel, message);
        }

        private void HideRegions()
        {
            // MainMenu is left as it is; every other region goes invisible.
            visibleRegions[RegionType.Documents] = false;
            visibleRegions[RegionType.NetworkConfig] = false;
            visibleRegions[RegionType.Configuration] = false;
            visibleRegions[RegionType.SpecialOptions] = false;
            visibleRegions[RegionType.Sale] = false;
            visibleRegions[RegionType.Packing] = false;
            visibleRegions[RegionType.PopupPassword] = false;

        }

        public void ShowRegion(RegionType region)
        {
            //Mostramos la region pedida y ocultamos las demás
            this.HideRegions();
            // After HideRegions, the requested region is the only one besides MainMenu left
            // visible.
            visibleRegions[region] = true;
            this.RefreshView();
        }

        public void HideRegion(RegionType region)
        {
            visibleRegions[region] = false;
            this.RefreshView();
            window.RegionMainMenu.ClearSelection(); 
        }
        
        /*
         * Sincroniza el estado de visibilidad de las regiones con cad control
         */
        public void RefreshView()
        {
            // Reads each entry by key, so all seven regions must be registered; MainMenu is not
            // pushed to the window here.
            window.RegionConfiguration.IsRegionVisible = visibleRegions[RegionType.Configuration];
            window.RegionPassword.IsRegionVisible = visibleRegions[RegionType.PopupPassword];
            window.RegionDocuments.IsRegionVisible = visibleRegions[RegionType.Documents];
            window.RegionNetwork.IsRegionVisible = visibleRegions[RegionType.NetworkConfig];
            window.RegionSpecialOptions.IsRegionVisible = visibleRegions[RegionType.SpecialOptions];
            window.RegionSale.IsRegionVisible = visibleRegions[RegionType.Sale];
            window.RegionPacking.IsRegionVisible = visibleRegions[RegionType.Packing];
        }
        
        public bool IsRegionVisible(RegionType region)
        {
            // Throws KeyNotFoundException for a region not registered in InitializeRegions.
            return visibleRegions[region];
        }

        public Document LoadSale(Seller seller)
        {
            Document document = this.ModelSale.LoadDocument(seller);
            // A null document from the model is returned as is; otherwise its currency format
            // comes from the configuration and the scale's decimal point.
            if (document != null)
            {
                document.SetCurrency(configuration.CurrencyInitials, configuration.CurrencyInitialsBefore,
                    this.Scale.Configuration.DecimalPoint);
            }
            return document;
        }

        public event EventHandler<SaleFinishedEventArgs> SaleFinished;

        public void DoSaleAsync(Seller seller)
        {
            window.SetEnabled(false);
            // The handler is attached just before DoSale and removes itself on completion, so each
            // call gets one completion; the window stays disabled until then.
            this.ModelSale.SaleActionCompleted += this.ModelSale_SaleCompleted;
            this.ModelSale.DoSale(seller);
        }

        void ModelSale_SaleCompleted(object sender, SaleActionCompletedEventArgs e)
        {
            try
            {
                // Unsubscribing first keeps a later sale or label action from running this handler
                // again.
                this.ModelSale.SaleActionCompleted -= this.ModelSale_SaleCompleted;
                if (!e.SaleActionResult.IsOk) this.ShowMessagePopup(e.SaleActionResult.Message);
                Document newDocument = this.ModelSale.ModelDocument.CurrentDocument;
                if (newDocument != null)
                {
                    newDocument.SetCurrency(configuration.CurrencyInitials, configuration.CurrencyInitialsBefore,
                                            this.Scale.Configuration.DecimalPoint);
                }
                // SaleFinished is posted even on failure, after any error popup, carrying the
                // model's current document or null.
                this.SendSaleFinished(e.SaleActionResult.IsOk, newDocument);
            }
            finally
            {
                // The window is re-enabled even if building the result throws.
                window.SetEnabled(true);
            }
        }

        public void DoLabelAsync(Seller seller)
        {
            window.SetEnabled(false);
            this.ModelSale.SaleActionCompleted += this.ModelSale_DoLabelCompleted;
            this.ModelSale.DoLabel(seller);
        }

        void ModelSale_DoLabelCompleted(object sender, SaleActionCompletedEventArgs e)
        {
            try
            {
                this.ModelSale.SaleActionCompleted -= this.ModelSale_DoLabelCompleted;
                // Failure with a message only shows the popup and raises no SaleFinished; success,
                // or failure with an empty message, raises SaleFinished with no document. Example:
                // IsOk false and Message "" gives SaleFinished(false, null).
                if (!e.SaleActionResult.IsOk 
                    && !string.IsNullOrEmpty(e.SaleActionResult.Message)) this.ShowMessagePopup(e.SaleActionResult.Message);
                else this.SendSaleFinished(e.SaleActionResult.IsOk, null);
            }
            finally
            {
                window.SetEnabled(true);
            }
        }

        public void ShowTecladoAlfabetico(bool value)
        {
            window.ShowTecladoAlfabetico(value);
        }

        public void AssignItem(Item item)
        {
            ResultFunction result = this.ModelSale.AssignItem(item);
            if (!result.Ok) this.ShowMessagePopup(result.ErrorMessage);
        }

        public bool DoTotal()
        {
            // The current document is shown whether or not the total succeeded.
            bool result = this.ModelSale.DoTotal();

            window.RegionSale.ShowDocument(this.ModelSale.ModelDocument.CurrentDocument);

            return result;
        }

        public void SelectDisplayPart(DisplayPart part)
        {
            // Selecting one part does not clear the others here; only None resets all three.
            switch (part)
            {
                case DisplayPart.Price:
                    window.Display.IsPriceSelected = true;
                    break;
                case DisplayPart.Description:
                    window.Display.IsDescriptionSelected = true;
                    break;
                case DisplayPart.Weight:
                    window.Display.IsWeightSelected = true;
                    break;
                case DisplayPart.None:
                    window.Display.IsPriceSelected = false;
                    window.Display.IsWeightSelected = false;
                    window.Display.IsDescriptionSelected = false;
                    break;
            }
        }

        public void DoTareAsync()
        {
            BackgroundWorker worker = new BackgroundWorker();
            window.SetEnabled(false);
            worker.DoWork += (sender, e) =>
            {
                e.Result = this.Scale.Tare();
            };

            worker.RunWorkerCompleted += (sender, e) =>
            {
                // Re-enabled before the result is examined; a null result without an exception
                // shows nothing.
                window.SetEnabled(true);
                TareResult result = e.Error == null ? e.Result as TareResult : null;
                if (e.Error == null && result != null)
                {
                    if (!result.Ok) this.ShowMessagePopup(result.ErrorMessage);
                }
                else if (e.Error != null) this.ShowMessagePopup(e.Error.Message);
            };

            worker.RunWorkerAsync();
        }

        public void DoZeroAsync()
        {
            BackgroundWorker worker = new BackgroundWorker();
            window.SetEnabled(false);
            worker.DoWork += (sender, e) =>
            {
                e.Result = this.Scale.DoZero();
            };
            worker.RunWorkerCompleted += (sender, e) =>
            {
                window.SetEnabled(true);
                // A null or wrongly typed result is replaced by a new failed ResultFunction, so
                // without an exception that case still shows a popup with its ErrorMessage.
                ResultFunction result = e.Error == null ? e.Result as ResultFunction : null;
                if (result == null)
                {
                    result = new ResultFunction();
                    result.Ok = false;
                    result.Error = EPELSA.TypeScaleError.None;
                }
                if (e.Error == null)
                {
                    if (!result.Ok) this.ShowMessagePopup(result.ErrorMessage);
                }
                else if (e.Error != null) this.ShowMessagePopup(e.Error.Message);
            };

            worker.RunWorkerAsync();
        }

        #endregion Functions

        public void TestNetworkServer(string serverName)
        {
            // The connection test runs on a thread-pool thread, so the call returns at once and
            // the outcome arrives through TestServerConectionCompleted.
            ThreadPool.QueueUserWorkItem(new WaitCallback(DoTestNetworkServer), serverName);
        }

        private void DoTestNetworkServer(object state)
        {
            string serverName = (string)state;
            ModelTestConexionSQL modelTestConexion = new ModelTestConexionSQL();
            // The login user and password come from the ScaleUser and ScalePassword app settings.
            TipoErrorSQL result = modelTestConexion.TestServerConnection(serverName, ConfigurationManager.AppSettings["ScaleUser"], ConfigurationManager.AppSettings["ScalePassword"]);
            // Connection and login failures get their own localized messages; any other
            // non-success value falls to the generic one.
            if (result != TipoErrorSQL.SinError)
            {
                switch (result)
                {
                    case TipoErrorSQL.ErrorConexion:
                        this.ShowMessagePopup(Strings.Get("sServerNotFound"));
                        break;
                    case TipoErrorSQL.ErrorIdentificacionBaseDatos:
                        this.ShowMessagePopup(Strings.Get("sLoginFailed"));
                        break;
                    default:
                        this.ShowMessagePopup(Strings.Get("sNoSeHaPodidoConectarConServidor"));
                        break;
                }
            }
            // The completion event is raised for every outcome, with true only for SinError.
            this.SendTestServerConnectionCompleted(result == TipoErrorSQL.SinError);
        }

        public event EventHandler<EPELSA.TestLocalConnectionCompletedEventArgs> TestServerConectionCompleted;

        private void SendTestServerConnectionCompleted(bool ok)
        {
            dispatcher.BeginInvoke(DispatcherPriority.Normal,
                (ThreadStart)delegate()
                {
                    // The subscriber check runs on the dispatcher thread when the post executes,
                    // not when it is queued.
                    if (this.TestServerConectionCompleted != null) this.TestServerConectionCompleted(this, new EPELSA.TestLocalConnectionCompletedEventArgs(ok));
                }
            );
        }

        private void SendSaleFinished(bool ok, Document document)
        {
            dispatcher.BeginInvoke(DispatcherPriority.Normal,
                (ThreadStart)delegate()
                {
                    if (this.SaleFinished != null) this.SaleFinished(this, new SaleFinishedEventArgs(ok, document));
                }
            );
        }
    }

    /// <summary>
    /// Status entries for the flag bars: a connection entry listed from construction and a printer
    /// entry listed only while an error is shown. Both are non-selectable, and ShowPrinterError and
    /// SetOnLine add an entry only when its id is absent, so neither appears twice.
    /// </summary>
    public class FlagsCommands : ListaComandos
    {
        public const int CMD_PRINTER        = 1;
        public const int CMD_CONNECTION     = 2;

        Comando cmdPrinter;
        Comando cmdConnection;

        public FlagsCommands()
        {
            cmdConnection = new Comando(CMD_CONNECTION, "OnLine", "Img_OnLine");
            cmdConnection.CanSelectItem = false;
            // Created up front and reused, so repeated errors update one entry instead of adding
            // new ones.
            cmdPrinter = new Comando(CMD_PRINTER, "Out of paper", "Img_OutOfPaper");
            cmdPrinter.CanSelectItem = false;

            this.Add(cmdConnection);
        }

        public void ShowPrinterError(bool isOutOfPaper)
        {
            // The title changes even when the entry is already listed; it is added only when
            // absent.
            cmdPrinter.Titulo = isOutOfPaper ? "Out of paper" : "Printer OffLine";
            if (this.GetComandoByID(CMD_PRINTER) == null) this.Add(cmdPrinter);
        }

        public void HidePrinterError()
        {
            this.RemoveComandoById(CMD_PRINTER);
        }

        public void HideServerConnection()
        {
            this.RemoveComandoById(CMD_CONNECTION);
        }

        public void SetOnLine(bool value)
        {
            // Re-adds the connection entry if HideServerConnection removed it, then switches title
            // and image resource key.
            if (this.GetComandoByID(CMD_CONNECTION) == null) this.Add(cmdConnection);
            if (value)
            {
                cmdConnection.Titulo = "OnLine";
                cmdConnection.NombreImagen = "Img_OnLine";
            }
            else
            {
                cmdConnection.Titulo = "OffLine";
                cmdConnection.NombreImagen = "Img_OffLine";
            }
        }
    }
}
