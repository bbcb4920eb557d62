/*
 * The checks behind the server connection are covered here.
 * ModelTestConexionSQL.TestServerConnection sorts a login attempt into a TipoErrorSQL kind.
 * DocumentService turns a database it cannot open into a DataServiceException of type
 * ConnectionNotAvailable. The server comes from the default settings and the login from the test's
 * app config, so both tests need the same database the other tests use.
 */
using System;
using System.Configuration;
using System.Data.SqlClient;
using DrabeDex;
using Xunit;
using ScaleSettings = EPELSA.Configuration;

namespace Tests.DrabeDex
{
    /// <summary>
    /// The server test of the network region and the checks behind the sale's server connection.
    /// Needs the SQL stand-in that tests/run.sh starts.
    /// </summary>
    [Collection("Configuration.xml")]
    public class NetworkTests
    {
        /// <summary>
        /// The local server of a default Configuration is the database the tests run against.
        /// </summary>
        private static readonly string server = new ScaleSettings().LocalServer;
        /// <summary>
        /// AppSettings returns null when a key is missing, which would make the login checks fail.
        /// </summary>
        private static readonly string user = ConfigurationManager.AppSettings["ScaleUser"];
        private static readonly string password = ConfigurationManager.AppSettings["ScalePassword"];

        private static string WithDatabase(string connection, string database)
        {
            // The builder keeps the server and login and changes only the catalog.
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(connection);
            builder.InitialCatalog = database;
            return builder.ConnectionString;
        }

        [Fact]
        public void ServerTestLogsInWithTheConfiguredLogin()
        {
            ModelTestConexionSQL test = new ModelTestConexionSQL();

            Assert.Equal(TipoErrorSQL.SinError, test.TestServerConnection(server, user, password));
            // A wrong password is reported as an identification error, not a connection error.
            Assert.Equal(TipoErrorSQL.ErrorIdentificacionBaseDatos, test.TestServerConnection(server, user, password + "x"));
            // An empty server name cannot be reached at all.
            Assert.Equal(TipoErrorSQL.ErrorConexion, test.TestServerConnection("", user, password));
        }

        [Fact]
        public void UnreachableDatabaseCountsAsConnectionLost()
        {
            // ModelDocument falls back to the local database on exactly this type.
            DocumentService service = new DocumentService();
            // The server answers but the catalog does not exist, so opening the connection fails
            // at login to the database.
            service.NetworkConnectionString = WithDatabase(new ScaleSettings().GetLocalConnection(), "NoSuchDatabase");

            DataServiceException ex = Assert.Throws<DataServiceException>(() => service.GetActiveDocumentId(1, true));

            Assert.Equal(DataServiceExceptionType.ConnectionNotAvailable, ex.ExceptionType);
        }
    }
}
