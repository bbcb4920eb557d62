/*
 * Configuration's round trip through Configuration.xml is checked here. Load on a missing file
 * writes the defaults; Save followed by a fresh Load must give back each value set. The
 * constructor and Dispose delete the file, and xUnit runs them around each test, so each test
 * starts with no file. The shared "Configuration.xml" collection keeps classes that use the file
 * from running in parallel.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using EPELSA;
using Xunit;

namespace Tests.EPELSA
{
    /// <summary>
    /// The program's settings live in Configuration.xml beside the program (here the test's bin
    /// folder); each test starts without the file and removes it afterwards.
    /// </summary>
    [Collection("Configuration.xml")]
    public class ConfigurationTests : IDisposable
    {
        /// <summary>
        /// The file sits in the test assembly's base folder, where Configuration reads and writes
        /// it.
        /// </summary>
        private readonly string fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Configuration.xml");

        public ConfigurationTests()
        {
            // File.Delete does not throw when the file is missing, so the first test needs no
            // check.
            File.Delete(fileName);
        }

        public void Dispose()
        {
            File.Delete(fileName);
        }

        [Fact]
        public void FirstLoadWritesDefaultsThatReachTheLocalServerOnly()
        {
            Configuration configuration = new Configuration();

            // Loading with no file present creates it from the defaults.
            configuration.Load();

            Assert.True(File.Exists(fileName));
            SqlConnectionStringBuilder local = new SqlConnectionStringBuilder(configuration.GetLocalConnection());
            // The default local connection points at the test database port and times out after 5
            // seconds.
            Assert.Equal("127.0.0.1,14330", local.DataSource);
            Assert.Equal(5, local.ConnectTimeout);
            Assert.False(configuration.IsConnectedToServer);
            // Not connected to a server, the network connection string is empty.
            Assert.Equal("", configuration.GetNetworkConnection());
        }

        [Fact]
        public void SavedSettingsLoadBack()
        {
            // The first run of the program: defaults, then its own port and speed, saved.
            Configuration saved = new Configuration();
            // Load comes before the changes, so any setting not assigned below keeps its default
            // in the saved file.
            saved.Load();
            saved.Port = "COM2";
            saved.Bauds = "38400";
            saved.NetworkServer = "server,1433";
            saved.IsConnectedToServer = true;
            saved.Capacity = 3;
            saved.CurrencyInitials = "$";
            saved.CurrencyInitialsBefore = true;
            saved.MaxMonthsTransactions = 6;
            saved.ReceiptPrinter = "Receipts";
            saved.Save();

            Configuration loaded = new Configuration();
            loaded.Load();

            Assert.Equal("COM2", loaded.Port);
            Assert.Equal("38400", loaded.Bauds);
            // The network server comes back only inside the built connection string, so its
            // DataSource is compared.
            Assert.Equal("server,1433", new SqlConnectionStringBuilder(loaded.GetNetworkConnection()).DataSource);
            Assert.True(loaded.IsConnectedToServer);
            Assert.Equal(3, loaded.Capacity);
            Assert.Equal("$", loaded.CurrencyInitials);
            Assert.True(loaded.CurrencyInitialsBefore);
            Assert.Equal(6, loaded.MaxMonthsTransactions);
            Assert.Equal("Receipts", loaded.ReceiptPrinter);
            // PackingPrinter was never set, so its empty default survives saving and loading.
            Assert.Equal("", loaded.PackingPrinter);
        }
    }
}
