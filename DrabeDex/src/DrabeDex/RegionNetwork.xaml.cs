/*
 * Edits the serial port, baud rate, server and printer settings in the controller's Configuration,
 * taking the controller from the DataContext. Buttons and panels open shared popups and first
 * record in currentPopupType which setting is being chosen, so each popup's selection handler
 * knows which field to write. Any real change enables Save and raises OptionsChanged. Choosing a
 * network server, or leaving its text box by keyboard, starts a connection test on the controller,
 * and its completion event updates a spinner and OK/error icons. Choosing a local server also
 * rewrites a ScalePos config file beside the executable. Save persists through the controller and
 * Cancel reloads the configuration; both then hide the region and raise Closed.
 */
using System;
using DrabeDex;
using System.Data.SqlClient;
using System.Configuration;
using System.Drawing.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.IO;
using EPELSA;

namespace DrabeDex
{
    public partial class RegionNetwork : UserControl, IRegionNetwork
    {
        /// <summary>
        /// Identifies the open popup. It is set before Show because PopupPrinters, PopupServers and
        /// PanelComandos are each shared by two settings.
        /// </summary>
        enum PopupType { PortSelection, BaudSelection, LocalServerSelection, NetworkServerSelection, ReceiptPrinter, PackingPrinter }

        /// <summary>
        /// Item source of ListBoxComandos. It is refilled with either port numbers or baud rates
        /// just before the panel opens.
        /// </summary>
        PortCommands commands;

        /// <summary>
        /// Backing field for IsRegionVisible, whose setter acts only when the value actually
        /// changes.
        /// </summary>
        bool isRegionVisible;

        PopupType currentPopupType;

        /// <summary>
        /// Server tests started and not yet completed; only the last one's result is shown.
        /// </summary>
        int serverTestsRunning;

        /// <summary>
        /// Wires the control events once. The TextChanged handlers of the server and printer text
        /// boxes are attached only while the region is visible, in IsRegionVisible.
        /// </summary>
        public RegionNetwork()
        {
            InitializeComponent();

            commands = new PortCommands();

            this.ListBoxComandos.ItemsSource = commands;

            this.PanelPort.PreviewMouseUp += new MouseButtonEventHandler(PanelPort_PreviewMouseUp);
            this.PanelBauds.PreviewMouseUp += new MouseButtonEventHandler(PanelBauds_PreviewMouseUp);

            this.ListBoxComandos.ItemSelelected += new ItemSelectedEventHandler(ListBoxComandos_ItemSelelected);

            this.btLocalServer.Click += new RoutedEventHandler(btLocalServer_Click);
            this.btNetworkServer.Click += new RoutedEventHandler(btNetworkServer_Click);

            this.PopupServers.ServerSelected += new ItemSelectedEventHandler(PopupServers_ServerSelected);
            this.btReceiptPrinter.Click += new RoutedEventHandler(btReceiptPrinter_Click);
            this.btPackingPrinter.Click += new RoutedEventHandler(btPackingPrinter_Click);

            this.PopupPrinters.PrinterSelected += new ItemSelectedEventHandler(PopupPrinters_PrinterSelected);
            this.tBoxNetworkServer.OnExitPorTeclado += new EventHandler<TeclaPulsadaEventArgs>(tBoxNetworkServer_OnExitPorTeclado);

            this.btSave.Click += new RoutedEventHandler(btSave_Click);
            this.btCancel.Click += new RoutedEventHandler(btCancel_Click);

            // Label texts are looked up by key through Strings.
            tbVersionLabel.Text = Strings.Get("sFirmwareVersion");
            tbVersionDateLabel.Text = Strings.Get("sVersionDate");
            tbPasswordIdLabel.Text = Strings.Get("sPasswordId");
            tbAccessCountLabel.Text = Strings.Get("sAccessCount");
            tbAccessDateLabel.Text = Strings.Get("sLastAccessDate");
        }

        void btReceiptInfo_Click(object sender, RoutedEventArgs e)
        {

            // Passes the configured receipt printer name to the info popup.
            this.PopupPrinterInfo.Show(this.Controller.Configuration.ReceiptPrinter);
        }

        void btPackingPrinter_Click(object sender, RoutedEventArgs e)
        {
            currentPopupType = PopupType.PackingPrinter;
            this.PopupPrinters.Show();
        }

        void btReceiptPrinter_Click(object sender, RoutedEventArgs e)
        {
            currentPopupType = PopupType.ReceiptPrinter;
            this.PopupPrinters.Show();
        }

        void PopupPrinters_PrinterSelected(object sender, ItemSelectedEventArgs e)
        {
            // printerName is null when the selected value is not a string. A field is written, and
            // Save enabled, only when the name differs, so picking the current printer again
            // changes nothing.
            string printerName = e.Value as string;
            switch (this.currentPopupType)
            {
                case PopupType.ReceiptPrinter:
                    if (this.Controller.Configuration.ReceiptPrinter != printerName)
                    {
                        this.Controller.Configuration.ReceiptPrinter = printerName;
                        SetBotonSaveEnabled(true);
                    }
                    break;

                case PopupType.PackingPrinter:
                    if (this.Controller.Configuration.PackingPrinter != printerName)
                    {
                        this.Controller.Configuration.PackingPrinter = printerName;
                        SetBotonSaveEnabled(true);
                    }
                   
                    break;
            }
        }

        void btLocalServer_Click(object sender, RoutedEventArgs e)
        {
            // Places the shared server popup beside the local-server field. The network button
            // uses a lower top offset: 130 instead of 91.
            this.PopupServers.Margin = new Thickness(360, 91, 0, 0);
            currentPopupType = PopupType.LocalServerSelection;
            this.PopupServers.Show();
        }

        void btNetworkServer_Click(object sender, RoutedEventArgs e)
        {
            this.PopupServers.Margin = new Thickness(360, 130, 0, 0);
            currentPopupType = PopupType.NetworkServerSelection;
            this.PopupServers.Show();
        }

        void PopupServers_ServerSelected(object sender, ItemSelectedEventArgs e)
        {
            // A network choice goes through TestServerConnection, which also stores it. A local
            // choice is stored directly and pushed into the ScalePos config file.
            if (currentPopupType == PopupType.NetworkServerSelection)
            {
                TestServerConnection((((ServidorSQL)e.Value).NombreInstancia));
            }
            else if(currentPopupType == PopupType.LocalServerSelection)
            {
                ServidorSQL selectedServer = e.Value as ServidorSQL;
                if (selectedServer != null)
                {
                    this.Controller.Configuration.LocalServer = selectedServer.NombreInstancia;
                    this.ActualizarConfiguracionServidorLocalScalePos(selectedServer.NombreInstancia);
                }
            }
        }

        /// <summary>
        /// Looks for ScalePos.exe.config, then ScalePos.config, in the application base directory
        /// and returns if neither exists. LocalConnection is rewritten only when its data source is
        /// non-empty and differs case-insensitively from the chosen instance. SharedConnection is
        /// rewritten too if it pointed at that same old server. Both keep their database names. For
        /// example, Data Source=PC1 with Initial Catalog=Shop becomes a string for the chosen
        /// instance with Initial Catalog=Shop. Any exception is swallowed, so the user sees no
        /// error.
        /// </summary>
        private void ActualizarConfiguracionServidorLocalScalePos(string nombreInstancia)
        {
            try
            {
                string filePath = AppDomain.CurrentDomain.BaseDirectory + "ScalePos.exe.config";

                if (!File.Exists(filePath))
                {
                    filePath = AppDomain.CurrentDomain.BaseDirectory + "ScalePos.config";

                    if (!File.Exists(filePath))
                    {
                        return;
                    }
                }

                ExeConfigurationFileMap configFile = new ExeConfigurationFileMap() { ExeConfigFilename = filePath };

                System.Configuration.Configuration config = ConfigurationManager.OpenMappedExeConfiguration(configFile, ConfigurationUserLevel.None);

                if (config.ConnectionStrings.ConnectionStrings["LocalConnection"] != null)
                {
                    string conString = config.ConnectionStrings.ConnectionStrings["LocalConnection"].ConnectionString;

                    // The SqlConnection is only constructed to parse the string; it is never
                    // opened.
                    SqlConnection sqlCon = new SqlConnection(conString);

                    string file_server = sqlCon.DataSource.ToLower();
                    
                    // The comparison uses the lower-cased DataSource against the lower-cased
                    // instance name, so a change of letter case alone does not trigger a rewrite.
                    if (!String.IsNullOrEmpty(file_server) && !file_server.Equals(nombreInstancia.ToLower()))
                    {
                        config.ConnectionStrings.ConnectionStrings["LocalConnection"].ConnectionString = BuildConnectionString(nombreInstancia, sqlCon.Database);

                        ConnectionStringSettings sharedSettings = config.ConnectionStrings.ConnectionStrings["SharedConnection"];
                        string sharedConString = (sharedSettings != null) ? sharedSettings.ConnectionString : null;

                        if (sharedConString != null)
                        {
                            SqlConnection sharedSqlCon = new SqlConnection(sharedConString);

                            // SharedConnection follows LocalConnection only when both used the
                            // same server. A shared database on another server keeps its own data
                            // source.
                            if (sharedSqlCon.DataSource.ToLower().Equals(file_server))
                            {
                                config.ConnectionStrings.ConnectionStrings["SharedConnection"].ConnectionString = BuildConnectionString(nombreInstancia, sharedSqlCon.Database);
                            }
                        }

                        // Modified mode saves only the settings that changed, and the write
                        // happens only on this path.
                        config.Save(ConfigurationSaveMode.Modified);
                    }

                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Builds a Windows-authentication string with a 5-second connect timeout and multiple
        /// active result sets enabled. Null names become empty strings rather than failing.
        /// </summary>
        private string BuildConnectionString(string serverName, string databaseName)
        {
            SqlConnectionStringBuilder sb = new SqlConnectionStringBuilder();
            sb.DataSource = serverName ?? String.Empty;
            sb.InitialCatalog = databaseName ?? String.Empty;
            sb.IntegratedSecurity = true;
            sb.ConnectTimeout = 5;
            sb.MultipleActiveResultSets = true;
            return sb.ToString();
        }

        void tBoxNetworkServer_OnExitPorTeclado(object sender, TeclaPulsadaEventArgs e)
        {
            // Tests whatever the box holds, including empty text, which clears NetworkServer.
            TestServerConnection(this.tBoxNetworkServer.Text);
        }

        /// <summary>
        /// Stores the name as NetworkServer before any test. IsConnectedToServer becomes true only
        /// for a non-empty name that differs, by exact case-sensitive comparison, from LocalServer.
        /// For example, NetworkServer "srv" with LocalServer "srv" gives false. Both icons are then
        /// hidden. An empty name stops here without starting a test.
        /// </summary>
        void TestServerConnection(string serverName)
        {

            this.Controller.Configuration.NetworkServer = serverName;

            if (!String.IsNullOrEmpty(this.Controller.Configuration.NetworkServer) && this.Controller.Configuration.NetworkServer != this.Controller.Configuration.LocalServer)
            {
                this.Controller.Configuration.IsConnectedToServer = true;
            }
            else
            {
                this.Controller.Configuration.IsConnectedToServer = false;
            }

            this.ImageConnectionOK.Visibility = Visibility.Hidden;
            this.ImageConnectionError.Visibility = Visibility.Hidden;

            if (!String.IsNullOrEmpty(serverName))
            {
                this.spinTestProgress.IsActive = true;
                this.spinTestProgress.Visibility = Visibility.Visible;
                // The handler is attached once for the tests running and detached when the last
                // of them completes.
                if (this.serverTestsRunning++ == 0)
                    this.Controller.TestServerConectionCompleted += new EventHandler<TestLocalConnectionCompletedEventArgs>(Controller_TestServerConectionCompleted);
                // The test runs inside the controller, and its result comes back through
                // TestServerConectionCompleted.
                this.Controller.TestNetworkServer(this.Controller.Configuration.NetworkServer);
            }
        }

        /// <summary>
        /// Example: two quick tests raise the counter to 2. The first completion lowers it to 1 and
        /// returns. The second lowers it to 0, detaches the handler, stops the spinner and shows
        /// only its own result.
        /// </summary>
        void Controller_TestServerConectionCompleted(object sender, TestLocalConnectionCompletedEventArgs e)
        {
            // An earlier test's result is stale while a later test still runs.
            if (--this.serverTestsRunning > 0)
                return;
            // Removal with a new delegate works because delegates compare equal when they have the
            // same target and method.
            this.Controller.TestServerConectionCompleted -= new EventHandler<TestLocalConnectionCompletedEventArgs>(Controller_TestServerConectionCompleted);
            this.spinTestProgress.IsActive = false;
            this.spinTestProgress.Visibility = Visibility.Hidden;
            if (e.Ok)
            {
                this.ImageConnectionOK.Visibility = Visibility.Visible;
                this.ImageConnectionError.Visibility = Visibility.Hidden;
            }
            else
            {
                this.ImageConnectionOK.Visibility = Visibility.Hidden;
                this.ImageConnectionError.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Null whenever the DataContext is not an IMainController. The handlers here dereference
        /// it without a check.
        /// </summary>
        public IMainController Controller
        {
            get
            {
                return this.DataContext as IMainController;
            }
        }

        /// <summary>
        /// The port and baud pickers share PanelComandos. The list is refilled and the panel is
        /// placed under the clicked row, at top offset 17 for port and 49 for bauds.
        /// </summary>
        void PanelPort_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            this.currentPopupType = PopupType.PortSelection;
            this.PanelComandos.Margin = new Thickness(270, 17, 0, 0);
            this.PanelComandos.Height = 250;

            this.commands.SetCommandsPortNumber();
            this.PanelComandos.Show();
        }

        void PanelBauds_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            this.currentPopupType = PopupType.BaudSelection;
            this.PanelComandos.Margin = new Thickness(270, 49, 0, 0);
            this.PanelComandos.Height = 250;
            this.commands.SetCommandsBauds();
            this.PanelComandos.Show();
        }

        void ListBoxComandos_ItemSelelected(object sender, ItemSelectedEventArgs e)
        {
            // Comando.Titulo is written as the port or baud value. The panel is hidden after every
            // selection, even when the value did not change.
            Comando comando = e.Value as Comando;

            switch (this.currentPopupType)
            {
                case PopupType.PortSelection:
                    if (this.Controller.Configuration.Port != comando.Titulo)
                    {
                        this.Controller.Configuration.Port = comando.Titulo;
                        SetBotonSaveEnabled(true);
                    }
                    break;

                case PopupType.BaudSelection:
                    if (this.Controller.Configuration.Bauds != comando.Titulo)
                    {
                        this.Controller.Configuration.Bauds = comando.Titulo;
                        SetBotonSaveEnabled(true);
                    }
                    break;

            }
            this.PanelComandos.Hide();
        }

        /// <summary>
        /// On a real change, the setter rebinds the firmware panel to the controller and shows or
        /// collapses the region. On showing, it reads firmware info from the scale if the scale is
        /// connected. Both test icons are reset.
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
                    isRegionVisible = value;

                    this.infoFirmwarePanel.DataContext = this.Controller;

                    this.Visibility = (isRegionVisible) ? Visibility.Visible : Visibility.Collapsed;

                    if (isRegionVisible && this.Controller.Scale.IsConnected)
                    {
                        this.Controller.FirmwareInfo = this.Controller.Scale.GetFirmwareInfo();
                    }

                    this.ImageConnectionOK.Visibility = Visibility.Hidden;
                    this.ImageConnectionError.Visibility = Visibility.Hidden;

                    if (isRegionVisible)
                    {
                        // Save starts disabled each time the region opens, and only a later edit
                        // enables it.
                        this.SetBotonSaveEnabled(false);

                        // The handlers are attached on show and removed on hide. Because the
                        // setter runs only on a change, they are never attached twice.
                        this.tBoxLocalServer.TextChanged += new TextChangedEventHandler(textBox_TextChanged);
                        this.tBoxNetworkServer.TextChanged += new TextChangedEventHandler(textBox_TextChanged);
                        this.tBoxPackingPrinter.TextChanged += new TextChangedEventHandler(textBox_TextChanged);
                        this.tBoxReceiptPrinter.TextChanged += new TextChangedEventHandler(textBox_TextChanged);
                    }
                    else
                    {
                        this.tBoxLocalServer.TextChanged -= new TextChangedEventHandler(textBox_TextChanged);
                        this.tBoxNetworkServer.TextChanged -= new TextChangedEventHandler(textBox_TextChanged);
                        this.tBoxPackingPrinter.TextChanged -= new TextChangedEventHandler(textBox_TextChanged);
                        this.tBoxReceiptPrinter.TextChanged -= new TextChangedEventHandler(textBox_TextChanged);
                    }
                }
            }
        }

        void textBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.SetBotonSaveEnabled(true);

        }

        /// <summary>
        /// Only enabling raises OptionsChanged; disabling is silent.
        /// </summary>
        private void SetBotonSaveEnabled(bool enabled)
        {
            this.btSave.IsEnabled = enabled;
            if (enabled)
            {
                this.SendOptionsChanged();

            }
        }

        void btSave_Click(object sender, RoutedEventArgs e)
        {
            this.Controller.SaveNetworkConfiguration();

            // Setting IsRegionVisible to false first detaches the text-box handlers before the
            // controller hides the region.
            this.IsRegionVisible = false;
            this.Controller.HideRegion(RegionType.NetworkConfig);
            SendClosed();

        }

        void btCancel_Click(object sender, RoutedEventArgs e)
        {
            // Reloading the configuration discards the edits made in this region.
            this.Controller.Configuration.Load();

            this.IsRegionVisible = false;
            this.Controller.HideRegion(RegionType.NetworkConfig);
            SendClosed();
        }

        public event EventHandler<EventArgs> OptionsChanged;

        void SendOptionsChanged()
        {
            if (OptionsChanged != null)
            {
                OptionsChanged(this, new EventArgs());
            }
        }

        public event EventHandler<EventArgs> Closed;

        public void SendClosed()
        {
            if (Closed != null)
            {
                Closed(this, new EventArgs());
            }
        }

        #region IRegion Members

        /// <summary>
        /// Forwards the interface's DataContext to the WPF one, so a controller assigned through
        /// IRegion becomes the Controller used here.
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
    }
}
