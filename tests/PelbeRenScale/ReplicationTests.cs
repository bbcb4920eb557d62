/*
 * Runs the shared singletons Replication.Instance and ReplicationServer.Instance against two fresh
 * databases, one acting as a terminal and one as the back-office. Documents saved on the terminal
 * should reach the back-office only when closed, and each only once. DocumentoReplicado on the
 * terminal counts the documents sent. Both singletons outlive a test, so each test stops
 * replication first, and the finally block stops and closes everything.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using DrabeDex;
using DRADEVO.Replicacion;
using Xunit;

namespace Tests.PelbeRenScale
{
    /// <summary>
    /// A terminal's replication sending its closed documents to the back-office's listener on
    /// this machine, and the listener saving them in the back-office's database.
    /// </summary>
    public class ReplicationTests
    {
        private static void Guardar(BaseDatosPrueba baseDatos, bool cerrado, decimal importe)
        {
            Document document = new Document() { IdSeller = 3, SellerName = "Eva", Serie = "L001", Number = 7, IsClosed = cerrado, Date = DateTime.Now };
            document.Lines.Add(new DocumentLine() { IdItem = 2, Description = "Pera", Units = 1M, Price = importe, Import = importe, Terminal = "T1", IdTransaction = 9 });
            document.CalcTotal();

            new DocumentService() { LocalConnectionString = baseDatos.ConnectionString }.InsertDocument(document, false, false);
        }

        private static int Contar(BaseDatosPrueba baseDatos, string tabla)
        {
            return Convert.ToInt32(baseDatos.Consultar("SELECT COUNT(*) FROM " + tabla));
        }

        /// <summary>
        /// Polls every 100 ms for up to 20 seconds and returns the last check, so a round that
        /// never comes fails the assert instead of hanging the test.
        /// </summary>
        private static bool Esperar(Func<bool> hecho)
        {
            Stopwatch reloj = Stopwatch.StartNew();
            while ((hecho() == false) && (reloj.ElapsedMilliseconds < 20000))
            {
                Thread.Sleep(100);
            }
            return hecho();
        }

        private static string DireccionLibre()
        {
            // Port 0 lets the system choose a free port. The listener is then stopped so that the
            // replication server can bind that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int puerto = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return "http://127.0.0.1:" + puerto + "/ScalePos/Replicacion";
        }

        [Fact]
        public void ClosedDocumentsReachTheBackOfficeOnceItListens()
        {
            BaseDatosPrueba terminal = new BaseDatosPrueba();
            BaseDatosPrueba backOffice = new BaseDatosPrueba();
            string direccion = DireccionLibre();
            Guardar(terminal, true, 4.5M);
            // The open document of 1 must never arrive: the final sum of 6.5 is 4.5 + 2 without
            // it.
            Guardar(terminal, false, 1M);

            try
            {
                Replication.Instance.Stop();
                // A 200 ms period gives many rounds within each wait below.
                Replication.Instance.Configure(direccion, TimeSpan.FromMilliseconds(200), terminal);
                Replication.Instance.Start();
                Assert.True(Replication.Instance.IsEnabled);

                // Nobody listens yet: the rounds fail and the document stays pending.
                Thread.Sleep(1000);
                Assert.Equal(0, Contar(terminal, "DocumentoReplicado"));

                // Mono's ServiceHost.Open leaves an ambient transaction on the thread that opens
                // it, which this thread's later connections would join: it opens on its own thread.
                Thread apertura = new Thread(() => ReplicationServer.Instance.Open(direccion, backOffice));
                apertura.Start();
                apertura.Join();
                Assert.True(Esperar(() => Contar(terminal, "DocumentoReplicado") == 1));

                // A document closed later goes in a later round; the one sent is not sent again.
                Guardar(terminal, true, 2M);
                Assert.True(Esperar(() => Contar(terminal, "DocumentoReplicado") == 2));
                // The extra pause leaves time for a resend, which would then show in the
                // back-office's Document count of two.
                Thread.Sleep(500);

                Assert.Equal(2, Contar(backOffice, "Document"));
                Assert.Equal(6.5M, Convert.ToDecimal(backOffice.Consultar("SELECT SUM(Import) FROM DocumentLine WHERE Description = 'Pera'")));
                Assert.Equal(0, Contar(backOffice, "ActiveDocument"));

                Replication.Instance.Stop();
                Assert.False(Replication.Instance.IsEnabled);
            }
            finally
            {
                Replication.Instance.Stop();
                ReplicationServer.Instance.Close();
                // Close is called twice, so the test expects a second Close on a closed server not
                // to throw.
                ReplicationServer.Instance.Close();
            }
        }

        [Fact]
        public void WithoutAnAddressReplicationStaysDisabled()
        {
            Replication.Instance.Stop();
            Replication.Instance.Configure("", TimeSpan.FromSeconds(1), new BaseDatosPrueba());
            Replication.Instance.Start();

            Assert.False(Replication.Instance.IsEnabled);
        }
    }
}
