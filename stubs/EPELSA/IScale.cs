// Stand-in for the scale maker's SDK: the scale driver's interface.
using System;

namespace EPELSA
{
    public interface IScale
    {
        event EventHandler<RefreshEventArgs> Refresh;
        event EventHandler<RefreshEventArgs> StateChanged;
        event EventHandler<SaleCompletedEventArgs> SaleCompleted;
        event EventHandler<InitializationCompletedEventArgs> InitializationCompleted;

        ScaleConfiguration Configuration { get; }
        DisplayFlags State { get; }
        ItemScale CurrentItem { get; }
        /// <summary>Milliseconds a reset takes.</summary>
        int DURATION_RESET { get; }
        bool IsAuthorizedState { get; }
        bool IsConnected { get; }
        bool IsEnabled { get; set; }
        bool IsItemFixed { get; set; }
        bool IsModoPacking { get; set; }
        int MinimumWeight { get; set; }

        /// <summary>Opens the scale on a serial port; InitializationCompleted reports the outcome.</summary>
        void Initialize(int port, int velocity);
        FirmwareInfo GetFirmwareInfo();
        GrandTotalResult GetGrandTotal();

        ResultFunction ActivateHightResolution(bool activate, bool doChangeNextReset);
        ResultFunction CalibrateWeight(int weight);
        ResultFunction CalibrateZero();
        ResultFunction CancelAuthorizedState();
        ResultFunction ChangePriceSign();
        ResultFunction ChangeSaleType();
        ResultFunction ClearAlfanumericLine();
        ResultFunction ClearDisplay();
        ResultFunction CommitChangesConfiguration(bool commit);
        ResultFunction DoZero();
        ResultFunction LoadConfiguration();
        ResultFunction OpenCashDrawer();
        ResultFunction RemoveGrandTotal();
        ResultFunction RemoveTemporalyWeightCalibration();
        ResultFunction Reset(bool isResetHW);
        ResultFunction SaveConfiguration(bool saveParamsAuthorizationRequiered);
        ResultFunction SaveConfiguration(ScaleConfiguration scaleConfiguration, bool saveParamsAuthorizationRequiered);
        ResultFunction SetAlfanumericLine(string textLine1, string textLine2);
        ResultFunction SetItem(int idItem, SaleType saleType, int price, bool isPrice100g, int units, string description);
        ResultFunction SetPrice(int price);
        ResultFunction SetUnits(int units);

        TareResult RemoveTare(bool isNumericTare);
        TareResult Tare();
        TareResult Tare(int tare, bool isAutomatic);
        PasswordResult SendAuthorizedId(string password);
        PasswordResult SendAuthorizedKey(string key);

        /// <summary>Records a sale for the seller; SaleCompleted reports the outcome.</summary>
        void SaleAsync(int idSeller);
    }
}
