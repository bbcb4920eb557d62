/*
 * A WPF user control for a special-options panel that toggles the scale's high resolution mode,
 * resets the scale, removes the temporary weight calibration and edits configuration. Every action
 * goes through the IMainController taken from DataContext, so that must be set before any handler
 * runs or the region is shown. Setting IsRegionVisible to true syncs the resolution buttons, hides
 * the temporal delete controls, loads the scale configuration and binds it through
 * ConfigVisualization to PanelConfiguracion. Configuration_Click then enables saving and raises
 * OptionsChanged, and a successful save writes the values back, saves, commits and closes, raising
 * Closed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using EPELSA;

namespace DrabeDex
{
    public partial class RegionSpecialOptions : UserControl, IRegionSpecialOptions, IRegion
    {
        /// <summary>
        /// Last value applied by IsRegionVisible; the setter acts only when the new value differs.
        /// </summary>
        private bool isRegionVisible;
        /// <summary>
        /// Created once in the constructor and reused on each showing; it holds the editable copy
        /// of both configurations that PanelConfiguracion binds to.
        /// </summary>
        private ConfigVisualization configVisualization;
        public event EventHandler<EventArgs> OptionsChanged;
        public event EventHandler<EventArgs> Closed;

        /// <summary>
        /// Wires the button handlers and fills every label and button text from Strings.Get.
        /// </summary>
        public RegionSpecialOptions()
            : base()
        {
            InitializeComponent();
            this.btCancel.Click += new RoutedEventHandler(btCancel_Click);
            this.btSave.Click += new RoutedEventHandler(btSave_Click);
            this.btEnableHighResolution.Click += new RoutedEventHandler(btEnableHighResolution_Click);
            this.btDisableHighResolution.Click += new RoutedEventHandler(btDisableHighResolution_Click);
            this.btReset.Click += new RoutedEventHandler(btReset_Click);
            this.btTemporalDelete.Click += new RoutedEventHandler(btTemporalDelete_Click);
            this.configVisualization = new ConfigVisualization();
            tbSpecialOptions.Text = Strings.Get("sSpecialOptions");
            tbHighResolution.Text = Strings.Get("sHightResolution");
            btEnableHighResolution.Content = Strings.Get("sEnable");    
            btDisableHighResolution.Content = Strings.Get("sDisable");
            tbReset.Text = Strings.Get("sReset");
            btReset.Content = Strings.Get("sReset");
            tbTemporalDelete.Text = Strings.Get("sAdjustmentTemporalDelete");
            btTemporalDelete.Content = Strings.Get("sDelete");
            tbConfiguration.Text = Strings.Get("sConfiguration");
            chkBeepAfterSale.Content = Strings.Get("sBeepAfterSale");
            chkDeleteItemAfterSale.Content = Strings.Get("sDeleteItemAfterSale");
        }

        public ConfigVisualization ConfigVisualization
        {
            get { return this.configVisualization; }
        }

        private void btEnableHighResolution_Click(object sender, RoutedEventArgs e)
        {
            // On success the buttons are swapped so only Disable stays usable; on failure the
            // error is shown and both buttons keep their state.
            ResultFunction res = this.Controller.Scale.ActivateHightResolution(true, false);
            if (res.Ok)
            {
                this.btEnableHighResolution.IsEnabled = false;
                this.btDisableHighResolution.IsEnabled = true;
            }
            else
                this.Controller.ShowMessagePopup(res.ErrorMessage);
        }

        private void btDisableHighResolution_Click(object sender, RoutedEventArgs e)
        {
            // Mirror of the enable handler: success leaves only Enable usable.
            ResultFunction res = this.Controller.Scale.ActivateHightResolution(false, false);
            if (res.Ok)
            {
                this.btEnableHighResolution.IsEnabled = true;
                this.btDisableHighResolution.IsEnabled = false;
            }
            else
                this.Controller.ShowMessagePopup(res.ErrorMessage);
        }


        private void btReset_Click(object sender, RoutedEventArgs e)
        {
            this.Controller.ResetScale();
        }

        private void btTemporalDelete_Click(object sender, RoutedEventArgs e)
        {
            this.Controller.RemoveTemporalyWeightCalibration();
        }

        /// <summary>
        /// Null when DataContext is not an IMainController, and every member that uses it would
        /// then throw NullReferenceException.
        /// </summary>
        public IMainController Controller
        {
            get { return this.DataContext as IMainController; }
        }


        public bool IsRegionVisible
        {
            get { return this.isRegionVisible; }
            // Setting the current value again does nothing, so the configuration is reloaded only
            // after the region has been hidden and shown again.
            set
            {
                if (this.isRegionVisible != value)
                {
                    this.isRegionVisible = value;
                    this.Visibility = this.isRegionVisible ? Visibility.Visible : Visibility.Collapsed;
                    if (this.isRegionVisible)
                    {
                        // Buttons follow the scale state: in high resolution mode Enable is
                        // disabled and Disable is enabled, and the reverse otherwise.
                        this.btEnableHighResolution.IsEnabled = !this.Controller.Scale.State.IsModoAltaResolucion;
                        this.btDisableHighResolution.IsEnabled = this.Controller.Scale.State.IsModoAltaResolucion;
                        // The temporal delete controls start hidden on each showing; only the Plus
                        // key reveals them.
                        this.SetTemporalDeleteVisible(false);
                        // Se carga la configuración y se presenta en el área de configuración
                        ResultFunction res = this.Controller.Scale.LoadConfiguration();
                        if (res.Ok)
                        {
                            this.PanelConfiguracion.IsEnabled = true;
                            this.ConfigVisualization.SetConfiguration(this.Controller.Scale.Configuration, this.Controller.Configuration);
                            // Save stays disabled until Configuration_Click reports an edit.
                            this.btSave.IsEnabled = false;
                            this.PanelConfiguracion.DataContext = this.ConfigVisualization;
                        }
                        else
                        {
                            // On load failure the panel is disabled and keeps whatever DataContext
                            // it had before.
                            this.PanelConfiguracion.IsEnabled = false;
                            this.btSave.IsEnabled = false;
                            this.Controller.ShowMessagePopup(res.ErrorMessage);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Plus shows the temporal delete controls and Minus hides them; any other input is
        /// ignored.
        /// </summary>
        public void HandleKeyboardInput(KeyboardInputEventArgs e)
        {
            switch (e.InputType)
            {
                case KeyboardInputType.Plus:
                    SetTemporalDeleteVisible(true);
                    break;
                case KeyboardInputType.Minus:
                    SetTemporalDeleteVisible(false);
                    break;
            }
        }

        private void SetTemporalDeleteVisible(bool visible)
        {
            this.tbTemporalDelete.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
            this.btTemporalDelete.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
        }

        private void btCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btSave_Click(object sender, RoutedEventArgs e)
        {
            this.SaveChanges();
        }

        /// <summary>
        /// Edited values are copied into both configuration objects before saving, so the save sees
        /// them. A failed save always shows its error, and only ErrPersistenciaNoActivada still
        /// leads to a commit, with false instead of true. Any other failure leaves the region open
        /// with the edits in place.
        /// </summary>
        private void SaveChanges()
        {
            this.configVisualization.RetrieveConfiguration(this.Controller.Scale.Configuration, this.Controller.Configuration);
            ResultFunction res = this.Controller.Scale.SaveConfiguration(false);
            if (res.Ok)
            {
                res = this.Controller.Scale.CommitChangesConfiguration(true);
                if (res.Ok)
                {
                    this.Controller.ShowResetWindow(false);
                    this.Close();
                }
                else
                    this.Controller.ShowMessagePopup(res.ErrorMessage);
            }
            else
            {
                this.Controller.ShowMessagePopup(res.ErrorMessage);
                // Persistence not being active is not fatal: the changes are still committed
                // without persisting.
                if (res.Error == TypeScaleError.ErrPersistenciaNoActivada)
                {
                    res = this.Controller.Scale.CommitChangesConfiguration(false);
                    if (res.Ok)
                    {
                        this.Controller.ShowResetWindow(false);
                        this.Close();
                    }
                    else
                        this.Controller.ShowMessagePopup(res.ErrorMessage);
                }

            }
        }

        /// <summary>
        /// Only the first click after loading enables Save and raises OptionsChanged; later clicks
        /// do nothing until the next showing disables Save again.
        /// </summary>
        private void Configuration_Click(object sender, RoutedEventArgs e)
        {
            if (!this.btSave.IsEnabled)
            {
                this.btSave.IsEnabled = true;
                this.SendOptionsChanged();
            }
        }

        /// <summary>
        /// Hides the region through the controller first, then notifies Closed subscribers.
        /// </summary>
        private void Close()
        {
            this.Controller.HideRegion(RegionType.SpecialOptions);
            this.SendClosed();
        }

        private void SendOptionsChanged()
        {
            if (this.OptionsChanged != null)
                this.OptionsChanged(this, new EventArgs());
        }

        private void SendClosed()
        {
            if (this.Closed != null)
                this.Closed(this, new EventArgs());
        }

        /// <summary>
        /// Explicit IRegion member forwarding to the element's own DataContext, so setting it
        /// through IRegion also changes Controller.
        /// </summary>
        object IRegion.DataContext
        {
            get { return this.DataContext; }
            set { this.DataContext = value; }
        }

    }
}
