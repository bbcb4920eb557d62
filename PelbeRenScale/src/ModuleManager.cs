/*
 * Drives the application's screen flow as a chain of modules. Start reads the IsBackOffice setting
 * and runs initialization. From then on each close handler inspects the reported result and starts
 * the next module; it releases the module that closed, except for the sales module. The sales
 * module and the back office act as hubs that open the other modules, and most of those return to
 * whichever hub the isBackOffice flag selects. Replication is configured whenever a sales module
 * is created, while the other modules are rebuilt on each visit.
 */
using System;
using System.Configuration;
using System.Threading;
using System.Windows;
using DRADEVO.Base;
using DRADEVO.Modules.Inicializacion;
using DRADEVO.Modules.Venta;
using DRADEVO.Modules.Configuracion;
using DRADEVO.Modules.Estadistica;

using DRADEVO.Replicacion;


namespace PelbeRenScale
{
    public class ModuleManager : IModuleManager
    {
        /// <summary>
        /// Read once in Start. Later close handlers use it to send the user back either to the back
        /// office or to the sales module.
        /// </summary>
        private Boolean isBackOffice;

        /// <summary>
        /// Each field holds the live instance of one module. Its close handler unhooks and nulls
        /// it, so the next visit builds a fresh instance and subscribes again.
        /// </summary>
        private ModuleInicializacion inicializacion;
        private ModuleConfiguracion configuracion;
        private ModuleInstalacion instalacion;
        private ModuleConsultaVentas consultaVentas;
        /// <summary>
        /// Kept across visits: venta_OnClosed never releases it, and it is dropped only after a
        /// configuration that restored a backup or changed the language.
        /// </summary>
        private ModuleVenta venta;
        private ModuleEstadistica estadistica;
        private ModuleControlPresencia controlPresencia;
        private ModuleLicencia licencia;
        private ModuleArqueo arqueo;
        private ModuleBackOffice backOffice;

        public IModule CurrentModule { get; set; }

        /// <summary>
        /// isBackOffice is assigned only here, so any Execute method called before Start runs as in
        /// sales mode.
        /// </summary>
        public void Start()
        {
            try
            {
                // Leemos si está activo el modo backOffice en el AppSetting.config.
                String isBackOfficeStr = ConfigurationManager.AppSettings["IsBackOffice"];

                // The match ignores case, so "True" or "TRUE" turns back office on. A missing key,
                // an empty value, "1" or " true" with a leading space leaves it off.
                this.isBackOffice = ((string.IsNullOrEmpty(isBackOfficeStr) == false) && (isBackOfficeStr.ToLower().Equals("true")));
            }
            catch 
            {
                // If reading the configuration throws, the flag falls back to sales mode instead
                // of stopping startup.
                this.isBackOffice = false; 
            }

            ExecuteModuleInicializacion();

        }

        /// <summary>
        /// Always builds a new initialization module, with no reuse check, and runs it with a null
        /// argument. Its close handler decides everything that follows.
        /// </summary>
        public void ExecuteModuleInicializacion()
        {
            this.inicializacion = new ModuleInicializacion();
            this.inicializacion.OnClosed += new ClosedEventHandler(inicializacion_OnClosed);
            this.inicializacion.Execute(null);
        }

        void inicializacion_OnClosed(object sender, ClosedEventArgs e)
        {
            ResultTestSistema resultTest = (ResultTestSistema)e.Result;

            // A newly created delegate removes the earlier one because delegates compare equal by
            // target and method. The field is then nulled so the next run builds a new instance.
            this.inicializacion.OnClosed -= new ClosedEventHandler(inicializacion_OnClosed);
            this.inicializacion = null;

            // Any result not listed here starts no module at all.
            switch (resultTest)
            {
                case ResultTestSistema.Aceptado:
                    // The replication listener opens before the back office is shown.
                    // backOffice_OnClosed closes it again when the back office ends with
                    // TypeModule.None.
                    if (this.isBackOffice == true)
                    {
                        // Abrimos el canal de escucha wcf
                        ReplicationServer.Instance.Open();
                        
                        ExecuteModuleBackOffice();
                    }
                    else
                    {
                        ExecuteModuleVenta(false);
                    }

                    break;

                // Licensing always leads back into ExecuteModuleInicializacion, and installation
                // does so when it succeeds, so the system check repeats before any sales or
                // back-office screen opens.
                case ResultTestSistema.LicenciaNoValida:
                    ExecuteModuleLicencia();
                    break;

                case ResultTestSistema.SistemaNoInstalado:
                case ResultTestSistema.DatosEmpresaIncorrectos:
                case ResultTestSistema.TerminalNoRegistrado:
                    ExecuteModuleInstalacion();
                    break;

                case ResultTestSistema.UsuarioSesionNoLogado:
                    Application.Current.Shutdown();
                    break;
            }
        }

        /// <summary>
        /// On first creation, replication is stopped, reconfigured and started so it runs with the
        /// current settings. When the instance is reused, replication is only configured and
        /// started if IsEnabled reports it off.
        /// </summary>
        public void ExecuteModuleVenta(Boolean showMenu)
        {
            if (this.venta == null)
            {
                Replication.Instance.Stop();
                Replication.Instance.Configure();
                Replication.Instance.Start();

                this.venta = new ModuleVenta();
                this.venta.OnClosed += new ClosedEventHandler(venta_OnClosed);
            }
            else
            {
                if (Replication.Instance.IsEnabled == false)
                {
                    Replication.Instance.Configure();
                    Replication.Instance.Start();
                }
            }
            // showMenu goes straight to the module. Callers pass true only after a cancelled
            // configuration or statistics run.
            this.venta.Execute(showMenu);
        }

        /// <summary>
        /// This handler keeps venta and its subscription, so each module opened from here returns
        /// to the same instance through its own close handler.
        /// </summary>
        void venta_OnClosed(object sender, ClosedEventArgs e)
        {
            MotivoCierreVenta motivoCierreVenta = (MotivoCierreVenta)e.Result;

            // Every option except Salir opens another module whose close handler leads back to the
            // sales module, directly or through a new initialization.
            switch (motivoCierreVenta)
            {
                case MotivoCierreVenta.MostrarConfiguracion:
                    ExecuteModuleConfiguracion();
                    break;

                case MotivoCierreVenta.MostrarConsultaVentas:
                    ExecuteModuleConsultaVentas();
                    break;

                case MotivoCierreVenta.MostrarEstadistica:
                    ExecuteModuleEstadistica();
                    break;

                case MotivoCierreVenta.MostrarControlPresencia:
                    ExecuteModuleControlPresencia();
                    break;

                case MotivoCierreVenta.MostrarArqueo:
                    ExecuteModuleArqueo();
                    break;

                case MotivoCierreVenta.Salir:
                    Application.Current.Shutdown();
                    break;
            }
        }

        public void ExecuteModuleConfiguracion()
        {
            if (this.configuracion == null)
            {
                this.configuracion = new ModuleConfiguracion();
                this.configuracion.OnClosed += new ClosedEventHandler(configuracion_OnClosed);
            }

            this.configuracion.Execute(null);
        }

        /// <summary>
        /// Configuration can be opened from either hub, so this handler chooses between rerunning
        /// initialization, reopening configuration, the sales module and the back office.
        /// </summary>
        void configuracion_OnClosed(object sender, ClosedEventArgs e)
        {
            this.configuracion.OnClosed -= new ClosedEventHandler(configuracion_OnClosed);

            this.configuracion = null;

            // A null result or one of another type gives null here and takes the else branch
            // below. In sales mode that branch resumes selling without the menu.
            ResultConfiguracion resultConfiguracion = e.Result as ResultConfiguracion;

            // Example: with CopiaSeguridadRestaurada true in sales mode, venta is dropped and
            // initialization reruns. On Aceptado a new ModuleVenta is created, which also stops,
            // reconfigures and restarts replication.
            if ((resultConfiguracion != null) && ((resultConfiguracion.CopiaSeguridadRestaurada == true) || (resultConfiguracion.IdiomaAplicacionCambiado == true)))
            {
                // Liberamos el módulo de venta anterior.
                if (this.venta != null)
                {
                    // Y desegistramos los manejadores.
                    this.venta.OnClosed -= new ClosedEventHandler(venta_OnClosed);
                    this.venta = null;                       
                }

                if (this.isBackOffice == true)
                {
                    ExecuteModuleConfiguracion();
                }
                else
                {
                    ExecuteModuleInicializacion();
                }
            }
            else
            {
                if (this.isBackOffice == false)
                {
                    if ((resultConfiguracion != null) && (resultConfiguracion.ConfiguracionCancelada == true))
                    {
                        // Al cancelar la configuración no se carga de nuevo el panel de venta.
                        ExecuteModuleVenta(true);
                    }
                    else
                    {
                        ExecuteModuleVenta(false);
                    }
                }
                else
                {
                    ExecuteModuleBackOffice();
                }            
            }
        }

        public void ExecuteModuleInstalacion()
        {
            if (this.instalacion == null)
            {
                this.instalacion = new ModuleInstalacion();
                this.instalacion.OnClosed += new ClosedEventHandler(instalacion_OnClosed);
            }

            this.instalacion.Execute(null);
        }

        void instalacion_OnClosed(object sender, ClosedEventArgs e)
        {
            this.instalacion.OnClosed -= new ClosedEventHandler(instalacion_OnClosed);

            this.instalacion = null;

            // Result must be a boxed Boolean: true reruns the system check after installation, and
            // false ends the application.
            if (((Boolean)e.Result) == true)
            {
                ExecuteModuleInicializacion();
            }
            else
            {
                Application.Current.Shutdown();
            }
        }

        public void ExecuteModuleConsultaVentas()
        {
            if (this.consultaVentas == null)
            {
                this.consultaVentas = new ModuleConsultaVentas();
                this.consultaVentas.OnClosed += new ClosedEventHandler(consultaVentas_OnClosed);
            }

            this.consultaVentas.Execute(null);
        }

        void consultaVentas_OnClosed(object sender, ClosedEventArgs e)
        {
            this.consultaVentas.OnClosed -= new ClosedEventHandler(consultaVentas_OnClosed);

            this.consultaVentas = null;

            // The sales query can be opened from both hubs, so it returns to the one the flag
            // selects.
            if (this.isBackOffice == true)
            {
                ExecuteModuleBackOffice();
            }
            else
            {
                ExecuteModuleVenta(false);
            }
           
        }

        public void ExecuteModuleArqueo()
        {
            if (this.arqueo == null)
            {
                this.arqueo = new ModuleArqueo();
                this.arqueo.OnClosed += new ClosedEventHandler(arqueo_OnClosed);
            }

            this.arqueo.Execute(null);
        }

        void arqueo_OnClosed(object sender, ClosedEventArgs e)
        {
            this.arqueo.OnClosed -= new ClosedEventHandler(arqueo_OnClosed);

            this.arqueo = null;

            // Within this class arqueo is opened only from venta_OnClosed, so it always returns to
            // selling without the menu.
            ExecuteModuleVenta(false);
        }

        public void ExecuteModuleEstadistica()
        {
            if (this.estadistica == null)
            {
                this.estadistica = new ModuleEstadistica();
                this.estadistica.OnClosed += new ClosedEventHandler(estadistica_OnClosed);
            }

            this.estadistica.Execute(null);
        }

        void estadistica_OnClosed(object sender, ClosedEventArgs e)
        {
            this.estadistica.OnClosed -= new ClosedEventHandler(estadistica_OnClosed);

            this.estadistica = null;

            if (this.isBackOffice == false)
            {
                // Miramos si el módulo de estadística al cerrarse nos indica que se ha cancelado 
                // su ejecución sin lanzar su cierre final correcto. En este caso debemos carga el 
                // módulo de venta en modo de menú. Por ejemplo, esta situación puede producirse 
                // al equivocarnos de usuario a la hora de hacer el arqueo de caja 
                // desde el modo estadística.

                ResultEstadistica resultEstadistica = e.Result as ResultEstadistica;
                Boolean isConfiguracionCancelada = ((resultEstadistica != null) && (resultEstadistica.ConfiguracionCancelada == true)) ? true : false;

                ExecuteModuleVenta(isConfiguracionCancelada);
            }
            else
            {
                ExecuteModuleBackOffice();
            }
        }

        void ExecuteModuleControlPresencia()
        {
            if (this.controlPresencia == null)
            {
                this.controlPresencia = new ModuleControlPresencia();
                this.controlPresencia.OnClosed += new ClosedEventHandler(controlPresencia_OnClosed);
            }

            this.controlPresencia.Execute(null);
        }

        void controlPresencia_OnClosed(object sender, ClosedEventArgs e)
        {
            this.controlPresencia.OnClosed -= new ClosedEventHandler(controlPresencia_OnClosed);

            this.controlPresencia = null;

            // Like arqueo, this module is opened only from the sales module here and returns to it
            // without the menu.
            ExecuteModuleVenta(false);
        }

        void ExecuteModuleLicencia()
        {
            if (this.licencia == null )
            {
                this.licencia = new ModuleLicencia();
                this.licencia.OnClosed += new ClosedEventHandler(licencia_OnClosed);
            }

            this.licencia.Execute(null);
        }

        void licencia_OnClosed(object sender, ClosedEventArgs e)
        {
            this.licencia.OnClosed -= new ClosedEventHandler(licencia_OnClosed);

            this.licencia = null;

            // No result is read: whatever licensing did, the system check runs again and decides
            // the next step.
            ExecuteModuleInicializacion();
        }

        void ExecuteModuleBackOffice()
        {
            if (this.backOffice == null)
            {
                this.backOffice = new ModuleBackOffice();
                this.backOffice.OnClosed += new ClosedEventHandler(backOffice_OnClosed);
            }

            this.backOffice.Execute(null);
        }

        void backOffice_OnClosed(object sender, ClosedEventArgs e)
        {
            this.backOffice.OnClosed -= new ClosedEventHandler(backOffice_OnClosed);

            this.backOffice = null;

            // Result must unbox as TypeModule. The back office is reached only when isBackOffice
            // is true, so each module opened here comes back to the back office, or for
            // configuration reopens itself after a restore or language change.
            switch ((TypeModule)e.Result)
            {
                case TypeModule.ConsultaVentas:
                    ExecuteModuleConsultaVentas();
                    break;

                case TypeModule.Estadistica:
                    ExecuteModuleEstadistica();
                    break;

                case TypeModule.Configuracion:
                    ExecuteModuleConfiguracion();
                    break;
                case TypeModule.None:
                    // Cerramos el canal de escucha wcf aunque, seguramente, lo ha cerrado ya,
                    //aunque si hubiera ido algún error salvando datos sí lo cerramos.
                    ReplicationServer.Instance.Close();
                    
                    Application.Current.Shutdown();
                    break;
            }
        }

        void ExecuteGarbageCollectorAsync()
        {
            try
            {
                ThreadPool.QueueUserWorkItem(new WaitCallback(ExecuteGarbageCollector));
            }
            catch { }
        }

        void ExecuteGarbageCollector(object state)
        {
            try
            {
                Thread.Sleep(3000);
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
            }
            catch { }
        }
    }
}
