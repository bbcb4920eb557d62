using System;
using System.Windows.Threading;
using System.Threading;
using System.Data.SqlClient;
using System.Data;
namespace DrabeDex
{
    #region ModelTestConnection

    /// <summary>
    /// Opens a SQL connection on a pool thread at each timer tick. It raises OnConnectionAvailable
    /// or OnConnectionNotAvailable on the thread that created this object.
    /// </summary>
    public class ModelTestConnection
    {
        #region Variables

        /// <summary>
        /// Dispatcher del hilo que lo llama para despachar los eventos al hilo principal.
        /// </summary>
        private Dispatcher dispatcher;

        /// <summary>
        /// Timewr que lanza el evento para testear la conexión.
        /// </summary>
        private DispatcherTimer timer;

        /// <summary>
        /// Set on a tick and cleared only after the result is dispatched, so a slow test skips
        /// ticks instead of overlapping. Both the set and the clear happen on the dispatcher
        /// thread.
        /// </summary>
        private bool isTesting = false;

        #endregion

        #region Constructor

        public ModelTestConnection()
        {
            timer = new DispatcherTimer();
            timer.Tick += new EventHandler(timer_Comprobacion);
            // The timer and this dispatcher both belong to the constructing thread. Create the
            // object on the thread that should receive the events.
            dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
        }

        #endregion

        #region Propiedades

        /// <summary>
        /// Cadena de conexión a utilizar en el test de conexión.
        /// </summary>
        public string ConnectionString { get; set; }

        #endregion

        #region Métodos Publicos

        /// <summary>
        /// Inicia el test de conexión
        /// </summary>
        /// <param name="testInterval">Intervalo de reintento del test en segundos.</param>
        public void Start(int testInterval)
        {
            if (timer.IsEnabled)
                timer.Stop();
            // testInterval is in seconds, and the first test runs one interval after Start. For
            // example, Start(30) first checks after 30 s.
            timer.Interval = new TimeSpan(0, 0, testInterval);
            timer.Start();
        }

        /// <summary>
        /// Para el test de conexión.
        /// </summary>
        public void Stop()
        {
            if (timer.IsEnabled)
                timer.Stop();
        }

        #endregion

        #region Metodos Privados

        private void timer_Comprobacion(object sender, EventArgs e)
        {
            if (!isTesting)
            {
                isTesting = true;
                // ConnectionString is read at tick time, so a change applies from the next test.
                System.Threading.ThreadPool.QueueUserWorkItem(ComprobarConexion, ConnectionString);
            }
        }

        /// <summary>
        /// Comprueba la conexión de datos con la cadena de conexión que le pasan.
        /// </summary>
        /// <param name="state">Cadena de conexión a utilizar en el HILO para el test</param>
        protected void ComprobarConexion(Object state)
        {
            string connectionString = (string)state;
            try
            {
                // Open throws on any failure, including an empty or malformed string. The catch
                // reports every such failure as not available.
                using (SqlConnection conn = new SqlConnection(connectionString))
                {
                    conn.Open();
                    if (conn.State == ConnectionState.Open)
                        SendResultadoConexion(true);
                    else
                        SendResultadoConexion(false);
                }
            }
            catch
            {
                SendResultadoConexion(false);
            }
        }

        /// <summary>
        /// Lanza el evento al hilo principal.
        /// </summary>
        public void SendResultadoConexion(bool isAvailable)
        {
            dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(() =>
            {   //Si está disponible lanza el evento de conectado
                if (isAvailable)
                {
                    if (OnConnectionAvailable != null)
                        OnConnectionAvailable(this, new EventArgs());
                }
                else//Si no está disponible lanza el evento de no conectado
                    if (OnConnectionNotAvailable != null)
                        OnConnectionNotAvailable(this, new EventArgs());


                // Cleared after the handlers have run, so a handler still sees a test in progress.
                isTesting = false;
            }));
        }



        #endregion

        #region Eventos

        public event EventHandler OnConnectionAvailable;

        public event EventHandler OnConnectionNotAvailable;

        #endregion
    }

    #endregion
}
