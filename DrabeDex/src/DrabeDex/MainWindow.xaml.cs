/*
 * Main window of the scale application: it checks a registry entry, builds the main controller,
 * wires the events of each region, hosts the EPELSA display and routes user actions to the
 * controller, the scale and the regions. Toolbar commands, keyboard input and display clicks all
 * flow through this class. Keyboard input goes to the first visible region in a fixed order. The
 * password popup runs a step-by-step flow against the scale. While that flow is in progress, an
 * authentication mode disables the main menu and the close button. All handlers reach the scale
 * through `controller.Scale`, so they rely on the constructor having finished.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;

namespace DrabeDex
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, IMainWindow
    {
        /// <summary>
        /// Created in the constructor with this window as its `IMainWindow`. It is also the
        /// `DataContext` for bindings. Every handler below reaches the scale, the sale model and
        /// region visibility through it.
        /// </summary>
        IMainController controller;
        /// <summary>
        /// EPELSA display placed on `RootPanel`. It is hidden while the alphabetic keyboard is
        /// shown.
        /// </summary>
        EPELSA.Display display;

        public MainWindow()
        {
            RegistroSistema registro = new RegistroSistema();
            // If this registry key is not found, a message box is shown and the constructor
            // returns before `InitializeComponent`. In that case `controller` and `display` stay
            // null and no events are attached.
            if (!registro.ExisteEntrada(@"SOFTWARE\Microsoft\.NETFramework\AssemblyFolders\v3.5", Registry.LocalMachine))
            {
                MessageBox.Show("Microsoft .NET Framework 3.5 SP1 is not installed");
                return;
            }
            // Must run before the subscriptions below, because the region fields come from the
            // XAML.
            InitializeComponent();
             
            controller = new MainController(this);
            this.DataContext = controller;

            this.Topmost = true;
            

            // The menu, keyboard, password, toolbar and region events are subscribed here, once,
            // after the controller exists, since every handler uses it.
            RegionMainMenu.CommandSelected += new ComandoSelectedEventHandler(RegionMainMenu_CommandSelected);
            RegionKeyboard.OnKeyboardEvent += new KeyboardInputEventHandler(regionKeyboard_OnKeyboardEvent);
            RegionPassword.OnPasswordNotification += new EventHandler<PasswordNotificationEventArgs>(RegionPassword_OnPasswordNotification);
            regionToolBar.ComandoSelected += new EventHandler<ComandoSelectedEventArgs>(regionToolBar_ComandoSelected);
            regionConfiguration.Closed += new EventHandler<EventArgs>(regionConfiguration_Closed);
            regionSpecialOptions.OptionsChanged += new EventHandler<EventArgs>(regionSpecialOptions_OptionsChanged);
            regionSpecialOptions.Closed += new EventHandler<EventArgs>(regionSpecialOptions_Closed);
            regionNetwork.OptionsChanged += new EventHandler<EventArgs>(regionNetwork_OptionsChanged);
            regionNetwork.Closed += new EventHandler<EventArgs>(regionNetwork_Closed);
         
            // The display is shown at (10,50) on the root canvas and then given the controller's
            // scale. `InitializeDisplay` runs last, after the display and its scale are set.
            display = new EPELSA.Display();
            display.Show(RootPanel, new Point(10, 50));
            display.Scale = controller.Scale;
            display.DisplayClick += new EventHandler<EPELSA.DisplayClickEventArgs>(display_DisplayClick);

            controller.InitializeDisplay();
        }

        public Canvas RootPanel
        {
            get { return rootPanel; }
        }

        public EPELSA.Display Display
        {
            get { return display; }
        }

        #region IMainWindow Members

        /// <summary>
        /// These properties return the XAML elements typed as region interfaces, which is how code
        /// holding an `IMainWindow` reaches them.
        /// </summary>
        public IRegionMainMenu RegionMainMenu
        {
            get { return regionMainMenu; }
        }

        public IRegionConfiguration RegionConfiguration
        {
            get { return regionConfiguration; }
        }


        public IRegionPassword RegionPassword
        {
            get { return regionPassword; }
        }

        public IRegionKeyboard RegionKeyboard
        {
            get { return regionKeyboard; }
        }

        public IRegionDocuments RegionDocuments
        {
            get { return regionDocuments; }
        }

        public IRegionNetwork RegionNetwork
        {
            get { return regionNetwork; }
        }

        public IRegionSpecialOptions RegionSpecialOptions
        {
            get { return regionSpecialOptions; }
        }

        public IRegionSale RegionSale
        {
            get { return regionSale; }
        }

        public IRegionToolBar RegionToolBar
        {
            get { return regionToolBar; }
        }

        public IRegionPacking RegionPacking
        {
            get { return regionPacking; }
        }

        public IMainController MainController
        {
            get { return controller; }
        }

        #endregion

        /// <summary>
        /// Clears the keyboard, then sets packing mode on the scale: true only for `CMD_PACKING`,
        /// false for every other menu command. If setting it throws, the message is shown in a
        /// popup and the switch still runs. Sale and packing turn on keyboard pass-through, clear
        /// the scale display and initialize the same `ModelSale`. The other listed commands turn
        /// pass-through off. An unlisted id leaves pass-through as it was.
        /// </summary>
        void RegionMainMenu_CommandSelected(object sender, ComandoSelectedEventArgs e)
        {
            RegionKeyboard.Clear();
            try
            {
                if (controller != null && controller.Scale != null)
                {
                    // Example: choosing Documents sets `IsModoPacking` to false, and choosing
                    // Packing sets it to true.
                    controller.Scale.IsModoPacking = e.Comando.Id == MainMenuCommands.CMD_PACKING;
                }
            }
            catch (Exception ex)
            {
                controller.ShowMessagePopup(ex.Message);
            }
            switch (e.Comando.Id)
            {
                // Scale configuration is reached only through the password popup; `Configuration`
                // is shown later, in the `UnLocked` step.
                case MainMenuCommands.CMD_SCALECONFIG:
                    RegionKeyboard.PassthrowMode = false;
                    MainController.ShowRegion(RegionType.PopupPassword);
                    break;
                case MainMenuCommands.CMD_DOCUMENTS:
                    RegionKeyboard.PassthrowMode = false;
                    MainController.ShowRegion(RegionType.Documents);
                    break;
                case MainMenuCommands.CMD_SPECIALOPTIONS:
                    RegionKeyboard.PassthrowMode = false;
                    MainController.ShowRegion(RegionType.SpecialOptions);
                    break;
                case MainMenuCommands.CMD_NETWORK:
                    RegionKeyboard.PassthrowMode = false;
                    MainController.ShowRegion(RegionType.NetworkConfig);
                    break;
                case MainMenuCommands.CMD_SALE:
                    RegionKeyboard.PassthrowMode = true;
                    MainController.Scale.ClearDisplay();
                    MainController.ModelSale.Initialize();
                    MainController.ShowRegion(RegionType.Sale);
                    break;
                case MainMenuCommands.CMD_PACKING:
                    RegionKeyboard.PassthrowMode = true;
                    MainController.Scale.ClearDisplay();
                    MainController.ModelSale.Initialize();
                    MainController.ShowRegion(RegionType.Packing);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Tare and zero are started through the async controller calls. Remove tare, drawer and
        /// sale type report a failed result in a popup.
        /// </summary>
        void regionToolBar_ComandoSelected(object sender, ComandoSelectedEventArgs e)
        {
            switch (e.Comando.Id)
            {
                case ToolBarCommands.CMD_TARA: // tara
                    controller.DoTareAsync();
                    break;
                case ToolBarCommands.CMD_CEROINICIAL: // Cero
                    controller.DoZeroAsync();
                    break;
                case ToolBarCommands.CMD_K: // Cambiar Sale Type
                    ChangeSaleType();
                    break;
                case ToolBarCommands.CMD_QUITARTARA: // Remove Tare
                    EPELSA.TareResult removeTareResult = controller.Scale.RemoveTare(false);
                    if (!removeTareResult.Ok)
                    {
                        controller.ShowMessagePopup(removeTareResult.ErrorMessage);
                    }
                    break;
                // Numeric tare acts as a toggle: with no numeric tare set, the entry popup opens;
                // otherwise the current numeric tare is cleared.
                case ToolBarCommands.CMD_TNUMERICA: // Numeric Tare
                    if (!controller.Scale.State.IsTaraNumerica)
                    {
                        regionPopupNumericTare.Show();
                    }
                    else
                    {
                        regionPopupNumericTare.ClearNumericTare();
                    }
                    break;
                // Device and toolbar ids share this switch, so as case labels they must be
                // distinct constants.
                case DeviceCommands.CMD_DRAWER: // Drawer open
                    EPELSA.ResultFunction drawerResult = controller.Scale.OpenCashDrawer();
                    if (!drawerResult.Ok)
                    {
                        controller.ShowMessagePopup(drawerResult.ErrorMessage);
                    }
                    break;
                // Any exception while printing is shown as "Unknown exception", without its
                // message.
                case DeviceCommands.CMD_PRINT: // Imprimir
                    try
                    {
                        // The packing and sale checks are separate ifs, not else-if, so if both
                        // regions report visible, both printers are used. For packing, a blank
                        // report is printed in graphic mode.
                        if (MainController.IsRegionVisible(RegionType.Packing))
                        {
                            string printer = this.MainController.Configuration.PackingPrinter;
                            if (!string.IsNullOrEmpty(printer))
                            {
                                Informes.Impresora p = Informes.ServidorImpresion.GetImpresoraLocal(printer);
                                if (p != null)
                                {
                                    p.IsModoGrafico = true;
                                    p.Imprimir(new BlankReport());
                                }
                            }
                            else
                            {
                                MainController.ShowMessagePopup("Packing printer is not configured");
                            }
                        }
                        // In the sale region, the receipt printer only gets a `Feed` call.
                        if (MainController.IsRegionVisible(RegionType.Sale))
                        {
                            string printer = this.MainController.Configuration.ReceiptPrinter;
                            if (!string.IsNullOrEmpty(printer))
                            {
                                Informes.Impresora p = Informes.ServidorImpresion.GetImpresoraLocal(printer);
                                // An unknown receipt printer name is skipped, as for packing.
                                if (p != null)
                                    p.Feed();
                            }
                            else
                            {
                                MainController.ShowMessagePopup("Receipt printer is not configured");
                            }
                        }
                    }
                    catch
                    {
                        MainController.ShowMessagePopup("Unknown exception");
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Clear and Fix act on the scale for every keyboard event, even while the numeric tare
        /// popup is open. The input is then forwarded to at most one region. The order of
        /// precedence is password, configuration, sale, packing, special options.
        /// </summary>
        void regionKeyboard_OnKeyboardEvent(object sender, KeyboardInputEventArgs e)
        {
            switch (e.InputType)
            {
                case KeyboardInputType.Clear: 
                    controller.Scale.ClearDisplay();
                    break;
                case KeyboardInputType.Fix: // Switch fix weight
                    // Fix toggles `IsItemFixed`. Two Fix events in a row restore the previous
                    // value.
                    controller.Scale.IsItemFixed = !controller.Scale.IsItemFixed;
                    break;
                default:
                    break;
            }

            // No tecleos mientras no se cierre el popup de tara numerica.
            if (regionPopupNumericTare.IsVisible)
            {
                return;
            }

            if (MainController.IsRegionVisible(RegionType.PopupPassword))
            {
                // While the password region is in error, keys are not forwarded. The keyboard is
                // cleared instead.
                if (RegionPassword.Estado == EstadoEntradaPassword.OnError)
                {
                    RegionKeyboard.Clear();
                }
                else
                {
                    RegionPassword.HandleKeyboardInput(e);
                }
            }
            else if (MainController.IsRegionVisible(RegionType.Configuration))
            {
                RegionConfiguration.HandleKeyboardInput(e);
            }
            else if (MainController.IsRegionVisible(RegionType.Sale))
            {
                regionSale.HandleKeyboardInput(e);
            }
            else if (MainController.IsRegionVisible(RegionType.Packing))
            {
                regionPacking.HandleKeyboardInput(e);
            }
            else if (MainController.IsRegionVisible(RegionType.SpecialOptions))
            {
                regionSpecialOptions.HandleKeyboardInput(e);
            }
        }

        /// <summary>
        /// After a successful sale type change, only the sale region's selections are cleared, even
        /// when the packing region is showing.
        /// </summary>
        void ChangeSaleType()
        {
            EPELSA.ResultFunction resultado = controller.Scale.ChangeSaleType();
            if (resultado.Ok)
            {
                regionSale.ClearSelections();
            }
            else
            {
                controller.ShowMessagePopup(resultado.ErrorMessage);
            }
        }
        
        /// <summary>
        /// Price and weight clicks are forwarded to the sale region if it is visible, otherwise to
        /// packing. Other display parts, or a click when neither region is visible, do nothing.
        /// </summary>
        void display_DisplayClick(object sender, EPELSA.DisplayClickEventArgs e)
        {
            switch (e.Part)
            {
                case EPELSA.DisplayPart.Price:
                    if (MainController.IsRegionVisible(RegionType.Sale))
                    {
                        regionSale.SelectPriceInDisplay();
                    }
                    else if (MainController.IsRegionVisible(RegionType.Packing))
                    {
                        regionPacking.SelectPriceInDisplay();
                    }
                    break;
                case EPELSA.DisplayPart.Weight:
                    if (MainController.IsRegionVisible(RegionType.Sale))
                    {
                        regionSale.SelectWeightInDisplay();
                    }
                    else if (MainController.IsRegionVisible(RegionType.Packing))
                    {
                        regionPacking.SelectWeightInDisplay();
                    }
                    break;
            }
        }

        /// <summary>
        /// Drives the password popup from the state the region reports. `WaitingPassword` sends the
        /// id to the scale. `WaitingKey` sends the key. `Canceled` leaves the authorized state.
        /// `UnLocked` swaps the popup for the configuration region. `OnError` does nothing here;
        /// key presses in that state only clear the keyboard.
        /// </summary>
        void RegionPassword_OnPasswordNotification(object sender, PasswordNotificationEventArgs e)
        {
            RegionKeyboard.Clear();
            switch (e.Estado)
            {
                case EstadoEntradaPassword.WaitingPassword:
                    {
                        EPELSA.PasswordResult resultado = controller.Scale.SendAuthorizedId(e.Text);
                        this.RegionPassword.HandlePasswordResult(resultado);
                        // Authentication mode starts only once the region has moved on to waiting
                        // for the key, i.e. after the scale has accepted the id.
                        if (RegionPassword.Estado == EstadoEntradaPassword.WaitingKey)
                        {
                            SetAuthenticationMode(true);
                        }
                    }
                    break;
                case EstadoEntradaPassword.WaitingKey:
                    {
                        EPELSA.PasswordResult resultado = controller.Scale.SendAuthorizedKey(e.Text);
                        this.RegionPassword.HandleKeyResult(resultado);
                    }
                    break;
                case EstadoEntradaPassword.Canceled:
                    // Starts true so that, when the scale is not in an authorized state,
                    // cancelling simply hides the popup. If cancelling the authorized state fails,
                    // the popup stays with its current state, but authentication mode is still
                    // switched off.
                    bool result = true;
                    if (controller.Scale.IsAuthorizedState)
                    {
                        EPELSA.ResultFunction resultado = controller.Scale.CancelAuthorizedState();
                        result = resultado.Ok;
                        if (!result)
                        {
                            controller.ShowMessagePopup(resultado.ErrorMessage);
                        }
                    }
                    if (result)
                    {
                        MainController.HideRegion(RegionType.PopupPassword);
                        RegionPassword.Estado = EstadoEntradaPassword.None;
                    }
                    SetAuthenticationMode(false);
                    break;
                // Authentication mode is not switched off here. It stays on while configuration is
                // open and ends in `regionConfiguration_Closed`.
                case EstadoEntradaPassword.UnLocked:
                    MainController.HideRegion(RegionType.PopupPassword);
                    RegionKeyboard.Clear();
                    controller.ShowRegion(RegionType.Configuration);
                    break;
                case EstadoEntradaPassword.OnError:
                    break;
                default:
                    break;
            }
        }

        public void ShowMessagePopup(string caption)
        {
            messagePopup.Show(caption, 3);
        }

        /// <summary>
        /// The close button behind this handler is disabled while authentication mode is on.
        /// </summary>
        void Cerrar_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Ends the authentication mode that began when the scale accepted the id.
        /// </summary>
        void regionConfiguration_Closed(object sender, EventArgs e)
        {
            SetAuthenticationMode(false);
        }

        /// <summary>
        /// Disabling shows the `PanelDisabledState` overlay; enabling collapses it again.
        /// </summary>
        public void SetEnabled(bool enabled)
        {
            PanelDisabledState.Visibility = enabled ? Visibility.Collapsed : Visibility.Visible;
        }

        #region Gestion del estado authenticacion

        /// <summary>
        /// Authentication mode disables the main menu and the close button, and dims the close
        /// button to 0.17 opacity; leaving it restores full opacity.
        /// </summary>
        private void SetAuthenticationMode(bool authenticationMode)
        {
            regionMainMenu.SetEnabled(!authenticationMode);
            Cerrar.IsEnabled = !authenticationMode;
            this.Cerrar.Opacity = !authenticationMode ? 1.0 : 0.17;
        }

        /// <summary>
        /// Once special options change, the main menu stays disabled until that region raises
        /// `Closed`.
        /// </summary>
        void regionSpecialOptions_OptionsChanged(object sender, EventArgs e)
        {
            regionMainMenu.SetEnabled(false);
        }

        void regionSpecialOptions_Closed(object sender, EventArgs e)
        {
            regionMainMenu.SetEnabled(true);
        }

        void regionNetwork_Closed(object sender, EventArgs e)
        {
            regionMainMenu.SetEnabled(true);
        }

        /// <summary>
        /// Same pattern for network settings: a change disables the main menu until the network
        /// region closes.
        /// </summary>
        void regionNetwork_OptionsChanged(object sender, EventArgs e)
        {
            regionMainMenu.SetEnabled(false);
        }

        /// <summary>
        /// While the alphabetic keyboard is shown, the display and toolbar are collapsed; passing
        /// false restores both.
        /// </summary>
        public void ShowTecladoAlfabetico(bool value)
        {
            if (value)
            {
                this.RegionKeyboard.ShowAlfabetic(true);
                display.Visibility = System.Windows.Visibility.Collapsed;
                this.regionToolBar.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                this.RegionKeyboard.ShowAlfabetic(false);
                display.Visibility = System.Windows.Visibility.Visible;
                this.regionToolBar.Visibility = System.Windows.Visibility.Visible;
            }
        }

        #endregion
    }
}
