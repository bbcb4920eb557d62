using System;
using System.Configuration;
using System.Data;
using System.ServiceModel;
using DRADEVO.Base;
using DrabeDex;

namespace DRADEVO.Replicacion
{
    /// <summary>
    /// The back-office's WCF listener (BasicHttpBinding, address from the appSettings key
    /// "ReplicationAddress"). Each document a terminal sends is saved in the back-office's own
    /// database through DocumentService; a failed save goes back to the terminal as a fault, so it
    /// sends the document again later.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class ReplicationServer : IServicioReplicacion
    {
        private static readonly ReplicationServer instance = new ReplicationServer();

        private ServiceHost host;
        private DocumentService documentService;

        public static ReplicationServer Instance
        {
            get { return instance; }
        }

        public void Open()
        {
            Open(ConfigurationManager.AppSettings["ReplicationAddress"], Container.Instance.Resolve<ILocalConnectionFactory>());
        }

        public void Open(string address, ILocalConnectionFactory connectionFactory)
        {
            Close();

            this.documentService = new DocumentService();

            using (IDbConnection connection = connectionFactory.GetConnection())
            {
                this.documentService.LocalConnectionString = connection.ConnectionString;
            }

            this.host = new ServiceHost(this, new Uri(address));
            this.host.AddServiceEndpoint(typeof(IServicioReplicacion), new BasicHttpBinding(), "");
            this.host.Open();
        }

        /// <summary>
        /// Safe to call when the listener is not open or already closed.
        /// </summary>
        public void Close()
        {
            if (this.host == null)
            {
                return;
            }

            if (this.host.State == CommunicationState.Opened)
            {
                this.host.Close();
            }
            else
            {
                this.host.Abort();
            }

            this.host = null;
        }

        public void GuardarDocumento(Document documento)
        {
            // Inserted as a label is: a replicated document is already closed and never becomes a
            // seller's active document here.
            this.documentService.InsertDocument(documento, false, true);
        }
    }
}
