using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.ServiceModel;
using System.Threading;
using DRADEVO.Base;
using DrabeDex;

namespace DRADEVO.Replicacion
{
    /// <summary>
    /// A sales terminal's replication: on a timer, each closed document of the local database that
    /// has not been replicated yet (no row in DocumentoReplicado) is sent to the back-office's
    /// ReplicationServer and then marked. A round that fails leaves the rest pending for the next.
    /// </summary>
    public class Replication
    {
        private static readonly Replication instance = new Replication();

        private readonly object sincronizacion = new object();
        private readonly object envio = new object();

        private Timer timer;
        private string address;
        private TimeSpan interval;
        private string connectionString;

        public static Replication Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// True while the timer runs: false before Start, after Stop, and when no address is set.
        /// </summary>
        public bool IsEnabled { get; private set; }

        /// <summary>
        /// Reads the appSettings "ReplicationAddress" (the back-office's listener; empty disables
        /// replication) and "ReplicationInterval" (seconds, 60 when missing).
        /// </summary>
        public void Configure()
        {
            int segundos;

            if (int.TryParse(ConfigurationManager.AppSettings["ReplicationInterval"], out segundos) == false)
            {
                segundos = 60;
            }

            Configure(ConfigurationManager.AppSettings["ReplicationAddress"], TimeSpan.FromSeconds(segundos), Container.Instance.Resolve<ILocalConnectionFactory>());
        }

        public void Configure(string address, TimeSpan interval, ILocalConnectionFactory connectionFactory)
        {
            this.address = address;
            this.interval = interval;

            using (IDbConnection connection = connectionFactory.GetConnection())
            {
                this.connectionString = connection.ConnectionString;
            }
        }

        public void Start()
        {
            lock (this.sincronizacion)
            {
                if ((this.timer != null) || string.IsNullOrEmpty(this.address))
                {
                    return;
                }

                this.IsEnabled = true;
                this.timer = new Timer(new TimerCallback(Replicar), null, TimeSpan.Zero, this.interval);
            }
        }

        /// <summary>
        /// Safe to call when replication never started.
        /// </summary>
        public void Stop()
        {
            lock (this.sincronizacion)
            {
                if (this.timer != null)
                {
                    this.timer.Dispose();
                    this.timer = null;
                }

                this.IsEnabled = false;
            }
        }

        private void Replicar(object state)
        {
            // A round still sending makes the next tick skip.
            if (Monitor.TryEnter(this.envio) == false)
            {
                return;
            }

            ChannelFactory<IServicioReplicacion> channelFactory = null;

            try
            {
                List<int> pendientes = GetDocumentosPendientes();

                if (pendientes.Count == 0)
                {
                    return;
                }

                DocumentService documentService = new DocumentService();
                documentService.LocalConnectionString = this.connectionString;

                channelFactory = new ChannelFactory<IServicioReplicacion>(new BasicHttpBinding(), new EndpointAddress(this.address));
                IServicioReplicacion servicio = channelFactory.CreateChannel();

                foreach (int idDocument in pendientes)
                {
                    servicio.GuardarDocumento(documentService.GetDocument(idDocument, false));
                    MarcarReplicado(idDocument);
                }

                ((IClientChannel)servicio).Close();
                channelFactory.Close();
            }
            catch (Exception)
            {
                // Back-office unreachable or a failed save: what was not marked goes next round.
                if (channelFactory != null)
                {
                    channelFactory.Abort();
                }
            }
            finally
            {
                Monitor.Exit(this.envio);
            }
        }

        private List<int> GetDocumentosPendientes()
        {
            List<int> pendientes = new List<int>();

            using (SqlConnection connection = new SqlConnection(this.connectionString))
            {
                connection.Open();

                SqlCommand command = new SqlCommand("SELECT IdDocument FROM Document WHERE IsClosed = 1 AND IdDocument NOT IN (SELECT IdDocument FROM DocumentoReplicado)", connection);

                using (IDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        pendientes.Add(DataReaderHelper.GetInt(reader, 0));
                    }
                }
            }

            return pendientes;
        }

        private void MarcarReplicado(int idDocument)
        {
            using (SqlConnection connection = new SqlConnection(this.connectionString))
            {
                connection.Open();

                SqlCommand command = new SqlCommand("INSERT INTO DocumentoReplicado (IdDocument) VALUES (@IdDocument)", connection);
                command.Parameters.AddWithValue("@IdDocument", idDocument);
                command.ExecuteNonQuery();
            }
        }
    }
}
