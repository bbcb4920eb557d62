/*
 * Declares the contracts through which MainWindow, its controller, the data models and the
 * on-screen regions reach one another. MainWindow implements IMainWindow and builds the controller
 * with itself as argument. It handles events from the regions (CommandSelected, OnKeyboardEvent,
 * OnPasswordNotification, OptionsChanged, Closed) and calls back into the controller to show or
 * hide a region by RegionType. Keypad input reaches a region only through its HandleKeyboardInput,
 * called by MainWindow on the first visible region that takes keys. IModelSale exposes the
 * IModelDocument that loads and extends the current Document.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using EPELSA;

namespace DrabeDex
{
    /// <summary>
    /// MainWindow switches on Id, and toolbar and device command ids share one switch in its
    /// toolbar handler, so their constants must stay distinct. DeviceCommands uses 100 and 101.
    /// </summary>
    public interface IComando : INotifyPropertyChanged
    {
        int Id { get; }
        string Titulo { get; }
        BitmapImage Imagen { get; }
        bool IsVisible { get; }
        bool IsEnabled { get; }
        bool IsSelected { get; set; }
        bool AlineacionDerecha { get; }
        int SelectionGroup { get; set; }
        /// <summary>
        /// DeviceCommands sets this to false for both its print and drawer commands.
        /// </summary>
        bool CanSelectItem { get; set; }
    }

    /// <summary>
    /// In LogoPanel, both calls can be repeated safely and do nothing without a host canvas.
    /// </summary>
    public interface ILogoPanel
    {
        void Show();
        void Hide();
    }

    /// <summary>
    /// RegionPassword reaches this through its DataContext and uses only ShowMessagePopup, for
    /// errors that start no countdown.
    /// </summary>
    public interface IMainController
    {
        /// <summary>
        /// MainWindow gives this Scale to the Display and calls it for tare, zero, drawer, sale
        /// type, fix weight and the authorization steps.
        /// </summary>
        IScale Scale { get; }
        IConfiguration Configuration { get; }
        FirmwareInfo FirmwareInfo { get; set; }
        /// <summary>
        /// Choosing sale or packing calls Scale.ClearDisplay and then ModelSale.Initialize before
        /// the region is shown.
        /// </summary>
        IModelSale ModelSale { get; }
        void ExecuteScaleTest();
        void ResetScale();
        void RemoveTemporalyWeightCalibration();
        void SaveNetworkConfiguration();
        void ShowResetWindow(bool waitNoWeight);
        void ShowMessagePopup(string caption);
        /// <summary>
        /// MainWindow opens PopupPassword, Documents, SpecialOptions, NetworkConfig, Sale, Packing
        /// and Configuration through this call.
        /// </summary>
        void ShowRegion(RegionType region);
        void HideRegion(RegionType region);
        void RefreshView();
        /// <summary>
        /// More than one region can be visible at once as far as MainWindow is concerned: printing
        /// checks packing and sale separately, and key and display-click routing pick the first
        /// match in a fixed order.
        /// </summary>
        bool IsRegionVisible(RegionType region);
        /// <summary>
        /// MainWindow calls this as the last step of its constructor, after the Display has been
        /// created, shown and given Scale.
        /// </summary>
        void InitializeDisplay();
        void SelectDisplayPart(DisplayPart part);
        void AssignItem(Item item);
        Document LoadSale(Seller seller);
        void DoSaleAsync(Seller seller);
        void DoLabelAsync(Seller seller);
        bool DoTotal();
        void DoTareAsync();
        void DoZeroAsync();
        void TestNetworkServer(string serverName);
        void ShowTecladoAlfabetico(bool value);
        event EventHandler<SaleFinishedEventArgs> SaleFinished;
        event EventHandler<TestLocalConnectionCompletedEventArgs> TestServerConectionCompleted;
    }

    /// <summary>
    /// RootPanel is a Canvas, the same host type that LogoPanel and IRegionReset.Show take.
    /// </summary>
    public interface IMainWindow
    {
        /// <summary>
        /// MainWindow shows the weight Display on this panel at point (10, 50).
        /// </summary>
        Canvas RootPanel { get; }
        Display Display { get; }
        IMainController MainController { get; }
        IRegionMainMenu RegionMainMenu { get; }
        IRegionConfiguration RegionConfiguration { get; }
        IRegionPassword RegionPassword { get; }
        IRegionKeyboard RegionKeyboard { get; }
        IRegionDocuments RegionDocuments { get; }
        IRegionNetwork RegionNetwork { get; }
        IRegionSpecialOptions RegionSpecialOptions { get; }
        IRegionToolBar RegionToolBar { get; }
        IRegionPacking RegionPacking { get; }
        IRegionSale RegionSale { get; }
        /// <summary>
        /// In MainWindow, false makes the disabled-state panel visible and true collapses it.
        /// </summary>
        void SetEnabled(bool enabled);
        void ShowMessagePopup(string caption);
        void ShowTecladoAlfabetico(bool value);
    }

    public interface IModelDocument
    {
        void Initialize(string localConnection, string networkConnection, string currencyInitials, string receiptPrinter, string packingPrinter);
        Document CurrentDocument { get; }
        Document LoadDocument(Seller seller, bool isOnLine);
        void ClearDocument();
        DocumentLine BuildDocumentLine(string lineDescription, Transaction transaction);
        void InsertDocumentLine(DocumentLine line, Seller seller, bool isOnLine);
        bool InsertLabel(DocumentLine line, Seller seller, bool isOnLine, bool isInServer);
        bool TestPrinter(string printerName);
        bool DoTotal();
        event EventHandler<DocumentMessageEventArgs> OnDocumentMessage;
    }

    public interface IModelSale : INotifyPropertyChanged
    {
        void Initialize();
        IScale Scale { get; }
        IModelDocument ModelDocument { get; }
        bool IsItemAssigned();
        /// <summary>
        /// Like the scale calls in MainWindow, a ResultFunction reports success through Ok and, on
        /// failure, gives ErrorMessage for the popup.
        /// </summary>
        ResultFunction AssignItem(Item item);
        ResultFunction AssignPrice(int price);
        ResultFunction AssignUnits(int units);
        bool IsOnLine { get; }
        Document LoadDocument(Seller seller);
        void ClearDocument();
        void DeleteSale(DocumentLine line);
        void DoSale(Seller seller);
        void DoLabel(Seller seller);
        bool DoTotal();
        event EventHandler<SaleMessageEventArgs> OnSaleMessage;
        event EventHandler<SaleActionCompletedEventArgs> SaleActionCompleted;
    }

    /// <summary>
    /// This matches FrameworkElement.DataContext, so a UserControl satisfies it without extra code.
    /// </summary>
    public interface IRegion
    {
        object DataContext { get; set; }
    }

    public interface IRegionCalibration
    {
        IMainController Controller { get; }
        bool IsRegionVisible { get; set; }
    }

    public interface IRegionConfiguration
    {
        IMainController Controller { get; }
        bool IsRegionVisible { get; set; }
        /// <summary>
        /// In MainWindow, configuration is second in the key routing, after the password popup.
        /// </summary>
        void HandleKeyboardInput(KeyboardInputEventArgs args);
        event EventHandler<EventArgs> Closed;
    }

    public interface IRegionDocuments : IRegion
    {
        IMainController Controller { get; }
        bool IsRegionVisible { get; set; }
    }

    /// <summary>
    /// The arguments carried by OnKeyboardEvent are the type that HandleKeyboardInput methods take.
    /// </summary>
    public interface IRegionKeyboard
    {
        /// <summary>
        /// MainWindow sets this to true only when sale or packing is chosen from the menu, and to
        /// false for documents, special options, network and password.
        /// </summary>
        bool PassthrowMode { get; set; }
        void ShowAlfabetic(bool value);
        void Clear();
        /// <summary>
        /// MainWindow applies Clear and Fix from this event to the scale before any routing, so
        /// they still work while the numeric tare popup blocks all other keys.
        /// </summary>
        event KeyboardInputEventHandler OnKeyboardEvent;
    }

    public interface IRegionMainMenu
    {
        void ClearSelection();
        /// <summary>
        /// The menu is disabled during authentication mode and from the first OptionsChanged of
        /// special options or network until that region closes.
        /// </summary>
        void SetEnabled(bool enabled);
        /// <summary>
        /// MainWindow first clears the keyboard, then sets packing mode on the scale (true only for
        /// the packing command), and only then opens the region for the command.
        /// </summary>
        event ComandoSelectedEventHandler CommandSelected;
    }

    public interface IRegionNetwork : IRegion
    {
        IMainController Controller { get; }
        bool IsRegionVisible { get; set; }
        /// <summary>
        /// MainWindow disables the main menu on this event and enables it again only on Closed.
        /// </summary>
        event EventHandler<EventArgs> OptionsChanged;
        event EventHandler<EventArgs> Closed;
    }

    public interface IRegionPacking
    {
        IMainController Controller { get; }
        bool IsRegionVisible { get; set; }
        void HandleKeyboardInput(KeyboardInputEventArgs args);
        FlagsCommands Flags { get; }
        void ShowReport(Informes.Informe report);
    }

    /// <summary>
    /// RegionPassword raises OnPasswordNotification with WaitingPassword for a password and
    /// WaitingKey for a key. The results come back through HandlePasswordResult and
    /// HandleKeyResult.
    /// </summary>
    public interface IRegionPassword
    {
        /// <summary>
        /// In RegionPassword, changing this from false to true also resets the state to
        /// WaitingPassword.
        /// </summary>
        bool IsRegionVisible { get; set; }
        /// <summary>
        /// In RegionPassword, setting Text updates the visible box only in WaitingPassword and
        /// WaitingKey.
        /// </summary>
        string Text { get; set; }
        /// <summary>
        /// In RegionPassword, assigning the current value has no effect.
        /// </summary>
        EstadoEntradaPassword Estado { get; set; }
        /// <summary>
        /// MainWindow clears the keyboard before it handles each notification.
        /// </summary>
        event EventHandler<PasswordNotificationEventArgs> OnPasswordNotification;
        /// <summary>
        /// MainWindow does not call this while Estado is OnError. It clears the keyboard instead.
        /// </summary>
        void HandleKeyboardInput(KeyboardInputEventArgs args);
        /// <summary>
        /// MainWindow reads Estado right after this call. If it has become WaitingKey, the main
        /// menu and close button are locked.
        /// </summary>
        void HandlePasswordResult(PasswordResult result);
        /// <summary>
        /// Unlike HandlePasswordResult, this call is not followed by an Estado check in MainWindow.
        /// Unlocking arrives later as an UnLocked notification, which hides the popup and opens
        /// configuration.
        /// </summary>
        void HandleKeyResult(PasswordResult result);
    }

    public interface IRegionRemoveGrandTotal : IRegion
    {
        IMainController Controller { get; }
        bool IsRegionVisible { get; set; }
        int MaxMonthsTransactions { get; }
    }

    public interface IRegionReset
    {
        void Show(Canvas hostPanel, IScale scale, bool waitingNoWeight);
        void Close();
    }

    public interface IRegionSale
    {
        IMainController Controller { get; }
        bool IsRegionVisible { get; set; }
        void HandleKeyboardInput(KeyboardInputEventArgs args);
        FlagsCommands Flags { get; }
        void ShowDocument(Document document);
    }

    public interface IRegionScaleConfig : IRegion
    {
        IMainController Controller { get; }
        bool IsRegionVisible { get; set; }
        void HandleKeyboardInput(KeyboardInputEventArgs args);
    }

    public interface IRegionSpecialOptions : IRegion
    {
        IMainController Controller { get; }
        bool IsRegionVisible { get; set; }
        event EventHandler<EventArgs> OptionsChanged;
        event EventHandler<EventArgs> Closed;
    }

    public interface IRegionToolBar
    {
        bool IsKCommandOn { get; set; }
        bool IsNumericTareCommandOn { get; set; }
    }

    public interface ISeleccionable
    {
        bool IsSelected { get; set; }
        event EventHandler<SelectedChangedEventArgs> SelectedChanged;
    }

    public interface ISplash
    {
        FirmwareInfo FirmwareInfo { get; }
        void ShowTestResult(FirmwareInfo firmwareInfo, string message);
        event EventHandler OnClose;
    }

    public interface ISystemTest
    {
        bool IsCorrectChecksum { get; }
        bool IsCorrectVersion { get; }
        void ExecuteTests();
        event EventHandler OnSystemTestFinished;
    }
}
