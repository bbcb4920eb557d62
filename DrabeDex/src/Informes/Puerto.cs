using System;
using System.Threading;

namespace Informes
{
    /// <summary>
    /// Base for output ports. Subclasses implement Abrir, Cerrar, Leer and the three Escribir
    /// overloads, and declare OnError.
    /// </summary>
    public abstract class Puerto
    {
        #region VARIABLES

        private string FNombrePuerto;
        private enumProcesoPuerto FProceso;
        private enumEstadoPuerto FEstado;

        // Threads with which we read from and write to the port
        private Thread FHiloLeer;
        private Thread FHiloEscribir;

        #endregion

        #region EVENTOS

        abstract public event ErrorDispositivoEventHandler OnError;
        #endregion

        #region PROTOTIPOS

        // Método para la apertura del puerto
        abstract public bool Abrir(string NombrePuerto);
        // Método para el cierre del puerto
        abstract public bool Cerrar();
        // Método para la lectura del puerto en un Thread
        abstract public void Leer();
        // Método para enviar los datos al puerto abierto
        abstract public void Escribir(string Datos, bool autoCerrarPuerto);
        // Método para enviar los datos al puerto abierto
        abstract public void Escribir(byte[] Datos, bool autoCerrarPuerto);
        // Método para enviar los datos al puerto abierto
        abstract public void Escribir(Int32 CaracterAscii, bool autoCerrarPuerto);

        #endregion

        #region PROPIEDADES

        public enumProcesoPuerto Proceso
        {
            get { return FProceso; }
            set { FProceso = value; }
        }
        public enumEstadoPuerto Estado
        {
            get { return FEstado; }
            set { FEstado = value; }
        }

        protected Thread HiloLeer
        {
            get { return FHiloLeer; }
            set { FHiloLeer = value; }
        }
        protected Thread HiloEscribir
        {
            get { return FHiloEscribir; }
            set { FHiloEscribir = value; }
        }
        public string NombrePuerto
        {
            get { return FNombrePuerto; }
            set { FNombrePuerto = value; }
        }
        /// <summary>
        /// Devuelve el número deo puerto
        /// </summary>
        public int NumeroPuerto
        {
            get { return GetNumeroPuerto(); }
        }
        #endregion

        #region PRIVADAS
        /// <summary>
        /// Devuelve el número deo puerto
        /// </summary>
        private int GetNumeroPuerto()
        {
            // Only the last character of the name is used: "COM3" gives 3, but "COM12" gives 2. An
            // empty name gives -1.
            int resultado = 0;
            if (NombrePuerto.Length > 0)
            {
                try
                {
                    // A last character that is not a digit makes Convert.ToInt32 throw
                    // FormatException, which the catch turns into -1.
                    resultado = Convert.ToInt32(NombrePuerto.Substring(NombrePuerto.Length - 1));
                }
                catch (Exception)
                {
                    resultado = -1;
                }
            }
            else
            {
                resultado = -1;
            }
            return resultado;
        }                
        #endregion

        #region CONSTRUCTORES
        protected Puerto()
		{
		}
		#endregion		
    }

}
