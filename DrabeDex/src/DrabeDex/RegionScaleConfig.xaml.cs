/*
 * A user control that edits a scale's configuration. Initialize loads the configuration from the
 * scale and copies it, together with the controller's configuration, into a ConfigVisualization
 * that becomes the data context of root. Each setting panel's mouse-up places the shared
 * PanelComandos popup and refills the shared commands list with the choices for that one setting.
 * Picking a choice writes it into ConfigVisualization, chosen by commands.CurrentType, and enables
 * Apply when the value changed. Apply clones the scale configuration and fills the clone from the
 * edits, then saves it. On failure it rolls back, hides the region and shows the reset window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using EPELSA;
using System.Windows.Threading;

namespace DrabeDex
{
	/// <summary>
	/// Interaction logic for RegionScaleConfig.xaml
	/// </summary>
	public partial class RegionScaleConfig : UserControl, IRegionScaleConfig
	{
		#region Variables
		
			/// <summary>
			/// Backing field for IsRegionVisible. It starts false, so the first assignment of true
			/// changes Visibility.
			/// </summary>
			private bool isRegionVisible;
			/// <summary>
			/// One command list shared by every setting. SetCommands replaces what it offers, and
			/// its CurrentType tells the selection handler which field the chosen command belongs
			/// to.
			/// </summary>
			private ScaleconfigCommands commands;
			/// <summary>
			/// Created once here and refilled by each Initialize call. Edits collect in it until
			/// Apply copies them into a configuration clone.
			/// </summary>
			private ConfigVisualization configVisualization;
		
		#endregion
		
		#region Builders

            public RegionScaleConfig()
		    {
			    this.InitializeComponent();

                commands = new ScaleconfigCommands();
                // The list box is bound once to the shared commands object. The panel handlers
                // refill that object through SetCommands instead of rebinding.
                ListBoxComandos.ItemsSource = commands;
                ListBoxComandos.ItemSelelected += new ItemSelectedEventHandler(ListBoxComandos_ItemSelelected);
                this.btApplyChanges.Click += new RoutedEventHandler(btApplyChanges_Click);

                // Each setting panel opens the command popup on PreviewMouseUp, with a height,
                // arrow and margin tuned to that panel.
                PanelDecimals.PreviewMouseUp += new MouseButtonEventHandler(PanelDecimals_PreviewMouseUp);
                PanelCurrencyInitials.PreviewMouseUp += new MouseButtonEventHandler(PanelCurrencyInitials_PreviewMouseUp);
                PanelCellGain.PreviewMouseUp += new MouseButtonEventHandler(PanelCellGain_PreviewMouseUp);
                PanelCapacity.PreviewMouseUp += new MouseButtonEventHandler(PanelCapacity_PreviewMouseUp);
                PanelModel.PreviewMouseUp += new MouseButtonEventHandler(PanelModel_PreviewMouseUp);
                PanelInitialZero.PreviewMouseUp += new MouseButtonEventHandler(PanelInitialZero_PreviewMouseUp);
                PanelKeyZero.PreviewMouseUp += new MouseButtonEventHandler(PanelKeyZero_PreviewMouseUp);
                PanelCellSampleRate.PreviewMouseUp += new MouseButtonEventHandler(PanelCellSampleRate_PreviewMouseUp);
                PanelStabilityDivisions.PreviewMouseUp += new MouseButtonEventHandler(PanelStabilityDivisions_PreviewMouseUp);
                PanelZeroDivisions.PreviewMouseUp += new MouseButtonEventHandler(PanelZeroDivisions_PreviewMouseUp);
                PanelZeroTime.PreviewMouseUp += new MouseButtonEventHandler(PanelZeroTime_PreviewMouseUp);
                
                this.configVisualization = new ConfigVisualization();

                btOk.Click += new RoutedEventHandler(btOk_Click);
                PopupCurrencyInitials.OnPanelClosed += new EventHandler(PopupCurrencyInitials_OnPanelClosed);

                // Label texts come from Strings.Get by key, not from the markup.
                tbLabelCellSampleRate.Text = Strings.Get("sCellSampleRate");
                tbLabelZeroKey.Text = Strings.Get("sZeroKey");
                chkModeSold.Content = Strings.Get("sModeSold");
                btApplyChanges.Content = Strings.Get("sApplyChanges");
                chkCurrencyRound.Content = Strings.Get("sCurrencyRound5");
		    }
			
		#endregion

        #region IRegionScaleConfig Members

            public ConfigVisualization ConfigVisualization
            {
                get
                {
                    return this.configVisualization;
                }
            }

            /// <summary>
            /// Controller is read from DataContext, so DataContext must hold an IMainController
            /// before this runs or the first line throws. Apply is disabled at the end, so it only
            /// becomes enabled by a later edit.
            /// </summary>
            public void Initialize()
            {
                this.Controller.Scale.LoadConfiguration();
                this.configVisualization.SetConfiguration(this.Controller.Scale.Configuration, Controller.Configuration);
                this.root.DataContext = this.configVisualization;

                this.btApplyChanges.IsEnabled = false;
            }

            /// <summary>
            /// Handles a choice from the popup list. A value that is not an IComando changes
            /// nothing, but the popup is still hidden at the end. Decimals compare by Id, while
            /// every other setting compares by Titulo, the command's title string. Apply is enabled
            /// only when the value differs: choosing the capacity already shown leaves Apply as it
            /// was.
            /// </summary>
            void ListBoxComandos_ItemSelelected(object sender, ItemSelectedEventArgs e)
            {
                IComando cmd;

                cmd = e.Value as IComando;

                if (cmd != null)
                {
                    // CurrentType is whatever the last SetCommands call set, which is the panel
                    // that opened the popup.
                    switch (commands.CurrentType)
                    {
                        case ConfigCommandsType.Decimals:
                            if (this.ConfigVisualization.DecimalPoints != cmd.Id)
                            {
                                this.ConfigVisualization.DecimalPoints = cmd.Id;
                                this.btApplyChanges.IsEnabled = true;
                            }

                            break;
                        case ConfigCommandsType.Currency:
                            {
                                string sOldInitials;

                                // The old initials are kept so that, after the inner switch, a
                                // real change can be told apart from choosing the same symbol
                                // again.
                                sOldInitials = this.ConfigVisualization.CurrencyInitials;

                                switch (cmd.Id)
                                {
                                    case ScaleconfigCommands.CMD_CURRENCY_EURO: this.ConfigVisualization.CurrencyInitials = "€"; break;
                                    case ScaleconfigCommands.CMD_CURRENCY_DOLLAR: this.ConfigVisualization.CurrencyInitials = "$"; break;
                                    case ScaleconfigCommands.CMD_CURRENCY_POUND: this.ConfigVisualization.CurrencyInitials = "£"; break;
                                    case ScaleconfigCommands.CMD_CURRENCY_WON: this.ConfigVisualization.CurrencyInitials = "₩"; break;
                                    case ScaleconfigCommands.CMD_CURRENCY_YEN: this.ConfigVisualization.CurrencyInitials = "¥"; break;
                                    case ScaleconfigCommands.CMD_CURRENCY_ZLOTY: this.ConfigVisualization.CurrencyInitials = "zł"; break;
                                    // This choice does not set the initials here. It opens the
                                    // initials popup with the alphabetic keyboard, and btOk_Click
                                    // applies the typed text later. So the comparison after this
                                    // switch sees no change for this case.
                                    case ScaleconfigCommands.CMD_CURRENCY_OTHERS:

                                        this.PopupCurrencyInitials.Visibility = Visibility.Visible;
                                        Controller.ShowTecladoAlfabetico(true);

                                        // Clearing and focusing run at SystemIdle priority, after
                                        // the popup has become visible and been laid out. Keyboard
                                        // focus cannot move into an element that is not yet
                                        // visible.
                                        this.Dispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new System.Threading.ThreadStart(delegate
                                        {
                                            this.tboxInitials.Text = "";
                                            Keyboard.Focus(this.tboxInitials);
                                        }));

                                        break;
                                }

                                if (sOldInitials != this.ConfigVisualization.CurrencyInitials)
                                    this.btApplyChanges.IsEnabled = true;
                            }
                            break;
                        case ConfigCommandsType.CellGain:
                            if (this.ConfigVisualization.CellGain != cmd.Titulo)
                            {
                                this.ConfigVisualization.CellGain = cmd.Titulo;
                                this.btApplyChanges.IsEnabled = true;
                            }
                            break;
                        case ConfigCommandsType.Capacity:
                            if (this.ConfigVisualization.Capacity != cmd.Titulo)
                            {
                                this.ConfigVisualization.Capacity = cmd.Titulo;
                                this.btApplyChanges.IsEnabled = true;
                            }
                            break;
                        case ConfigCommandsType.Model:
                            if (this.ConfigVisualization.Model != cmd.Titulo)
                            {
                                this.ConfigVisualization.Model = cmd.Titulo;
                                this.btApplyChanges.IsEnabled = true;
                            }
                            break;
                        case ConfigCommandsType.InitialZero:
                            if (this.ConfigVisualization.InitialZero != cmd.Titulo)
                            {
                                this.ConfigVisualization.InitialZero = cmd.Titulo;
                                this.btApplyChanges.IsEnabled = true;
                            }
                            break;
                        case ConfigCommandsType.KeyZero:
                            if (this.ConfigVisualization.KeyZero != cmd.Titulo)
                            {
                                this.ConfigVisualization.KeyZero = cmd.Titulo;
                                this.btApplyChanges.IsEnabled = true;
                            }
                            break;
                        case ConfigCommandsType.CellSampleRate:
                            if (this.ConfigVisualization.CellSampleRate != cmd.Titulo)
                            {
                                this.ConfigVisualization.CellSampleRate = cmd.Titulo;
                                this.btApplyChanges.IsEnabled = true;
                            }
                            break;
                        case ConfigCommandsType.FollowingZeroDivisions:
                            if (this.ConfigVisualization.FollowingZeroDivisions != cmd.Titulo)
                            {
                                this.ConfigVisualization.FollowingZeroDivisions = cmd.Titulo;
                                this.btApplyChanges.IsEnabled = true;
                            }
                            break;
                        case ConfigCommandsType.TimeZeroFollow:
                            if (this.ConfigVisualization.FollowingZeroTime != cmd.Titulo)
                            {
                                this.ConfigVisualization.FollowingZeroTime = cmd.Titulo;
                                this.btApplyChanges.IsEnabled = true;
                            }
                            break;
                        case ConfigCommandsType.StabilityDivisions:
                            if (this.ConfigVisualization.StabilityDivisions != cmd.Titulo)
                            {
                                this.ConfigVisualization.StabilityDivisions = cmd.Titulo;
                                this.btApplyChanges.IsEnabled = true;
                            }
                            break;
                        // Besides the list, the sold-mode checkbox path in Configuration_Click
                        // also writes ModeSold.
                        case ConfigCommandsType.SoldMode:
                            if (this.ConfigVisualization.ModeSold != cmd.Titulo)
                            {
                                this.ConfigVisualization.ModeSold = cmd.Titulo;
                                this.btApplyChanges.IsEnabled = true;
                            }
                            break;
                    }
                }

                // Hidden rather than Collapsed, so the popup keeps its layout slot.
                PanelComandos.Visibility = Visibility.Hidden;
            }

		    #region State

                /// <summary>
                /// Null when DataContext is not an IMainController, in which case every member that
                /// uses Controller throws.
                /// </summary>
                public IMainController Controller
                {
                    get
                    {
                        return this.DataContext as IMainController;
                    }
                }

                /// <summary>
                /// Visibility is touched only when the value actually changes. false maps to
                /// Collapsed, so the hidden region takes no layout space.
                /// </summary>
                public bool IsRegionVisible
                {
                    get
                    {
                        return isRegionVisible;
                    }
                    set
                    {
                        if (isRegionVisible != value)
                        {
                            this.isRegionVisible = value;

                            this.Visibility = isRegionVisible ? Visibility.Visible : Visibility.Collapsed;
                        }
                    }
                }

                /// <summary>
                /// The explicit interface member forwards to the element's own DataContext. Setting
                /// it through IRegion therefore also changes what Controller returns.
                /// </summary>
                object IRegion.DataContext
                {
                    get
                    {
                        return this.DataContext;
                    }
                    set
                    {
                        this.DataContext = value;
                    }
                }

            #endregion

            #region Handlers

                /// <summary>
                /// Height, arrow side and margin line the popup up next to its panel. SetCommands
                /// runs before Show so the popup opens with the right list. The other panel
                /// handlers below follow the same pattern with their own numbers.
                /// </summary>
                private void PanelDecimals_PreviewMouseUp(object sender, MouseButtonEventArgs e)
                {
                    PanelComandos.Height = 210;
                    PanelComandos.PosicionFlecha = PosicionFlecha.IzdaCentro;
                    PanelComandos.Margin = new Thickness(360, -5, 0, 0);

                    commands.SetCommands(ConfigCommandsType.Decimals);

                    PanelComandos.Show();
                }

                private void PanelCurrencyInitials_PreviewMouseUp(object sender, MouseButtonEventArgs e)
                {
                    PanelComandos.Height = 350;
                    PanelComandos.PosicionFlecha = PosicionFlecha.IzdaCentro;
                    PanelComandos.Margin = new Thickness(360, -42, 0, 0);

                    commands.SetCommands(ConfigCommandsType.Currency);

                    PanelComandos.Show();
                }

                private void PanelCellGain_PreviewMouseUp(object sender, MouseButtonEventArgs e)
                {
                    PanelComandos.Height = 160;
                    PanelComandos.PosicionFlecha = PosicionFlecha.DchaCentro;
                    PanelComandos.Margin = new Thickness(360, 145, 0, 0);

                    commands.SetCommands(ConfigCommandsType.CellGain);

                    PanelComandos.Show();
                }

                private void PanelCapacity_PreviewMouseUp(object sender, MouseButtonEventArgs e)
                {
                    PanelComandos.Height = 390;
                    PanelComandos.PosicionFlecha = PosicionFlecha.IzdaCentro;
                    PanelComandos.Margin = new Thickness(360, 12, 0, 0);

                    commands.SetCommands(ConfigCommandsType.Capacity);

                    PanelComandos.Show();
                }

                private void PanelModel_PreviewMouseUp(object sender, MouseButtonEventArgs e)
                {
                    PanelComandos.Height = 170;
                    PanelComandos.PosicionFlecha = PosicionFlecha.IzdaCentro;
                    PanelComandos.Margin = new Thickness(360, 155, 0, 0);

                    commands.SetCommands(ConfigCommandsType.Model);

                    PanelComandos.Show();
                }

                private void PanelInitialZero_PreviewMouseUp(object sender, MouseButtonEventArgs e)
                {
                    PanelComandos.Height = 160;
                    PanelComandos.PosicionFlecha = PosicionFlecha.IzdaCentro;
                    PanelComandos.Margin = new Thickness(360, 200, 0, 0);

                    commands.SetCommands(ConfigCommandsType.InitialZero);

                    PanelComandos.Show();
                }

                private void PanelKeyZero_PreviewMouseUp(object sender, MouseButtonEventArgs e)
                {
                    PanelComandos.Height = 160;
                    PanelComandos.PosicionFlecha = PosicionFlecha.IzdaCentro;
                    PanelComandos.Margin = new Thickness(360, 232, 0, 0);

                    commands.SetCommands(ConfigCommandsType.KeyZero);

                    PanelComandos.Show();
                }

                private void PanelCellSampleRate_PreviewMouseUp(object sender, MouseButtonEventArgs e)
                {
                    PanelComandos.Height = 195;
                    PanelComandos.PosicionFlecha = PosicionFlecha.DchaCentro;
                    PanelComandos.Margin = new Thickness(360, 94, 0, 0);

                    commands.SetCommands(ConfigCommandsType.CellSampleRate);

                    PanelComandos.Show();
                }

                private void PanelStabilityDivisions_PreviewMouseUp(object sender, MouseButtonEventArgs e)
                {
                    PanelComandos.Height = 255;
                    PanelComandos.PosicionFlecha = PosicionFlecha.DchaCentro;
                    PanelComandos.Margin = new Thickness(360, 35, 0, 0);

                    commands.SetCommands(ConfigCommandsType.StabilityDivisions);

                    PanelComandos.Show();
                }

                private void PanelZeroTime_PreviewMouseUp(object sender, MouseButtonEventArgs e)
                {
                    PanelComandos.Height = 255;
                    PanelComandos.PosicionFlecha = PosicionFlecha.DchaCentro;
                    PanelComandos.Margin = new Thickness(360, 0, 0, 0);

                    commands.SetCommands(ConfigCommandsType.TimeZeroFollow);

                    PanelComandos.Show();
                }

                private void PanelZeroDivisions_PreviewMouseUp(object sender, MouseButtonEventArgs e)
                {
                    PanelComandos.Height = 255;
                    PanelComandos.PosicionFlecha = PosicionFlecha.DchaCentro;
                    PanelComandos.Margin = new Thickness(360, -25, 0, 0);

                    commands.SetCommands(ConfigCommandsType.FollowingZeroDivisions);

                    PanelComandos.Show();
                }

                /// <summary>
                /// Plus shows the special panel and Minus hides it. Hidden keeps its space, whereas
                /// ShowSpecialPanel(false) collapses it. Any other input type is ignored.
                /// </summary>
                public void HandleKeyboardInput(KeyboardInputEventArgs args)
                {
                    switch (args.InputType)
                    {
                        case KeyboardInputType.Plus:
                            PanelSpecial.Visibility = Visibility.Visible;
                            break;
                        case KeyboardInputType.Minus:
                            PanelSpecial.Visibility = Visibility.Hidden;
                            break;
                    }
                }

                public void ShowSpecialPanel(bool value)
                {
                    this.PanelSpecial.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                }

                /// <summary>
                /// Any click routed here hides the command popup. For the sold-mode checkbox, the
                /// SoldMode commands are loaded only to look up a title by id. Checked picks the
                /// 1000 ms command and unchecked picks the 0 ms one, and that title is stored in
                /// ModeSold. Apply is enabled even when the title is unchanged.
                /// </summary>
                void Configuration_Click(object sender, RoutedEventArgs e)
                {
                    PanelComandos.Visibility = Visibility.Hidden;

                    if (sender == this.chkModeSold)
                    {
                        this.btApplyChanges.IsEnabled = true;
                        this.commands.SetCommands(ConfigCommandsType.SoldMode);

                        Comando comandoPesado = (this.chkModeSold.IsChecked.Value) ? this.commands.GetComandoByID(ScaleconfigCommands.CMD_MODESOLD_1000MS) : this.commands.GetComandoByID(ScaleconfigCommands.CMD_MODESOLD_0MS);
                        this.ConfigVisualization.ModeSold = comandoPesado.Titulo;
                    }
                }

                /// <summary>
                /// Same pattern as the setting panels, but placed with a left margin of 190 instead
                /// of 360.
                /// </summary>
                private void PanelSoldMode_MouseUp(object sender, MouseButtonEventArgs e)
                {
                    PanelComandos.Height = 160;
                    PanelComandos.PosicionFlecha = PosicionFlecha.DchaCentro;
                    PanelComandos.Margin = new Thickness(190, 215, 0, 0);

                    commands.SetCommands(ConfigCommandsType.SoldMode);

                    PanelComandos.Show();
                }
            
                /// <summary>
                /// Confirms the typed initials: the keyboard and popup are always hidden. Empty
                /// text keeps the old initials, and Apply is enabled only if the text differs from
                /// the current value.
                /// </summary>
                void btOk_Click(object sender, RoutedEventArgs e)
                {
                    Controller.ShowTecladoAlfabetico(false);

                    this.PopupCurrencyInitials.Visibility = Visibility.Hidden;

                    if (!string.IsNullOrEmpty(this.tboxInitials.Text) && this.ConfigVisualization.CurrencyInitials != this.tboxInitials.Text)
                    {
                        this.ConfigVisualization.CurrencyInitials = this.tboxInitials.Text;
                        this.btApplyChanges.IsEnabled = true;
                    }
                }

                /// <summary>
                /// Any click enables Apply, even one that toggles the checkbox back to its loaded
                /// state.
                /// </summary>
                private void CurrencyRoundTo5_Click(object sender, RoutedEventArgs e)
                {
                    this.btApplyChanges.IsEnabled = true;
                }

                /// <summary>
                /// Closing the initials popup any other way also hides the alphabetic keyboard,
                /// without taking the typed text.
                /// </summary>
                void PopupCurrencyInitials_OnPanelClosed(object sender, EventArgs e)
                {
                    HidePopupInicialesMoneda();
                }

                /// <summary>
                /// The edits are written into a clone of the scale's configuration, not into the
                /// object the scale holds. RetrieveConfiguration fills both the clone and the
                /// controller configuration, then SaveConfiguration is called with true.
                /// </summary>
                void btApplyChanges_Click(object sender, RoutedEventArgs e)
                {
                    ScaleConfiguration config;

                    config = this.Controller.Scale.Configuration.Clone();

                    this.configVisualization.RetrieveConfiguration(config, this.Controller.Configuration);

                    var resultado = this.Controller.Scale.SaveConfiguration(config, true);
                    
                    if (!resultado.Ok)
                    {
                        // On failure, after the message the scale's changes are committed with
                        // false, the configuration region is hidden and the reset window is shown,
                        // in that order.
                        this.Controller.ShowMessagePopup(resultado.ErrorMessage);

                        this.Controller.Scale.CommitChangesConfiguration(false);

                        Controller.HideRegion(RegionType.Configuration);
                        Controller.ShowResetWindow(false);
                    }
                    else
                    {
                        // The controller configuration is persisted only after the scale save
                        // succeeded. Apply is disabled until the next edit.
                        this.Controller.Configuration.Save();
                        this.btApplyChanges.IsEnabled = false;
                    }
                }

                /// <summary>
                /// Hides the alphabetic keyboard and the initials popup without applying
                /// tboxInitials. It is public so callers outside this control can close the popup.
                /// </summary>
                public void HidePopupInicialesMoneda()
                {
                    Controller.ShowTecladoAlfabetico(false);
                    this.PopupCurrencyInitials.Visibility = Visibility.Hidden;
                }

            #endregion

        #endregion
	}
}
