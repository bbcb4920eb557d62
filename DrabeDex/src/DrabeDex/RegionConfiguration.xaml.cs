/*
 * Hosts the configuration screen, which switches between three sub-regions (scale settings,
 * calibration and automatic deletes) using tab buttons. Each tab is bound to a Comando whose
 * IsSelected marks the active one. Making the region visible initializes all three sub-regions,
 * records the current currency initials and opens the settings tab. Save commits the scale changes
 * with true, then copies the months value and display settings into the configuration and the
 * scale. Cancel commits with false, restores the recorded initials and reloads the configuration.
 * Either button hides the region, shows the reset window and raises Closed only when the commit
 * succeeds; otherwise the screen stays open with the error message.
 */
using EPELSA;
using System;
using System.Windows;
using System.Windows.Controls;

namespace DrabeDex
{
    /// <summary>
    /// Interaction logic for RegionConfiguration.xaml
    /// </summary>
    public partial class RegionConfiguration : UserControl, IRegionConfiguration
    {
        public RegionConfiguration()
        {
            InitializeComponent();

            // Exactly one Comando is selected at a time. Each Show* method sets all three flags,
            // and HandleKeyboardInput relies on cmdConfig.IsSelected.
            cmdConfig = new Comando() { Id = 1, Titulo = "Configuration", IsSelected = true };
            cmdCalibration = new Comando() { Id = 2, Titulo = "Calibration", IsSelected = false };
            cmdDeletes = new Comando() { Id = 3, Titulo = "Automatic deletes", IsSelected = false };

            tabConfig.DataContext = cmdConfig;
            tabCalibration.DataContext = cmdCalibration;
            tabGrandTotal.DataContext = cmdDeletes;

            tabConfig.Click += (sender, e) => ShowScaleConfig();
            tabCalibration.Click += (sender, e) => ShowCalibration();
            tabGrandTotal.Click += (sender, e) => ShowRemoveGrandTotal();

            btSave.Click += new RoutedEventHandler(btSave_Click);
            btCancel.Click += new RoutedEventHandler(btCancel_Click);
        }

        private Comando cmdConfig;
        private Comando cmdCalibration;
        private Comando cmdDeletes;

        /// <summary>
        /// Captured each time the region becomes visible, and written back by Cancel.
        /// </summary>
        private string oldInicialesMoneda = "";

        void btSave_Click(object sender, RoutedEventArgs e)
        {
            Controller.ShowTecladoAlfabetico(false);

            ResultFunction result = Controller.Scale.CommitChangesConfiguration(true);

            if (result.Ok)
            {
                // Takes the months value from the deletes sub-region, so it is 0 whenever the
                // checkbox there was cleared.
                Controller.Configuration.MaxMonthsTransactions = regionRemoveGrandTotal.MaxMonthsTransactions;
                // Saved before InitializeDisplay reloads the configuration, as Cancel does.
                Controller.Configuration.Save();
                Teclado.InicialesMonedaPpal = regionScaleConfig.ConfigVisualization.CurrencyInitials;
                Controller.Scale.Configuration.DecimalPoint = regionScaleConfig.ConfigVisualization.DecimalPoints;
                Controller.InitializeDisplay();
                // Recomputed from Scale.Configuration after its DecimalPoint has been set and the
                // display reinitialized.
                Controller.Scale.MinimumWeight = Controller.Scale.Configuration.GetMinimumWeight();
                Controller.HideRegion(RegionType.Configuration);
                // Passes whether the last calibration attempt in this session succeeded. Cancel
                // always passes false.
                Controller.ShowResetWindow(regionCalibration.IsCalibrationOk);
                SendClosed();
            }
            else
            {
                Controller.ShowMessagePopup(result.ErrorMessage);
            }
        }

        void btCancel_Click(object sender, RoutedEventArgs e)
        {
            Controller.ShowTecladoAlfabetico(false);

            ResultFunction result = Controller.Scale.CommitChangesConfiguration(false);

            if (result.Ok)
            {
                // Restores the initials recorded on opening, then saves before reloading the
                // configuration and rebuilding the display.
                Controller.Configuration.CurrencyInitials = oldInicialesMoneda;
                Controller.Configuration.Save();

                Controller.Configuration.Load();
                Controller.InitializeDisplay();
                Controller.HideRegion(RegionType.Configuration);
                Controller.ShowResetWindow(false);
                SendClosed();
            }
            else
            {
                Controller.ShowMessagePopup(result.ErrorMessage);
            }
        }

        #region IRegionConfiguration Members

        private bool isRegionVisible;

        public bool IsRegionVisible
        {
            get { return isRegionVisible; }
            set
            {
                // Acts only on a change, so the sub-regions are reset on each hidden-to-visible
                // transition and not when true is set again.
                if (isRegionVisible != value)
                {
                    isRegionVisible = value;
                    if (isRegionVisible)
                    {
                        regionScaleConfig.Initialize();
                        regionCalibration.Initialize();
                        regionRemoveGrandTotal.Initialize();

                        // Requires Controller to be available whenever the region is shown.
                        oldInicialesMoneda = Controller.Configuration.CurrencyInitials;

                        ShowScaleConfig();
                    }
                    this.Visibility = isRegionVisible ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        public IMainController Controller
        {
            get { return DataContext as IMainController; }
        }

        public void ShowScaleConfig()
        {
            cmdConfig.IsSelected = true;
            cmdCalibration.IsSelected = false;
            cmdDeletes.IsSelected = false;

            tbTitulo.Text = "Scale Configuration";
            regionScaleConfig.IsRegionVisible = true;
            regionCalibration.IsRegionVisible = false;
            regionRemoveGrandTotal.IsRegionVisible = false;
        }

        public void ShowCalibration()
        {
            cmdConfig.IsSelected = false;
            cmdCalibration.IsSelected = true;
            cmdDeletes.IsSelected = false;

            tbTitulo.Text = "Calibration";
            regionScaleConfig.IsRegionVisible = false;
            // Leaving the settings tab also closes its currency-initials popup. ShowScaleConfig
            // does not touch that popup.
            regionScaleConfig.HidePopupInicialesMoneda();
            regionCalibration.IsRegionVisible = true;
            regionRemoveGrandTotal.IsRegionVisible = false;
        }

        public void ShowRemoveGrandTotal()
        {
            cmdConfig.IsSelected = false;
            cmdCalibration.IsSelected = false;
            cmdDeletes.IsSelected = true;

            tbTitulo.Text = "Automatic deletes";
            regionScaleConfig.IsRegionVisible = false;
            regionScaleConfig.HidePopupInicialesMoneda();
            regionCalibration.IsRegionVisible = false;
            regionRemoveGrandTotal.IsRegionVisible = true;
        }

        /// <summary>
        /// Plus and Minus toggle the special panel only while the settings tab is active. All other
        /// inputs, and any input on other tabs, are ignored.
        /// </summary>
        public void HandleKeyboardInput(KeyboardInputEventArgs args)
        {
            if (cmdConfig.IsSelected)
            {
                switch (args.InputType)
                {
                    case KeyboardInputType.Plus:
                        regionScaleConfig.ShowSpecialPanel(true);
                        break;

                    case KeyboardInputType.Minus:
                        regionScaleConfig.ShowSpecialPanel(false);
                        break;
                }
            }
        }

        #endregion

        public event EventHandler<EventArgs> Closed;

        /// <summary>
        /// Raised only after a successful save or cancel.
        /// </summary>
        private void SendClosed()
        {
            if (Closed != null)
            {
                Closed(this, new EventArgs());
            }
        }
    }
}
