using System;
using System.Threading;
using System.Printing;
using System.Windows.Xps;
using System.Windows.Documents;
using System.Windows.Xps.Packaging;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Text;
using System.Diagnostics;
using System.Windows.Threading;
using System.Runtime.CompilerServices;

namespace Informes
{
    /// <summary>
    /// Port that writes to a Windows print queue instead of a device. Abrir and Cerrar do nothing,
    /// and all output goes out as print jobs.
    /// </summary>
    public class PuertoSistema : Puerto
    {
        /// <summary>
        /// Tiempo en milisegundos que espera para chequear el estado del print job
        /// </summary>
        private const int PERIODO_ESTADO_IMPRESION = 1000;

        /// <summary>
        /// Nombre del trabajo de impresión de test de impresora.
        /// </summary>
        public const string NOMBRE_PRUEBA_IMPRESION = "PelbeRenScale printer test";
         
        /// <summary>
        /// Nombre del trabajo de impresión de test de documentos.
        /// </summary>
        public const string NOMBRE_TRABAJOS_IMPRESION = "PelbeRenScale_Document";

        /// <summary>
        /// Cola de trabajo de impresión del Dispatcher asociada a la impresora.
        /// </summary>
        private PrintQueue FPrintQueue = null;
        /// <summary>
        /// Dispatcher del UI
        /// </summary>
        private System.Windows.Threading.Dispatcher FDispatcher;

        private ErrorDispositivoEventHandler FOnError;

        /// <summary>
        /// Evento que se lanza cuando se produce cualquier tipo de error como desconexión,
        /// problemas con el papel, etc.
        /// Se declara explícito para tener el acceso synchronized
        /// </summary>
        public override event ErrorDispositivoEventHandler OnError
        {
            // Synchronized locks on this instance, so handlers added and removed from different
            // threads do not lose updates to FOnError.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                FOnError += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                FOnError -= value;
            }
        }

        public PrintQueue PrintQueue
        {
            get { return FPrintQueue; }
            set { FPrintQueue = value; }
        }
        public System.Windows.Threading.Dispatcher Dispatcher
        {
            get { return FDispatcher; }
            set { FDispatcher = value; }
        }
        /// <summary>
        /// Devuelve el número de trabajos de impresión que hay en la cola de esta impresora
        /// </summary>
        public int NumeroTrabajosEnCola
        {
            get { return FPrintQueue == null ? 0 : FPrintQueue.NumberOfJobs; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public PuertoSistema(PrintQueue printQueue, System.Windows.Threading.Dispatcher dispatcher)
        {
            // With a null queue the constructor returns early. NombrePuerto stays null, Estado and
            // Dispatcher keep their defaults, and the byte writer and ClearJobs return without
            // doing anything.
            if (printQueue == null)
                return;

            FPrintQueue = printQueue;
            FDispatcher = dispatcher;
            
            NombrePuerto = printQueue.QueuePort.Name;

            Estado = enumEstadoPuerto.Abierto;
        }

        /// <summary>
        /// Método que se encarga de abrir la comunicación o no
        /// </summary>
        /// <param name="NombrePuerto">Nombre del puerto a abrir</param>
        /// <returns></returns>
        public override bool Abrir(string NombrePuerto)
        {
            return true;
        }

        /// <summary>
        /// Método que se encarga de cerrar el puerto
        /// </summary>
        /// <returns></returns>
        public override bool Cerrar()
        {
            return true;
        }

        /// <summary>
        /// Elimina todos los trabajos de la cola de impresión
        /// </summary>
        public void ClearJobs()
        {
            if (FPrintQueue == null)
                return;
            PrintJobInfoCollection ps = FPrintQueue.GetPrintJobInfoCollection();
            foreach (PrintSystemJobInfo item in ps)
            {
                // Cancel asks the spooler to delete each job. Jobs added after the collection was
                // read are not touched.
                item.Cancel();
            }
        }


        /// <summary>
        /// Indica si el trabajo de test de impresión está disponible en la cola de impresión o no.
        /// </summary>
        public bool IsPrintTestInQueue
        {
            get
            {
                try
                {
                    if (FPrintQueue == null)
                        return false;
                    bool resultado = false;
                    // Invoke blocks until the lambda has run on the dispatcher thread, so
                    // resultado is set before it is returned.
                    Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(() =>
                        {
                            PrintJobInfoCollection ps = FPrintQueue.GetPrintJobInfoCollection();
                            foreach (PrintSystemJobInfo item in ps)
                            {
                                if ((item.Name == NOMBRE_PRUEBA_IMPRESION) || (item.Name == NOMBRE_TRABAJOS_IMPRESION))
                                {
                                    resultado = true;
                                    break;
                                }
                            }
                        }));
                    return resultado;
                }
                catch
                {
                    // Any exception, including one from a null Dispatcher, is reported as no
                    // matching job in the queue.
                    return false;
                }
            }
        }

        /// <summary>
        /// No está implementado.
        /// </summary>
        public override void Leer()
        {
        }

        /// <summary>
        /// Imprime la cadena solicitada con el nombre de trabajo por defecto "PelbeRenScale_Document" y deja los datos en la cola de impresión.
        /// </summary>
        /// <param name="datos">Iamagen en forma de string decodificada para mandar al puerto</param>
        public override void Escribir(string datos, bool autoCerrarPuerto)
        {
            Escribir(NOMBRE_TRABAJOS_IMPRESION, datos, autoCerrarPuerto);
        }
        /// <summary>
        /// Imprime la cadena solicitada con el nombre de trabajo indicado y deja los datos en la cola de impresión.
        /// </summary>
        /// <param name="datos">Iamagen en forma de string decodificada para mandar al puerto</param>
        public void Escribir(string nombreJob, string datos, bool autoCerrarPuerto)
        {
            byte[] arraydatos = new byte[datos.Length];
            // Characters outside ASCII become '?' bytes, so only ASCII text reaches the printer
            // unchanged.
            arraydatos = System.Text.Encoding.ASCII.GetBytes(datos);

            Escribir(nombreJob, arraydatos, autoCerrarPuerto);
        }

        /// <summary>
        /// Imprime la cadena solicitada con el nombre de trabajo indicado aplicando la configuración de impresión solicitada.
        /// </summary>
        /// <param name="nombreJob">Nombre del trabajo que se mostrara en la cola de trabajo de impresión.</param>
        /// <param name="datos">Iamagen en forma de string decodificada para mandar al puerto</param>
        public void Escribir(string nombreJob, string cadena, ConfiguracionImpresion configuracion)
        {
            // The queue's ticket is cloned, changed and assigned to the queue. The original is put
            // back after the write, so later jobs use the previous settings.
            PrintTicket ticket = FPrintQueue.UserPrintTicket;
            PrintTicket currentTicket = ticket.Clone();
            currentTicket.OutputQuality = configuracion.Calidad;

            currentTicket.OutputColor = configuracion.Color;
            currentTicket.PageMediaSize = configuracion.DimensionesPapel;
            currentTicket.PageOrientation = configuracion.Orientacion;
            currentTicket.CopyCount = configuracion.NumCopias;
            FPrintQueue.UserPrintTicket = currentTicket;

            try
            {
                // ASCII bytes, as the string overload sends.
                byte[] arraydatos = Encoding.ASCII.GetBytes(cadena);
                this.Escribir(nombreJob, arraydatos, true);
            }
            finally
            {
                // Restore the UserPrintTicket to it's previous state
                FPrintQueue.UserPrintTicket = ticket;
            }
        }

        /// <summary>
        /// Imprime el array de bytes solicitado con el nombre de trabajo por defecto "PelbeRenScale_Document".
        /// Cierra el puerto para que se manden los datos
        /// </summary>
        /// <param name="datos"></param>
        public override void Escribir(byte[] datos, bool autoCerrarPuerto)
        {
            Escribir(NOMBRE_TRABAJOS_IMPRESION, datos, autoCerrarPuerto);
        }
        /// <summary>
        /// Imprime el array de bytes solicitado con el nombre de trabajo indicado.
        /// Cierra el puerto para que se manden los datos
        /// </summary>
        /// <param name="datos"></param>
        public void Escribir(string nombreJob, byte[] datos, bool autoCerrarPuerto)
        {
            if (FPrintQueue == null)
                return;

            // The true argument commits the job when the stream is closed. Close must come after
            // Write and Flush, or the job is not handed to the spooler.
            PrintQueueStream buffer = new PrintQueueStream(FPrintQueue, nombreJob, true);

            try
            {
                buffer.Write(datos, 0, datos.Length);
                buffer.Flush();
            }
            finally
            {
                buffer.Close();
            }
        }

        /// <summary>
        /// Polls the PrintSystemJobInfo passed as param until it completes, fails or times out, and
        /// raises OnError for each problem seen. esperando is the flag that keeps the loop running.
        /// </summary>
        private void CallBack_EstadoPrintJob(object param)
        {
            bool esperando = true;
            bool CancelarTrabajo = false;
            PrintJobStatus printStatus = PrintJobStatus.None;

            Stopwatch sw = new Stopwatch();
            sw.Start();
            long tiempoInicial = sw.ElapsedMilliseconds;
            do
            {
                Thread.Sleep(PERIODO_ESTADO_IMPRESION);

                // Refresh and JobStatus run on the dispatcher thread. The blocking Invoke makes
                // printStatus current before it is tested.
                Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(() =>
                    {
                        (param as PrintSystemJobInfo).Refresh();
                        printStatus = (param as PrintSystemJobInfo).JobStatus;

                    }));

                // The flags are tested in this order, so a status with several flags reports only
                // the first match. Blocked, Error, Offline and PaperOut end the loop and cancel
                // the job.
                if ((printStatus & PrintJobStatus.Blocked) == PrintJobStatus.Blocked)
                {
                    GenerarError("", "DocumentoBloqueado");
                    esperando = false;
                    CancelarTrabajo = true;
                }
                else if ((printStatus & PrintJobStatus.Error) == PrintJobStatus.Error)
                {
                    GenerarError("", "NoImprimirDocumento");
                    esperando = false;
                    CancelarTrabajo = true;
                }
                else if ((printStatus & PrintJobStatus.Offline) == PrintJobStatus.Offline)
                {
                    GenerarError("", "NoImpresoraLinea");
                    esperando = false;
                    CancelarTrabajo = true;
                }
                else if ((printStatus & PrintJobStatus.PaperOut) == PrintJobStatus.PaperOut)
                {
                    GenerarError("", "NoPapelImpresora");
                    esperando = false;
                    CancelarTrabajo = true;
                }
                else if ((printStatus & PrintJobStatus.Paused) == PrintJobStatus.Paused)
                {
                    // Paused keeps the loop running, so OnError fires about once a second until
                    // the job resumes or the timeout ends the wait.
                    GenerarError("", "DocumentoDetenido");
                }
                else if ((printStatus & PrintJobStatus.Completed) == PrintJobStatus.Completed)
                {
                    esperando = false;
                }
                else if ((printStatus & PrintJobStatus.Deleted) == PrintJobStatus.Deleted)
                {
                    esperando = false;
                }
                // With the 1000 ms sleep, the timeout trips on about the eleventh poll. It ends
                // the loop, but the job is not cancelled.
                long tiempoFinal = sw.ElapsedMilliseconds;
                //Este es el control del Timeout estático
                if ((tiempoFinal - tiempoInicial) > 10000)
                {
                    GenerarError("", "NoImprimirDocumento");
                    esperando = false;
                }
            }
            while (esperando);

            sw.Stop();

            if (CancelarTrabajo)
            {
                Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(() =>
                    {
                        (param as PrintSystemJobInfo).Cancel();
                    }));
                return;
            }
        }

        private void GenerarError(string nombreFuncion, string mensaje)
        {
            // Handlers always run on the FDispatcher thread, and the polling thread waits until
            // they return.
            FDispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(() => {
                if (FOnError != null)
                    FOnError(this, new ErrorDispositivoEventArgs(nombreFuncion, mensaje));
            }));
 
        }

        /// <summary>
        /// Imprime el caracter Ascii que se le pasa como parámetro con el nombre de documento por defecto "PelbeRenScale_Document".
        /// </summary>
        /// <param name="CaracterAscii">Comando Ascii a enviar al puerto</param>
        public override void Escribir(int caracterAscii, bool autoCerrarPuerto)
        {
            Escribir(NOMBRE_TRABAJOS_IMPRESION, caracterAscii, autoCerrarPuerto);
        }

        /// <summary>
        /// Imprime el caracter Ascii que se le pasa como parámetro con el nombre de documento
        /// que se le indica
        /// </summary>
        /// <param name="CaracterAscii">Comando Ascii a enviar al puerto</param>
        public void Escribir(string nombreJob, int caracterAscii, bool autoCerrarPuerto)
        {
            // Convert.ToByte throws OverflowException for values below 0 or above 255.
            byte[] datos = new byte[] { Convert.ToByte(caracterAscii) };
            Escribir(nombreJob, datos, autoCerrarPuerto);
        }

        public void Escribir(string nombreJob, FixedDocument fixedDocument, PageOrientation pageOrientation, int numCopias)
        {
            FPrintQueue.UserPrintTicket.CopyCount = numCopias;
            FPrintQueue.UserPrintTicket.PageOrientation = pageOrientation;

            XpsDocumentWriter xpsdw = PrintQueue.CreateXpsDocumentWriter(FPrintQueue);
            // The queue shows a job under its description; any text may name it.
            FPrintQueue.CurrentJobSettings.Description = nombreJob;
            // WriteAsync returns before the document is spooled. This method reports neither
            // completion nor failure.
            xpsdw.WriteAsync(fixedDocument);
        }
    }

}
