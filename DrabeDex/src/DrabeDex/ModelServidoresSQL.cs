/*
 * Finds SQL Server instances in the background for a bindable list. LoadServidoresSQL sets State
 * to Loading and queues DoLoadServidores on the thread pool. That worker collects network
 * instances through SqlDataSourceEnumerator and local instances from the registry, and a failure
 * in either step is swallowed. It then uses the Dispatcher at render priority to publish a new
 * list, set State to Loaded and raise ServersLoaded. The list is only touched by the UI thread
 * once it has been fully built on the worker. Duplicates are skipped through List.Contains, so
 * ServidorSQL's own equality decides what counts as one server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Sql;
using System.Data;
using System.Windows.Threading;
using System.Windows;
using Microsoft.Win32;
using System.Threading;

namespace DrabeDex
{
    public class ModelServidoresSQL : ModelBackground
    {
        #region Miembros

        /// <summary>
        /// Replaced as a whole after each load, never modified in place, so bindings see a new
        /// instance.
        /// </summary>
        private IList<ServidorSQL> servidoresSQL;

        /// <summary>
        /// Lista de los servidores SQL disponibles.
        /// </summary>
        public IList<ServidorSQL> ServidoresSQL
        {
            get { return servidoresSQL; }
            // Raises the change notification on every assignment, even when the same list is set
            // again.
            set
            {
                servidoresSQL = value;
                SendPropertyChanged("ServidoresSQL");
            }
        }

        private LoadingState state = LoadingState.NotStarted;
        /// <summary>
        /// Indica el estado de carga de la lista de servidores
        /// </summary>
        public LoadingState State
        {
            get { return state; }
            // Notifies only on an actual change, so re-setting the current state is silent.
            set
            {
                if (state != value)
                {
                    state = value;
                    SendPropertyChanged("State");
                }
            }
        }

        #endregion

        #region Métodos

        /// <summary>
        /// Carga la lista de los servidores SQL
        /// </summary>
        public void LoadServidoresSQL()
        {
            // Set before queuing so the UI shows Loading at once; each call queues its own load,
            // and each one replaces the list and raises ServersLoaded when it finishes.
            State = LoadingState.Loading;
            
            ThreadPool.QueueUserWorkItem(new WaitCallback(DoLoadServidores));
        }

        private void DoLoadServidores(object state)
        {
            // Built only on the worker thread and handed to the UI thread inside the dispatcher
            // callback.
            List<ServidorSQL> listaServidores = new List<ServidorSQL>();
            
            // A network failure keeps whatever rows were added before it, and the local registry
            // scan still runs.
            try
            {
                LoadServidoresRed(listaServidores);
            }
            catch 
            {}

            // Local entries are added after network ones, so an instance found both ways keeps its
            // network entry if ServidorSQL treats the two as equal.
            try
            {
                LoadServidoresLocales(listaServidores);
            }
            catch
            {}

            // Render priority makes the update run ahead of ordinary work on the UI thread.
            Dispatcher.BeginInvoke(DispatcherPriority.Render, new ThreadStart(
                delegate
                {
                    // State becomes Loaded even when both steps failed, in which case the list is
                    // empty.
                    ServidoresSQL = new List<ServidorSQL>(listaServidores);
                    State = LoadingState.Loaded;

                    // The event is raised on the dispatcher thread, after the list and State are
                    // already updated, and only when a handler is attached.
                    if (ServersLoaded != null)
                    {
                        ServersLoaded(this, new EventArgs());
                    }
                }));

        }

        private void LoadServidoresRed(List<ServidorSQL> servidores)
        {
            // Retrieve the enumerator instance and then the data.
            SqlDataSourceEnumerator instance = SqlDataSourceEnumerator.Instance;
            // The returned table has one row per instance that answered, with ServerName,
            // InstanceName and Version columns read below.
            DataTable table = instance.GetDataSources();

            ServidorSQL servidor;

            foreach (DataRow row in table.Rows)
            {
                // Rows without a server name are skipped entirely.
                if (row["ServerName"] != DBNull.Value)
                {
                    servidor = new ServidorSQL();
                    string nombre = (string)row["ServerName"];
                    string instancia = null;
                    if (row["InstanceName"] != DBNull.Value)
                    {
                        instancia = (string)row["InstanceName"];    
                    }
                    // A default instance keeps the bare server name; a named one becomes
                    // server\instance, so SRV1 with SQLEXPRESS gives SRV1\SQLEXPRESS.
                    servidor.NombreInstancia = instancia == null ? nombre : nombre + @"\" + instancia;

                    // Version is left unset when the column is null; local registry entries never
                    // get one.
                    if (row["Version"] != DBNull.Value)
                    {
                        servidor.Version = (string)row["Version"];
                    }
                    // Contains uses ServidorSQL's Equals, so the fields that equality compares
                    // decide whether a row is dropped.
                    if (!servidores.Contains(servidor))
                    {
                        servidores.Add(servidor);
                    }
                }
            }
        }

        private void LoadServidoresLocales(List<ServidorSQL> servidores)
        {
            // Any registry error ends the local scan silently, keeping the instances added so far.
            try
            {
                const string keyName = @"SOFTWARE\Microsoft\Microsoft SQL Server";

                using (RegistryKey sqlserverKey =
                    Registry.LocalMachine.OpenSubKey(keyName))
                {
                    // A missing key means no local instances are listed.
                    if (sqlserverKey != null)
                    {
                        string[] subKeyNames;
                        subKeyNames = sqlserverKey.GetSubKeyNames();
                        // No subkeys means nothing to scan, so the method returns before the loop.
                        if (subKeyNames.Length == 0)
                        {
                            return;
                        }
                        foreach (string subKey in subKeyNames)
                        {
                            // Only subkeys starting with "MSSQL." are read; any other subkey is
                            // ignored.
                            if (subKey.StartsWith("MSSQL."))
                            {
                                using(RegistryKey rk = sqlserverKey.OpenSubKey(subKey, false))
                                {
                                    if (rk != null)
                                    {
                                        ServidorSQL servidor = new ServidorSQL();
                                        // Marks the entry as found on this machine, which network
                                        // entries never are.
                                        servidor.IsLocal = true;
                                        // The empty name reads the subkey's default value, taken
                                        // here as the instance name.
                                        string nombre = (string)rk.GetValue("");
                                        // The default instance name maps to the bare machine name;
                                        // any other name becomes MACHINE\name.
                                        if (nombre == "MSSQLSERVER")
                                        {
                                            servidor.NombreInstancia = Environment.MachineName;
                                        }
                                        else
                                        {
                                            servidor.NombreInstancia = Environment.MachineName + @"\" +
                                                                          nombre;
                                        }
                                        // Whether a local instance already found on the network
                                        // counts as a duplicate depends on whether ServidorSQL's
                                        // Equals compares IsLocal.
                                        if (!servidores.Contains(servidor))
                                        {
                                            servidores.Add(servidor);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised once per completed load, on the dispatcher thread.
        /// </summary>
        public event EventHandler ServersLoaded;

        #endregion

        #region Enumeraciones

        /// <summary>
        /// NotStarted until the first LoadServidoresSQL call, Loading while a worker runs, Loaded
        /// once its results are published.
        /// </summary>
        public enum LoadingState
        {
            NotStarted,
            Loading,
            Loaded
        }

        #endregion
    }
}
