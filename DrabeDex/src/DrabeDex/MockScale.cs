/*
 * Simulates a weighing scale behind the IScale interface, keeping the item, price, weight or
 * units, tare and price sign in private fields instead of talking to hardware. Commands such as
 * SetItem, Tare and ChangePriceSign only change those fields. A DispatcherTimer started in the
 * constructor turns them every 250 ms into a DisplayInfo that is raised through Refresh, and also
 * through StateChanged when IsStateChanged sees a difference. SaleAsync runs Sale on a pool
 * thread, which validates the fields, writes a transaction through TransactionService, resets the
 * item and posts SaleCompleted to the dispatcher captured at construction. Most commands return
 * Comunicacion_Desactivada when IsEnabled is false.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Threading;
using EPELSA;

namespace DrabeDex
{
    /// <summary>
    /// Clase MockScale que representa una báscula simulada para la aplicación.
    /// Implementa la interfaz IScale.
    /// </summary>
    public class MockScale : EPELSA.IScale
    {
        #region Campos privados

        // Estado actual de la báscula
        private int currentPrecio;              // Precio actual
        private string currentDescripcion = "";  // Descripción de la transacción actual
        /// <summary>
        /// -1 marks that no item is loaded; ClearDisplay and a sale without IsItemFixed put it back
        /// to -1.
        /// </summary>
        private int currentIdItem = -1;         // ID del elemento
        /// <summary>
        /// Weight in whole grams; timer_Tick and Sale divide it by 1000 to get kilograms.
        /// </summary>
        private int currentPeso;               // Peso actual
        private int currentUnits;              // Unidades
        private SaleType currentTipoVenta;     // Tipo de venta actual
        private bool isFixedTare;              // Si la tara es fija
        private bool isNumericTare;            // Si la tara es numérica
        /// <summary>
        /// Tare in grams; the parameterless Tare always uses 200.
        /// </summary>
        private int tare;                      // Valor de la tara
        /// <summary>
        /// While set, SetItem forces the price negative; ChangePriceSign toggles it, while
        /// ChangeSaleType and a sale without IsItemFixed clear it.
        /// </summary>
        private bool isNegativePrice;          // Si el precio es negativo
        private bool isCurrentPrice100g;       // Si el precio actual es por 100g
        /// <summary>
        /// Shown as the HayAccionEnProgreso flag; DoZero sets it and ClearDisplay clears it.
        /// </summary>
        private bool isInProgress;             // Si hay una operación en progreso
        /// <summary>
        /// While set, SetItem keeps the current price; Sale and ClearDisplay reset it to false, as
        /// they do areUnitsFixed.
        /// </summary>
        private bool isPriceFixed;             // Si el precio está fijado
        private bool areUnitsFixed;            // Si las unidades están fijadas
        /// <summary>
        /// Captured on the constructing thread so SendSaleCompleted can raise SaleCompleted there
        /// even though Sale runs on a pool thread.
        /// </summary>
        private Dispatcher dispatcher = Dispatcher.CurrentDispatcher;

        // Configuración de la báscula
        private DisplayInfo currentDisplayInfo;  // Información actual del display
        /// <summary>
        /// Only stored through AutoRefreshEnabled; the timer ticks whatever its value.
        /// </summary>
        private bool autoRefreshEnabled;         // Si la actualización automática está habilitada
        private DispatcherTimer timer;           // Temporizador para actualizar el estado
        private bool isModoPacking;              // Si está en modo packing

        // Modo de resolución
        private bool isModoAltaResolucion;      // Si está en modo de alta resolución
        #endregion

        #region Eventos

        // Evento que se dispara cuando se refrescan los datos
        public event System.EventHandler<RefreshEventArgs> Refresh;
        // Evento que se dispara cuando cambia el estado
        public event System.EventHandler<RefreshEventArgs> StateChanged;
        // Evento que se dispara al completar la inicialización
        public event EventHandler<InitializationCompletedEventArgs> InitializationCompleted;
        // Evento que se dispara al completar una venta
        public event EventHandler<SaleCompletedEventArgs> SaleCompleted;

        #endregion

        #region Constructor y propiedades

        /// <summary>
        /// The timer and the captured dispatcher both belong to the calling thread, so ticks only
        /// arrive while that thread runs a WPF dispatcher loop; the timer starts at once, before
        /// Initialize is called.
        /// </summary>
        public MockScale()
        {         
            // Inicializa la configuración de la báscula
            Configuration = new ScaleConfiguration();
            // Configura la posición del punto decimal
            Configuration.DecimalPoint = 2;
            // Configura la limpieza después de la venta
            Configuration.ClearAfterSell = 1;
            // Habilita la báscula y marca la conexión como activa
            IsEnabled = true;
            // IsConnected is set only here, so the mock always reports a connection.
            IsConnected = true;

            // Inicializa el temporizador para simular actualizaciones
            timer = new DispatcherTimer();
            // 250 ms gives four Refresh events per second.
            timer.Interval = new TimeSpan(0, 0, 0, 0, 250); // Cada 250 ms
            timer.Tick += new EventHandler(timer_Tick);
            timer.Start();
        }

        /// <summary>
        /// Passes through the reset duration of the Scale class, so callers get the same value from
        /// either implementation.
        /// </summary>
        public int DURATION_RESET
        {
            get
            {
                return EPELSA.Scale.DURATION_RESET;
            }
        }

        public bool IsEnabled
        {
            get;
            set;
        }

        /// <summary>
        /// Set by SendAuthorizedId on a matching password and cleared by CancelAuthorizedState and
        /// Reset.
        /// </summary>
        public bool IsAuthorizedState
        {
            get;
            set;
        }

        public EPELSA.ScaleConfiguration Configuration
        {
            get;
            private set;
        }

        /// <summary>
        /// Holds the flags of the last DisplayInfo passed to SendRefresh; Initialize replaces it
        /// with an empty set first.
        /// </summary>
        public EPELSA.DisplayFlags State
        {
            get;
            private set;
        }

        /// <summary>
        /// When true, Sale keeps the description, price, units, id and sale type loaded for the
        /// next sale instead of clearing them.
        /// </summary>
        public bool IsItemFixed
        {
            get;
            set;
        }

        public bool IsConnected
        {
            get;
            private set;
        }

        /// <summary>
        /// Builds a new ItemScale from the fields on each read, so changes made to the returned
        /// object do not reach the scale's fields.
        /// </summary>
        public ItemScale CurrentItem
        {
            get
            {
                return new ItemScale
                {
                    Description = this.currentDescripcion,
                    IsPrice100g = this.isCurrentPrice100g,
                    Price = this.currentPrecio,
                    Units = this.currentUnits,
                    SaleType = this.currentTipoVenta,
                    IdItem = this.currentIdItem
                };
            }
        }

        /// <summary>
        /// Minimum weight in grams that Sale checks for weighed items; zero or less turns the check
        /// off.
        /// </summary>
        public int MinimumWeight
        {
            get;
            set;
        } 

        /// <summary>
        /// Propiedad que obtiene o configura el modo de embalaje.
        /// </summary>
        public bool IsModoPacking
        {
            get
            {
                return isModoPacking;
            }
            // A real change of mode clears the item and the display, so each switch starts from an
            // empty scale.
            set
            {
                // Solo realiza acciones si el valor cambia
                if (isModoPacking != value)
                {
                    // Actualiza el estado
                    isModoPacking = value;

                    // Limpia el ítem actual si existe
                    if (CurrentItem != null)
                        CurrentItem.Clear();

                    // Limpia la visualización
                    ClearDisplay();
                }
            }
        }

        #endregion

        #region Métodos públicos

        /// <summary>
        /// Resets State, fills Configuration through LoadConfiguration and raises
        /// InitializationCompleted synchronously on the calling thread with a result whose Ok is
        /// true, whatever LoadConfiguration returns.
        /// </summary>
        public void Initialize(int port, int velocity)
        {
            ResultFunction result = new ResultFunction();
            result.Ok = true;

            State = new EPELSA.DisplayFlags();
            LoadConfiguration();

            if (InitializationCompleted != null)
            {
                InitializationCompleted(this, new EPELSA.InitializationCompletedEventArgs(result));
            }
        }

        /// <summary>
        /// Returns fixed firmware and access data; no state is read or changed.
        /// </summary>
        public EPELSA.FirmwareInfo GetFirmwareInfo()
        {
            return new FirmwareInfo
            {
                FirmwareVersion = "BPTC-SPEN000000-0.11",
                FirmwareDate = new DateTime(2010, 10, 5, 20, 31, 0),
                LastAccessPassword = "0001972",
                LastAccessDate = new DateTime(2010, 10, 5, 20, 31, 0),
                AccessCount = 5
            };
        }

        /// <summary>
        /// Compares the password with a fixed literal; a match sets IsAuthorizedState and fills
        /// RandomKey with a fixed value, anything else returns Clave_Incorrecta.
        /// </summary>
        public EPELSA.PasswordResult SendAuthorizedId(string password)
        {
            EPELSA.PasswordResult result = new PasswordResult();

            if (!IsEnabled)
            {
                result.Ok = false;
                result.Error = EPELSA.TypeScaleError.Comunicacion_Desactivada;
                return result;
            }

            if (password == "111")
            {
                result.Ok = true;
                result.IsValidPassword = true;
                result.RandomKey = "4455";

                IsAuthorizedState = true;
            }
            else
            {
                result.Ok = false;
                result.Error = EPELSA.TypeScaleError.Clave_Incorrecta;
                result.IsValidPassword = false;
            }

            return result;
        }

        /// <summary>
        /// Checks the key against the same fixed literal as SendAuthorizedId but leaves
        /// IsAuthorizedState unchanged.
        /// </summary>
        public EPELSA.PasswordResult SendAuthorizedKey(string key)
        {
            EPELSA.PasswordResult result = new PasswordResult();

            if (!IsEnabled)
            {
                result.Ok = false;
                result.Error = EPELSA.TypeScaleError.Comunicacion_Desactivada;
                return result;
            }

            if (key == "111")
            {
                result.Ok = true;
                result.IsValidKey = true;
            }
            else
            {
                result.Ok = false;
                result.Error = EPELSA.TypeScaleError.Clave_Errónea;
                result.IsValidKey = false;
            }

            return result;
        }

        public EPELSA.ResultFunction CancelAuthorizedState()
        {
            EPELSA.ResultFunction result = new EPELSA.ResultFunction();

            if (!IsEnabled)
            {
                result.Ok = false;
                result.Error = EPELSA.TypeScaleError.Comunicacion_Desactivada;
                return result;
            }

            IsAuthorizedState = false;
            return result;
        }

        public void Dispose()
        {
            timer.Stop();
        }

        
        /// <summary>
        /// Both kinds of reset only drop authorized mode; the item and tare fields stay as they
        /// are.
        /// </summary>
        public EPELSA.ResultFunction Reset(bool isResetHW)
        {
            EPELSA.ResultFunction result = new EPELSA.ResultFunction();

            if (!IsEnabled)
            {
                result.Ok = false;
                result.Error = EPELSA.TypeScaleError.Comunicacion_Desactivada;
                return result;
            }

            IsAuthorizedState = false;
            result.Ok = true;
            return result;
        }

        /// <summary>
        /// Resets the item, price, weight, units, tare and progress fields to their empty values
        /// and raises StateChanged directly with a fresh DisplayInfo, without waiting for the next
        /// tick.
        /// </summary>
        public EPELSA.ResultFunction ClearDisplay()
        {
            EPELSA.ResultFunction result = new EPELSA.ResultFunction();

            if (!IsEnabled)
            {
                result.Ok = false;
                result.Error = EPELSA.TypeScaleError.Comunicacion_Desactivada;
                return result;
            }

            currentDescripcion = "";
            currentPrecio = 0;
            currentPeso = 0;
            currentUnits = 0;
            currentIdItem = -1;
            currentTipoVenta = SaleType.Weighed;
            isPriceFixed = false;
            areUnitsFixed = false;
            // isNegativePrice is not touched here, so a negative sign chosen before ClearDisplay
            // still applies to the next SetItem.
            IsItemFixed = false;

            isNumericTare = false;
            isFixedTare = false;
            tare = 0;
            isInProgress = false;

            EPELSA.DisplayInfo displayInfo = new DisplayInfo();
            displayInfo.Flags.IsProductoNoPesado = false;
            displayInfo.Flags.IsTaraNumerica = false;

            SendStateChanged(displayInfo);


            result.Ok = true;
            return result;
        }

        /// <summary>
        /// Works as a three-step tare key with a fixed 200 g tare: starting from no tare, the first
        /// call sets 200 g, the second finds 200 and also marks it fixed, and the third clears it
        /// and returns a zero tare.
        /// </summary>
        public EPELSA.TareResult Tare()
        {
            TareResult result = new TareResult();

            if (!IsEnabled)
            {
                result.Ok = false;
                result.Error = EPELSA.TypeScaleError.Comunicacion_Desactivada;
                return result;
            }

            if (isFixedTare)
            {
                isFixedTare = false;
                tare = 0;
                return new TareResult(0M);
            }

            if (tare == 200)
            {
                isFixedTare = true;
            }

            tare = 200;
            // A push-button tare replaces any numeric tare.
            isNumericTare = false;
            return new TareResult(tare);
        }

        /// <summary>
        /// Sets a typed tare in grams. It fails with Tara_Ya_Existe only while a push-button tare
        /// is set; an existing numeric tare is simply replaced. Passing isAutomatic as false makes
        /// the tare fixed.
        /// </summary>
        public EPELSA.TareResult Tare(int tare, bool isAutomatic)
        {
            TareResult result = new TareResult();

            if (!IsEnabled)
            {
                result.Ok = false;
                result.Error = EPELSA.TypeScaleError.Comunicacion_Desactivada;
                return result;
            }

            if (this.tare > 0 && !this.isNumericTare)
            {
                result = new TareResult();
                result.Ok = false;
                result.Error = EPELSA.TypeScaleError.Tara_Ya_Existe;
            }
            else
            {
                isFixedTare = !isAutomatic;
                this.tare = tare;
                this.isNumericTare = true;

                result.Ok = true;
                result.IsFixedTare = !isAutomatic;
                result.IsNumericTare = true;
                result.ExistsTare = true;
            }

            return result;
        }

        /// <summary>
        /// A caller asking to remove a numeric tare always succeeds; otherwise only a push-button
        /// tare can be cleared, and only with weight at most 0.1. Because currentPeso is a whole
        /// number of grams, that comparison passes only when it is 0 or less.
        /// </summary>
        public EPELSA.TareResult RemoveTare(bool isNumericTare)
        {
            TareResult result = new TareResult();

            if (!IsEnabled)
            {
                result.Ok = false;
                result.Error = EPELSA.TypeScaleError.Comunicacion_Desactivada;
                return result;
            }

            if (isNumericTare || ((currentPeso <= 0.1M && tare != 0 && !this.isNumericTare)))
            {
                tare = 0;
                isFixedTare = false;
                this.isNumericTare = false;
                result = new TareResult(tare);
            }
            else
            {
                // The error is chosen in order: no tare, then a numeric tare, then weight still on
                // the plate.
                result = new TareResult();
                result.Ok = false;

                if (tare == 0)
                {
                    result.Error = EPELSA.TypeScaleError.No_Se_Puede_Quitar_Tara_No_Existe;
                }
                else if (this.isNumericTare)
                {
                    result.Error = EPELSA.TypeScaleError.Tara_Fija;
                }
                else if (currentPeso > 0.1M)
                {
                    result.Error = EPELSA.TypeScaleError.No_Se_Puede_Quitar_Tara_Peso_Mayor_0;
                }
            }

            return result;
        }

        /// <summary>
        /// Reports success without touching currentPrecio.
        /// </summary>
        public EPELSA.ResultFunction RemovePrice()
        {
            EPELSA.ResultFunction result = new EPELSA.ResultFunction();

            if (!IsEnabled)
            {
                result.Ok = false;
                result.Error = EPELSA.TypeScaleError.Comunicacion_Desactivada;
                return result;
            }

            result.Ok = true;
            return result;
        }

        /// <summary>
        /// Fills Configuration with fixed values. Only the baud rate comes from the stored
        /// settings, and it falls back to 115200 when they hold none.
        /// </summary>
        public EPELSA.ResultFunction LoadConfiguration()
        {
            EPELSA.ResultFunction result = new EPELSA.ResultFunction();

            if (!IsEnabled)
            {
                result.Ok = false;
                result.Error = EPELSA.TypeScaleError.Comunicacion_Desactivada;
                return result;
            }

            Configuration.DecimalPoint = 2;
            Configuration.CurrencyPosition = 0;

            // A separate settings object, distinct from the Configuration property; only its Bauds
            // value is used.
            Configuration config = new Configuration();
            config.Load();
            Configuration.SetBauds(string.IsNullOrEmpty(config.Bauds) ? "115200" : config.Bauds);

            Configuration.IPAdress = 0xffffffff;
            Configuration.CellGain = 0;
            Configuration.Capacity = 1;
            Configuration.Model = 0;
            Configuration.InitialZero = 10;
            Configuration.KeyZero = 10;
            Configuration.DivsZFollow = 14;
            Configuration.TimeZeroFollow = 40;
            Configuration.DivsStability = 20;
            Configuration.SpecIndicOffOn = 0;
            Configuration.BeepWhenSelling = 1;
            Configuration.ClearAfterSell = 1;
            Configuration.ModeSold = 1;
            Configuration.MACAdress = "000000000000";

            result.Ok = true;
            return result;
        }

        /// <summary>
        /// Loads an item into the simulated display. A weighed item always gets a fixed simulated
        /// weight of 2324 g and zero units; any other sale type takes the given units and zero
        /// weight. Neither is changed while areUnitsFixed is set, and the price is kept while
        /// isPriceFixed is set. The description and sale type are replaced in every case.
        /// </summary>
        public EPELSA.ResultFunction SetItem(int idItem, EPELSA.SaleType tipoVentaArticulo, int price, bool isPrice100g, int units, String description)
        {
            EPELSA.ResultFunction result = new EPELSA.ResultFunction();

            if (!IsEnabled)
            {
                result.Ok = false;
                result.Error = EPELSA.TypeScaleError.Comunicacion_Desactivada;
                return result;
            }

            result.Ok = true;

            if (!isPriceFixed)
            {
                this.currentPrecio = price;
            }

            this.isCurrentPrice100g = isPrice100g;
            this.currentIdItem = idItem;

            if (!areUnitsFixed)
            {
                if (tipoVentaArticulo == SaleType.Weighed)
                {
                    this.currentPeso = 2324;
                    this.currentUnits = 0;
                }
                else
                {
                    this.currentUnits = units;
                    this.currentPeso = 0;
                }
            }

            // Keeps the sign chosen by ChangePriceSign: with isNegativePrice set, a price of 150
            // is stored as -150, and -150 stays -150.
            if (isNegativePrice)
            {
                this.currentPrecio = Math.Abs(this.currentPrecio) * -1;
            }

            this.currentDescripcion = description;
            this.currentTipoVenta = tipoVentaArticulo;
            return result;
        }

        /// <summary>
        /// Stores the price, then reapplies the current item through SetItem, which also reloads
        /// the simulated weight for a weighed item. For a weighed item the weight is passed as the
        /// units argument, which SetItem ignores for that sale type.
        /// </summary>
        public EPELSA.ResultFunction SetPrice(int price)
        {
            EPELSA.ResultFunction result = new EPELSA.ResultFunction();

            if (!IsEnabled)
            {
                result.Ok = false;
                result.Error = EPELSA.TypeScaleError.Comunicacion_Desactivada;
                return result;
            }

            this.currentPrecio = price;
            int valor = this.currentTipoVenta == SaleType.Weighed ? currentPeso : currentUnits;
            return SetItem(currentIdItem, currentTipoVenta, price, this.isCurrentPrice100g, valor, this.currentDescripcion);
        }

        /// <summary>
        /// Always switches the item to NoWeighed, so setting units on a weighed item turns it into
        /// a unit sale with zero weight unless areUnitsFixed is set.
        /// </summary>
        public EPELSA.ResultFunction SetUnits(int units)
        {
            EPELSA.ResultFunction result = new EPELSA.ResultFunction();

            if (!IsEnabled)
            {
                result.Ok = false;
                result.Error = EPELSA.TypeScaleError.Comunicacion_Desactivada;
                return result;
            }

            this.currentUnits = units;
            return SetItem(currentIdItem, EPELSA.SaleType.NoWeighed, currentPrecio, isCurrentPrice100g, units, this.currentDescripcion);
        }

        /// <summary>
        /// Toggles between a weighed and a unit sale and drops any negative sign; a unit sale
        /// starts at one unit. The weight or units of the previous type are left in place.
        /// </summary>
        public EPELSA.ResultFunction ChangeSaleType()
        {
            EPELSA.ResultFunction result = new EPELSA.ResultFunction();

            if (!IsEnabled)
            {
                result.Ok = false;
                result.Error = EPELSA.TypeScaleError.Comunicacion_Desactivada;
                return result;
            }
               
            switch (currentTipoVenta)
	        {
                case EPELSA.SaleType.NoWeighed:
                case EPELSA.SaleType.NotWeighedWeight:
                    this.currentTipoVenta = SaleType.Weighed;
                    this.currentPrecio = Math.Abs(currentPrecio);
                    this.isNegativePrice = false;
                    break;
                case EPELSA.SaleType.Weighed:
                    this.currentTipoVenta = SaleType.NoWeighed;
                    this.currentUnits = 1;
                    this.currentPrecio = Math.Abs(currentPrecio);
                    this.isNegativePrice = false;
                    break;
		        // Any other sale type is left as it is.
		        default:
                    break;
	        }

            return result;
        }

        /// <summary>
        /// Flips the sign flag and applies it to the current price: 150 becomes -150, and a second
        /// call brings it back to 150.
        /// </summary>
        public EPELSA.ResultFunction ChangePriceSign()
        {
            EPELSA.ResultFunction result = new EPELSA.ResultFunction();

            if (!IsEnabled)
            {
                result.Ok = false;
                result.Error = EPELSA.TypeScaleError.Comunicacion_Desactivada;
                return result;
            }

            result.Ok = true;

            isNegativePrice = !isNegativePrice;

            currentPrecio = isNegativePrice ? Math.Abs(currentPrecio) * -1 : Math.Abs(currentPrecio);

            return result;
        }

        /// <summary>
        /// Stores the mode and runs timer_Tick at once, so Refresh reflects it without waiting for
        /// the timer; in this mode the display shows fixed weight, price and import values instead
        /// of the item's.
        /// </summary>
        public EPELSA.ResultFunction ActivateHightResolution(bool activate, bool doChangeNextReset)
        {
            EPELSA.ResultFunction result = new EPELSA.ResultFunction();

            if (!IsEnabled)
            {
                result.Ok = false;
                result.Error = EPELSA.TypeScaleError.Comunicacion_Desactivada;
                return result;
            }

            this.isModoAltaResolucion = activate;
            timer_Tick(this, new EventArgs());
            result.Ok = true;

            return result;
        }

        /// <summary>
        /// Only marks an action in progress for the HayAccionEnProgreso flag; weight and tare stay
        /// as they are until ClearDisplay clears the flag.
        /// </summary>
        public EPELSA.ResultFunction DoZero()
        {
            EPELSA.ResultFunction result = new EPELSA.ResultFunction();

            if (!IsEnabled)
            {
                result.Ok = false;
                result.Error = EPELSA.TypeScaleError.Comunicacion_Desactivada;
                return result;
            }

            isInProgress = true;
            result.Ok = true;
            return result;
        }

        /// <summary>
        /// Returns a fixed set of totals, built as semicolon-separated text and parsed by
        /// GrandTotalResult using the current decimal point.
        /// </summary>
        public EPELSA.GrandTotalResult GetGrandTotal()
        {
            EPELSA.GrandTotalResult result = new GrandTotalResult();

            if (!IsEnabled)
            {
                result.Ok = false;
                result.Error = EPELSA.TypeScaleError.Comunicacion_Desactivada;
                return result;
            }

            StringBuilder data = new StringBuilder();
            data.Append(":+We_Tra.: 34;+NW_Tra.: 28;-We_Tra.: 2;-NW_Tra.: 3;+We_Amnt.: 12998;");
            data.Append("+NW_Amnt.: 32112;-We_Amnt.: 987;-NW_Amnt.: 1288;");
            data.Append("+Mass: 15002;-Mass: 2000;+Units: 46;-Units: 3;");
            data.Append("Start_Date:12/01/10_:11:35:01;End_Date:13/02/10_:23:05:54;");

            result.ParseDataGrandTotal(data.ToString(), Configuration.DecimalPoint);
            return result;
        }

        public EPELSA.ResultFunction RemoveGrandTotal()
        {
            EPELSA.ResultFunction result = new EPELSA.ResultFunction();

            if (!IsEnabled)
            {
                result.Ok = false;
                result.Error = EPELSA.TypeScaleError.Comunicacion_Desactivada;
                return result;
            }

            result.Ok = true;
            return result;
        }

        /// <summary>
        /// Forwards the current Configuration to the overload below.
        /// </summary>
        public EPELSA.ResultFunction SaveConfiguration(bool saveParamsAuthorizationRequiered)
        {
            return SaveConfiguration(Configuration, saveParamsAuthorizationRequiered);
        }

        /// <summary>
        /// Nothing is stored; every call on an enabled scale reports success.
        /// </summary>
        public EPELSA.ResultFunction SaveConfiguration(EPELSA.ScaleConfiguration scaleConfiguration, bool saveParamsAuthorizationRequiered)
        {
            EPELSA.ResultFunction result = new EPELSA.ResultFunction();

            if (!IsEnabled)
            {
                result.Ok = false;
                result.Error = EPELSA.TypeScaleError.Comunicacion_Desactivada;
                return result;
            }

            result.Ok = true;
            return result;
        }

        public EPELSA.ResultFunction CommitChangesConfiguration(bool commit)
        {
            EPELSA.ResultFunction result = new EPELSA.ResultFunction();

            if (!IsEnabled)
            {
                result.Ok = false;
                result.Error = EPELSA.TypeScaleError.Comunicacion_Desactivada;
                return result;
            }

            result.Ok = true;
            return result;
        }

        /// <summary>
        /// Always reports the scale as calibrated while it is enabled.
        /// </summary>
        public EPELSA.CalibrateInfo IsCalibrated()
        {
            EPELSA.CalibrateInfo result = new CalibrateInfo();

            if (!IsEnabled)
            {
                result.Ok = false;
                result.Error = EPELSA.TypeScaleError.Comunicacion_Desactivada;
                return result;
            }

            result.Ok = true;
            result.IsCalibrated = true;

            return result;
        }

        public EPELSA.ResultFunction CalibrateZero()
        {
            EPELSA.ResultFunction result = new EPELSA.ResultFunction();

            if (!IsEnabled)
            {
                result.Ok = false;
                result.Error = EPELSA.TypeScaleError.Comunicacion_Desactivada;
                return result;
            }

            result.Ok = true;
            return result;
        }

        public EPELSA.ResultFunction CalibrateWeight(int weight)
        {
            EPELSA.ResultFunction result = new EPELSA.ResultFunction();

            if (!IsEnabled)
            {
                result.Ok = false;
                result.Error = EPELSA.TypeScaleError.Comunicacion_Desactivada;
                return result;
            }

            result.Ok = true;
            return result;
        }

        public EPELSA.ResultFunction RemoveTemporalyWeightCalibration()
        {
            EPELSA.ResultFunction result = new EPELSA.ResultFunction();

            if (!IsEnabled)
            {
                result.Ok = false;
                result.Error = EPELSA.TypeScaleError.Comunicacion_Desactivada;
                return result;
            }

            result.Ok = true;
            return result;
        }

        /// <summary>
        /// Takes the result of IsCalibrated and adds a fixed calibration weight of 500; the later
        /// IsEnabled check repeats the one inside IsCalibrated.
        /// </summary>
        public EPELSA.CalibrateInfo GetCalibrateWeight()
        {
            EPELSA.CalibrateInfo result = IsCalibrated();

            if (!IsEnabled)
            {
                result.Ok = false;
                result.Error = EPELSA.TypeScaleError.Comunicacion_Desactivada;
                return result;
            }

            result.CalibrateWeight = 500M;

            return result;
        }

        /// <summary>
        /// Returns at once; the outcome arrives only through SaleCompleted, posted to the
        /// dispatcher thread.
        /// </summary>
        public void SaleAsync(int idSeller)
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(this.Sale), idSeller);
        }

        /// <summary>
        /// Runs on a pool thread and reads the same item fields that dispatcher-thread commands
        /// change. Checks run in a fixed order: server connection, enabled state, minimum weight,
        /// non-zero price, then weight or units; the first failure is posted through SaleCompleted.
        /// On success the transaction is built and inserted, then the weight is cleared and, unless
        /// IsItemFixed is set, the whole item too.
        /// </summary>
        private void Sale(object status)
        {
            int idSeller = (int)status;

            var ts = new EPELSA.TransactionService();

            bool isServerConnected = false;
            bool IsSold = false;

            try
            {
                // Any exception from the connection test counts as no connection, so the caller
                // gets ErrorComunicacionServidor and the exception does not escape the pool
                // thread.
                isServerConnected = ts.TestConnection();
            }
            catch 
            {
                isServerConnected = false;
            }

            if (!isServerConnected)
            {
                SendSaleCompleted(new EPELSA.SaleResult(EPELSA.TypeScaleError.ErrorComunicacionServidor));
                return;
            }

            EPELSA.SaleResult result = new SaleResult(new EPELSA.ResultFunction());

            if (!IsEnabled)
            {
                result.Ok = false;
                result.Error = EPELSA.TypeScaleError.Comunicacion_Desactivada;
                SendSaleCompleted(result);
                return;
            }
            // Example: with MinimumWeight 3000 and the simulated 2324 g, a weighed sale fails with
            // PesoMenorQueMinimoPesoVenta.
            if (MinimumWeight > 0 && currentPeso < MinimumWeight && currentTipoVenta == SaleType.Weighed)
            {
                result.Ok = false;
                result.Error = EPELSA.TypeScaleError.PesoMenorQueMinimoPesoVenta;
                SendSaleCompleted(result);
                return;
            }
            if (currentPrecio == 0)
            {
                result.Ok = false;
                result.Error = EPELSA.TypeScaleError.PrecioNoFijado;
                SendSaleCompleted(result);
                return;
            }
            // The units check applies only to NoWeighed; NotWeighedWeight passes with neither a
            // weight nor a units check.
            if (currentTipoVenta == SaleType.Weighed && currentPeso == 0)
            {
                result.Ok = false;
                result.Error = EPELSA.TypeScaleError.Peso_Obligatorio;
                SendSaleCompleted(result);
                return;
            }
            else if (currentTipoVenta == SaleType.NoWeighed && currentUnits == 0)
            {
                result.Ok = false;
                result.Error = EPELSA.TypeScaleError.Peso_Obligatorio;
                SendSaleCompleted(result);
                return;
            }

            result.Transaction = new Transaction();
            result.Transaction.IdItem = CurrentItem.IdItem;
            result.Transaction.IdSeller = idSeller;
            result.Transaction.Date = DateTime.Now;

            // Turns the integer price into currency by the decimal point: with DecimalPoint 2, a
            // stored 150 becomes 1.50.
            switch (Configuration.DecimalPoint)
            {
                case 0:
                    result.Transaction.Price = currentPrecio;
                    break;
                case 1:
                    result.Transaction.Price = currentPrecio * 0.1M; 
                    break;
                case 2:
                    result.Transaction.Price = currentPrecio * 0.01M; 
                    break;
            } 
            result.Transaction.Units = currentUnits;
            // Weight is kept in grams, so the simulated 2324 becomes 2.324 kg.
            result.Transaction.Weight = currentPeso * 0.001M; 
            // The tare is in grams too, so 200 is stored as 0.2 kg, as the display shows it.
            result.Transaction.Tare = tare * 0.001M;

            // Units take precedence: a non-zero unit count prices by units, otherwise the sale is
            // priced by weight. Example with DecimalPoint 2 and price 1.50: 3 units give 4.50, and
            // 2.324 kg gives 3.486, rounded away from zero to 3.49.
            if (currentUnits != 0)
            {
                result.Transaction.Import = Math.Round((result.Transaction.Price * currentUnits), Configuration.DecimalPoint, MidpointRounding.AwayFromZero);
            }
            else
            {
                result.Transaction.Import = Math.Round((result.Transaction.Price * result.Transaction.Weight), Configuration.DecimalPoint, MidpointRounding.AwayFromZero);
            }

            try
            {
                IsSold = ts.InsertTransaction(result.Transaction);
            }
            catch
            {
                IsSold = false;
            }

            // A failed or throwing insert replaces the whole result with ErrorTransactionServidor,
            // dropping the built transaction.
            if (!IsSold)
            {
                result = new SaleResult(EPELSA.TypeScaleError.ErrorTransactionServidor);
            }

            // State is reset after the insert whether it succeeded or not.
            isPriceFixed = false;
            areUnitsFixed = false;
            currentPeso = 0;

            // With IsItemFixed set, the same item stays loaded for the next sale, but its weight
            // is already zero.
            if (!IsItemFixed)
            {
                currentDescripcion = "";
                currentPrecio = 0;
                currentUnits = 0;
                currentIdItem = -1;
                currentTipoVenta = SaleType.Weighed;
                isNegativePrice = false;
            }

            // Posted through the dispatcher, so handlers run on the thread that created the scale,
            // after this method has returned.
            SendSaleCompleted(result);
        }

        public EPELSA.ResultFunction SetDateTime(DateTime dateTime)
        {
            EPELSA.ResultFunction result = new EPELSA.ResultFunction();

            if (!IsEnabled)
            {
                result.Ok = false;
                result.Error = EPELSA.TypeScaleError.Comunicacion_Desactivada;
                return result;
            }

            result.Ok = true;
            return result;
        }

        /// <summary>
        /// Reports the local clock of the machine; SetDateTime above changes nothing.
        /// </summary>
        public EPELSA.ResultDateTime GetDateTime()
        {
            EPELSA.ResultFunction result = new EPELSA.ResultFunction();
            EPELSA.ResultDateTime resultDateTime = new ResultDateTime(result);

            if (!IsEnabled)
            {
                resultDateTime.Ok = false;
                resultDateTime.Error = EPELSA.TypeScaleError.Comunicacion_Desactivada;
                return resultDateTime;
            }

            resultDateTime.Ok = true;
            resultDateTime.DateTime = DateTime.Now;

            return resultDateTime;
        }

        public EPELSA.ResultFunction DoBeep(TypeBeep typeBeep)
        {
            EPELSA.ResultFunction result = new EPELSA.ResultFunction();

            if (!IsEnabled)
            {
                result.Ok = false;
                result.Error = EPELSA.TypeScaleError.Comunicacion_Desactivada;
                return result;
            }

            result.Ok = true;
            return result;
        }

        public EPELSA.ResultFunction RemoveMemory(TypeMemoryRemove typeMemoryRemove)
        {
            EPELSA.ResultFunction result = new EPELSA.ResultFunction();

            if (!IsEnabled)
            {
                result.Ok = false;
                result.Error = EPELSA.TypeScaleError.Comunicacion_Desactivada;
                return result;
            }

            result.Ok = true;
            return result;
        }

        /// <summary>
        /// Fills the description with 17 copies of the character, so '-' gives a row of 17 dashes.
        /// </summary>
        public EPELSA.ResultFunction SetAlfanumericLine(char caracter)
        {
            EPELSA.ResultFunction result = new EPELSA.ResultFunction();

            if (!IsEnabled)
            {
                result.Ok = false;
                result.Error = EPELSA.TypeScaleError.Comunicacion_Desactivada;
                return result;
            }

            result.Ok = true;

            currentDescripcion = "";
            for (int i = 0; i < 17; i++)
            {
                currentDescripcion += caracter.ToString();
            }

            return result;
        }

        /// <summary>
        /// Replaces the description with the text as given.
        /// </summary>
        public EPELSA.ResultFunction SetAlfanumericLine(string text, bool continious)
        {
            EPELSA.ResultFunction result = new EPELSA.ResultFunction();

            if (!IsEnabled)
            {
                result.Ok = false;
                result.Error = EPELSA.TypeScaleError.Comunicacion_Desactivada;
                return result;
            }

            result.Ok = true;
            currentDescripcion = text;
            return result;
        }

        /// <summary>
        /// Only the first line is kept as the description; the second line is not stored.
        /// </summary>
        public EPELSA.ResultFunction SetAlfanumericLine(string textLine1, string textLine2)
        {
            EPELSA.ResultFunction result = new EPELSA.ResultFunction();

            if (!IsEnabled)
            {
                result.Ok = false;
                result.Error = EPELSA.TypeScaleError.Comunicacion_Desactivada;
                return result;
            }

            result.Ok = true;
            currentDescripcion = textLine1;
            return result;
        }

        public EPELSA.ResultFunction ClearAlfanumericLine()
        {
            EPELSA.ResultFunction result = new EPELSA.ResultFunction();

            if (!IsEnabled)
            {
                result.Ok = false;
                result.Error = EPELSA.TypeScaleError.Comunicacion_Desactivada;
                return result;
            }

            result.Ok = true;
            currentDescripcion = "";
            return result;
        }

        /// <summary>
        /// Reports success; nothing else happens.
        /// </summary>
        public EPELSA.ResultFunction OpenCashDrawer()
        {
            EPELSA.ResultFunction result = new EPELSA.ResultFunction();

            if (!IsEnabled)
            {
                result.Ok = false;
                result.Error = EPELSA.TypeScaleError.Comunicacion_Desactivada;
                return result;
            }

            result.Ok = true;
            return result;
        }

        #endregion

        /// <summary>
        /// Runs on the dispatcher every 250 ms, and on demand from ActivateHightResolution. Builds
        /// a fresh DisplayInfo from the fields, always raises Refresh, raises StateChanged only
        /// when IsStateChanged finds a difference from the previous info, then keeps the new info
        /// for the next comparison.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            EPELSA.DisplayInfo newDisplayInfo = new DisplayInfo();

            // A disabled scale sends only IsEnabled false and skips StateChanged; storing this
            // info makes the first enabled tick compare against it.
            if (!IsEnabled)
            {
                newDisplayInfo.IsEnabled = false;
                currentDisplayInfo = newDisplayInfo;
                SendRefresh(newDisplayInfo);
                return;
            }

            newDisplayInfo.IsInService = true;
            newDisplayInfo.Flags.HayPesoCero = currentPeso == 0M;
            // The simulation has no unstable weight; HayPesoEstable is always true on enabled
            // ticks.
            newDisplayInfo.Flags.HayPesoEstable = true;
            newDisplayInfo.Flags.HayTara = tare != 0;
            // Tare is shown in kilograms, so 200 g is shown as 0.2.
            newDisplayInfo.Tara = tare *  0.001M;
            newDisplayInfo.Flags.IsTaraFija = isFixedTare;
            newDisplayInfo.Flags.IsTaraNumerica = isNumericTare;
            newDisplayInfo.Flags.HayAccionEnProgreso = isInProgress;
            // Only NoWeighed counts as not weighed; NotWeighedWeight goes through the weight
            // branch below.
            newDisplayInfo.Flags.IsProductoNoPesado = currentTipoVenta == EPELSA.SaleType.NoWeighed;
            newDisplayInfo.Description = currentDescripcion;
            newDisplayInfo.IsItemFixed = IsItemFixed;

            
            // High resolution shows fixed values and ignores the item's price and weight.
            if (isModoAltaResolucion)
            {
                newDisplayInfo.Flags.IsModoAltaResolucion = true;
                newDisplayInfo.Weight = 2.6M;
                newDisplayInfo.Price = 260M;
                newDisplayInfo.Import = 7231;
            }
            else
            {
                newDisplayInfo.Flags.IsModoAltaResolucion = false;

                // Same scaling as in Sale: with DecimalPoint 2, 150 is shown as 1.50.
                switch (Configuration.DecimalPoint)
                {
                    case 0:
                        newDisplayInfo.Price = currentPrecio;
                        break;
                    case 1:
                        newDisplayInfo.Price = currentPrecio * 0.1M;
                        break;
                    case 2:
                        newDisplayInfo.Price = currentPrecio * 0.01M;
                        break;
                }

                if (newDisplayInfo.Flags.IsProductoNoPesado)
                {
                    newDisplayInfo.Units = currentUnits;
                    newDisplayInfo.Import = Math.Round((newDisplayInfo.Units * newDisplayInfo.Price), Configuration.DecimalPoint, MidpointRounding.AwayFromZero);
                }
                else
                {
                    // Integer division gives whole kilograms and the remainder gives grams: 2324
                    // becomes 2 + 0.324 = 2.324. With price 1.50 the import is 3.486, rounded away
                    // from zero to 3.49.
                    newDisplayInfo.Weight = (currentPeso / 1000) + ((currentPeso % 1000) * 0.001M);
                    newDisplayInfo.Import = Math.Round((newDisplayInfo.Weight * newDisplayInfo.Price), Configuration.DecimalPoint, MidpointRounding.AwayFromZero);
                }
            }

            SendRefresh(newDisplayInfo);

            // StateChanged is raised after Refresh for the same DisplayInfo.
            if (IsStateChanged(currentDisplayInfo, newDisplayInfo))
            {
                SendStateChanged(newDisplayInfo);
            }

            currentDisplayInfo = newDisplayInfo;
        }

        /// <summary>
        /// A null previous info, as on the first tick, always counts as a change. Weight and import
        /// are not compared, so a weight change alone raises no StateChanged, and stable weight
        /// counts only when it goes from false to true.
        /// </summary>
        private bool IsStateChanged(DisplayInfo oldDisplayInfo, DisplayInfo newDisplayInfo)
        {
            if (oldDisplayInfo == null)
            {
                return true;
            }

            bool IsPesoEstableChangedToTrue = !oldDisplayInfo.Flags.HayPesoEstable && newDisplayInfo.Flags.HayPesoEstable;
            bool isDescriptionChanged = oldDisplayInfo.Description != newDisplayInfo.Description;

            bool isStateChanged = (oldDisplayInfo.Flags.HayTara != newDisplayInfo.Flags.HayTara)
				|| (oldDisplayInfo.Flags.IsTaraFija != newDisplayInfo.Flags.IsTaraFija)
				|| (oldDisplayInfo.Flags.IsTaraNumerica != newDisplayInfo.Flags.IsTaraNumerica)
				|| (oldDisplayInfo.Flags.IsProductoNoPesado != newDisplayInfo.Flags.IsProductoNoPesado)
                || (oldDisplayInfo.Price != newDisplayInfo.Price)
                || (oldDisplayInfo.Units != newDisplayInfo.Units)
                || IsPesoEstableChangedToTrue
                || isDescriptionChanged;

            return isStateChanged;
        }

        #region Implementacion IScale

        /// <summary>
        /// Only stored; the timer runs whatever this value is.
        /// </summary>
        public bool AutoRefreshEnabled
        {
            get
            {
                return autoRefreshEnabled;
            }
            set
            {
                autoRefreshEnabled = value;
            }
        }

        /// <summary>
        /// Only stored; the timer interval stays at 250 ms.
        /// </summary>
        public int AutoRefreshInterval
        {
            get;
            set;
        }            

        /// <summary>
        /// Updates State with the flags before raising Refresh, so handlers already see the new
        /// State.
        /// </summary>
        private void SendRefresh(EPELSA.DisplayInfo info)
        {
            State = info.Flags;
            
            if (Refresh != null)
            {
                Refresh(this, new EPELSA.RefreshEventArgs(info));
            }
        }

        /// <summary>
        /// Raised synchronously on whatever thread calls it: the dispatcher thread for timer ticks,
        /// or the caller of ClearDisplay.
        /// </summary>
        private void SendStateChanged(EPELSA.DisplayInfo displayInfo)
        {
            if (StateChanged != null)
            {
                StateChanged(this, new EPELSA.RefreshEventArgs(displayInfo));
            }
        }

        /// <summary>
        /// Queues the event on the captured dispatcher at normal priority, so SaleCompleted is
        /// raised on the constructing thread even though Sale runs on a pool thread.
        /// </summary>
        private void SendSaleCompleted(EPELSA.SaleResult saleResult)
        {
            dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate
            {
                if (SaleCompleted != null)
                {
                    SaleCompleted(this, new SaleCompletedEventArgs(saleResult));
                }
            }));
        }   

        #endregion
    }
}
