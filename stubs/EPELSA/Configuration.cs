// Stand-in for the scale maker's SDK: the program's settings (Configuration.xml beside the program).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml.Linq;

namespace EPELSA
{
    public interface IConfiguration
    {
        string Bauds { get; set; }
        string Port { get; set; }
        int Capacity { get; set; }
        string CurrencyInitials { get; set; }
        bool CurrencyInitialsBefore { get; set; }
        bool IsConnectedToServer { get; set; }
        string LocalServer { get; set; }
        string NetworkServer { get; set; }
        int MaxMonthsTransactions { get; set; }
        string PackingPrinter { get; set; }
        string ReceiptPrinter { get; set; }

        string GetLocalConnection();
        string GetNetworkConnection();
        void Load();
        void Save();
    }

    public class Configuration : IConfiguration, INotifyPropertyChanged
    {
        public Configuration()
        {
            SetDefaults();
        }

        /// <summary>Raised for each setting that changes, also when Load reads it.</summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public string Bauds { get { return Get<string>(); } set { Set(value); } }
        public string Port { get { return Get<string>(); } set { Set(value); } }
        public int Capacity { get { return Get<int>(); } set { Set(value); } }
        public string CurrencyInitials { get { return Get<string>(); } set { Set(value); } }
        public bool CurrencyInitialsBefore { get { return Get<bool>(); } set { Set(value); } }
        public bool IsConnectedToServer { get { return Get<bool>(); } set { Set(value); } }
        /// <summary>SQL Server data source of this terminal's database.</summary>
        public string LocalServer { get { return Get<string>(); } set { Set(value); } }
        /// <summary>SQL Server data source of the shared server; empty when there is none.</summary>
        public string NetworkServer { get { return Get<string>(); } set { Set(value); } }
        public int MaxMonthsTransactions { get { return Get<int>(); } set { Set(value); } }
        public string PackingPrinter { get { return Get<string>(); } set { Set(value); } }
        public string ReceiptPrinter { get { return Get<string>(); } set { Set(value); } }

        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        private T Get<T>([CallerMemberName] string name = null)
        {
            object value;
            return values.TryGetValue(name, out value) ? (T)value : default(T);
        }

        private void Set(object value, [CallerMemberName] string name = null)
        {
            object old;
            if (values.TryGetValue(name, out old) && Equals(old, value))
            {
                return;
            }
            values[name] = value;
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        private static string FileName
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Configuration.xml"); }
        }

        private PropertyInfo[] Settings
        {
            get { return GetType().GetProperties().Where(p => p.CanWrite).ToArray(); }
        }

        private void SetDefaults()
        {
            Bauds = "9600";
            Port = "COM1";
            Capacity = 1;
            CurrencyInitials = "€";
            CurrencyInitialsBefore = false;
            IsConnectedToServer = false;
            LocalServer = "127.0.0.1,14330";
            NetworkServer = "";
            MaxMonthsTransactions = 12;
            PackingPrinter = "";
            ReceiptPrinter = "";
        }

        /// <summary>
        /// Reads the stored settings. Without a file the defaults are taken and written to a new one.
        /// </summary>
        public void Load()
        {
            if (!File.Exists(FileName))
            {
                SetDefaults();
                Save();
                return;
            }

            XElement root = XDocument.Load(FileName).Root;
            foreach (PropertyInfo setting in Settings)
            {
                XElement element = root.Element(setting.Name);
                if (element != null)
                {
                    setting.SetValue(this, Convert.ChangeType(element.Value, setting.PropertyType, CultureInfo.InvariantCulture));
                }
            }
        }

        public void Save()
        {
            XElement root = new XElement("Configuration",
                Settings.Select(p => new XElement(p.Name, Convert.ToString(p.GetValue(this), CultureInfo.InvariantCulture))));
            new XDocument(root).Save(FileName);
        }

        public string GetLocalConnection()
        {
            return BuildConnection(LocalServer);
        }

        public string GetNetworkConnection()
        {
            return BuildConnection(NetworkServer);
        }

        /// <summary>
        /// Database, user and password come from the program's appSettings ScaleDatabase,
        /// ScaleUser and ScalePassword. An empty server gives an empty string.
        /// </summary>
        private static string BuildConnection(string server)
        {
            if (string.IsNullOrEmpty(server))
            {
                return "";
            }

            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            builder.DataSource = server;
            builder.InitialCatalog = ConfigurationManager.AppSettings["ScaleDatabase"] ?? "";
            builder.UserID = ConfigurationManager.AppSettings["ScaleUser"] ?? "";
            builder.Password = ConfigurationManager.AppSettings["ScalePassword"] ?? "";
            builder.ConnectTimeout = 5;
            // DocumentService reads a document's lines while its header is still open.
            builder.MultipleActiveResultSets = true;
            return builder.ConnectionString;
        }
    }
}
