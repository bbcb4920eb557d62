// Stand-in for the scale maker's SDK: the serial scale's driver, with no scale attached.
using System;
using System.Windows.Threading;

namespace EPELSA
{
    /// <summary>
    /// No scale can be attached here: it reports itself disconnected and every command fails with
    /// a communication error.
    /// </summary>
    public class Scale : IScale
    {
        /// <summary>Milliseconds a reset takes.</summary>
        public const int DURATION_RESET = 5000;

        public Scale()
        {
            Configuration = new ScaleConfiguration();
            State = new DisplayFlags();
            IsEnabled = true;
        }

        public event EventHandler<RefreshEventArgs> Refresh;
        public event EventHandler<RefreshEventArgs> StateChanged;
        public event EventHandler<SaleCompletedEventArgs> SaleCompleted;
        public event EventHandler<InitializationCompletedEventArgs> InitializationCompleted;

        int IScale.DURATION_RESET
        {
            get { return DURATION_RESET; }
        }

        public ScaleConfiguration Configuration { get; private set; }
        public DisplayFlags State { get; private set; }

        public ItemScale CurrentItem
        {
            get { return new ItemScale(); }
        }

        public bool IsAuthorizedState
        {
            get { return false; }
        }

        public bool IsConnected
        {
            get { return false; }
        }

        public bool IsEnabled { get; set; }
        public bool IsItemFixed { get; set; }
        public bool IsModoPacking { get; set; }
        public int MinimumWeight { get; set; }

        public void Initialize(int port, int velocity)
        {
            if (InitializationCompleted != null)
            {
                InitializationCompleted(this, new InitializationCompletedEventArgs(Failed<ResultFunction>()));
            }
        }

        public FirmwareInfo GetFirmwareInfo()
        {
            return new FirmwareInfo();
        }

        public GrandTotalResult GetGrandTotal() { return Failed<GrandTotalResult>(); }
        public ResultFunction ActivateHightResolution(bool activate, bool doChangeNextReset) { return Failed<ResultFunction>(); }
        public ResultFunction CalibrateWeight(int weight) { return Failed<ResultFunction>(); }
        public ResultFunction CalibrateZero() { return Failed<ResultFunction>(); }
        public ResultFunction CancelAuthorizedState() { return Failed<ResultFunction>(); }
        public ResultFunction ChangePriceSign() { return Failed<ResultFunction>(); }
        public ResultFunction ChangeSaleType() { return Failed<ResultFunction>(); }
        public ResultFunction ClearAlfanumericLine() { return Failed<ResultFunction>(); }
        public ResultFunction ClearDisplay() { return Failed<ResultFunction>(); }
        public ResultFunction CommitChangesConfiguration(bool commit) { return Failed<ResultFunction>(); }
        public ResultFunction DoZero() { return Failed<ResultFunction>(); }
        public ResultFunction LoadConfiguration() { return Failed<ResultFunction>(); }
        public ResultFunction OpenCashDrawer() { return Failed<ResultFunction>(); }
        public ResultFunction RemoveGrandTotal() { return Failed<ResultFunction>(); }
        public ResultFunction RemoveTemporalyWeightCalibration() { return Failed<ResultFunction>(); }
        public ResultFunction Reset(bool isResetHW) { return Failed<ResultFunction>(); }
        public ResultFunction SaveConfiguration(bool saveParamsAuthorizationRequiered) { return Failed<ResultFunction>(); }
        public ResultFunction SaveConfiguration(ScaleConfiguration scaleConfiguration, bool saveParamsAuthorizationRequiered) { return Failed<ResultFunction>(); }
        public ResultFunction SetAlfanumericLine(string textLine1, string textLine2) { return Failed<ResultFunction>(); }
        public ResultFunction SetItem(int idItem, SaleType saleType, int price, bool isPrice100g, int units, string description) { return Failed<ResultFunction>(); }
        public ResultFunction SetPrice(int price) { return Failed<ResultFunction>(); }
        public ResultFunction SetUnits(int units) { return Failed<ResultFunction>(); }
        public TareResult RemoveTare(bool isNumericTare) { return Failed<TareResult>(); }
        public TareResult Tare() { return Failed<TareResult>(); }
        public TareResult Tare(int tare, bool isAutomatic) { return Failed<TareResult>(); }
        public PasswordResult SendAuthorizedId(string password) { return Failed<PasswordResult>(); }
        public PasswordResult SendAuthorizedKey(string key) { return Failed<PasswordResult>(); }

        /// <summary>
        /// The failed sale is delivered through the caller's dispatcher, as a sale's outcome
        /// always arrives after SaleAsync returns.
        /// </summary>
        public void SaleAsync(int idSeller)
        {
            Dispatcher.CurrentDispatcher.BeginInvoke(new Action(delegate
            {
                if (SaleCompleted != null)
                {
                    SaleCompleted(this, new SaleCompletedEventArgs(new SaleResult(TypeScaleError.Comunicacion_Desactivada)));
                }
            }));
        }

        private static T Failed<T>() where T : ResultFunction, new()
        {
            T result = new T();
            result.Ok = false;
            result.Error = TypeScaleError.Comunicacion_Desactivada;
            return result;
        }
    }
}
