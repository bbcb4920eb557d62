using System.Collections.Generic;
using System.Printing;
using System.Windows.Threading;

namespace Informes
{
    /// <summary>
    /// Access to the print queues of this machine's print server, or of a remote host's.
    /// </summary>
    public static class ServidorImpresion
    {
        /// <summary>
        /// Local queues and connections to shared printers, keyed by queue name, the name that
        /// Impresora keeps and looks its queue up by again.
        /// </summary>
        public static Dictionary<string, PrintQueue> GetPrintQueues()
        {
            Dictionary<string, PrintQueue> colas = new Dictionary<string, PrintQueue>();
            LocalPrintServer servidor = new LocalPrintServer();

            foreach (PrintQueue cola in servidor.GetPrintQueues(new EnumeratedPrintQueueTypes[] { EnumeratedPrintQueueTypes.Local, EnumeratedPrintQueueTypes.Connections }))
            {
                colas[cola.Name] = cola;
            }
            return colas;
        }

        /// <summary>
        /// Null when no queue of this machine has that name.
        /// </summary>
        public static PrintQueue GetLocalPrintQueue(string nombre)
        {
            PrintQueue cola;
            return GetPrintQueues().TryGetValue(nombre, out cola) ? cola : null;
        }

        /// <summary>
        /// Null when the host or its queue cannot be reached.
        /// </summary>
        public static PrintQueue GetRemotePrintQueue(string nombre, string nombreHost)
        {
            try
            {
                return new PrintServer(@"\\" + nombreHost).GetPrintQueue(nombre);
            }
            catch (PrintSystemException)
            {
                return null;
            }
        }

        /// <summary>
        /// A printer over the local queue of that name, bound to the calling thread's dispatcher;
        /// null for an unknown name.
        /// </summary>
        public static Impresora GetImpresoraLocal(string nombre)
        {
            PrintQueue cola = GetLocalPrintQueue(nombre);
            return (cola == null) ? null : new Impresora(cola, Dispatcher.CurrentDispatcher);
        }
    }
}
