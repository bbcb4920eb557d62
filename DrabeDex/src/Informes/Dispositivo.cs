/*
 * Abstract base for devices identified by type codes, holding shared identity, configuration and
 * lock state that data binding can observe. Subclasses supply the test, configuration and image
 * members. They use the protected helpers to turn comma-separated command text into bytes and to
 * raise test-finished and error events. Most settable properties notify through
 * SendPropertyChanged, and setting Password also updates IsLocked. Configurable properties carry a
 * Parametro attribute with a numeric id, and there is also a Parametros dictionary keyed by int.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Media.Imaging;

namespace Informes
{
    public abstract class Dispositivo : INotifyPropertyChanged, IDispositivo
    {
        /// <summary>
        /// Device type codes for Tipo; NO_DEFINIDO marks an unset type.
        /// </summary>
        public const int NO_DEFINIDO = 0;
        public const int ID_IMPRESORATIQUETS = 451;
        public const int ID_DISPLAY = 452;
        public const int ID_SCANNER = 453;
        public const int ID_CAJON = 454;
        public const int ID_TEF = 455;
        public const int ID_PINPAD = 456;
        public const int ID_FISCALPRINTER = 457;
        public const int ID_IMPRESORAFACTURAS = 458;

        private const string MAPA_CARACTERES_REGION = "iso-8859-2";
        /// <summary>
        /// Folder name that PathImagenes appends to the application base directory.
        /// </summary>
        public const string PATH_IMAGENES = "Data";

        //Atributos
        private Int64 FId;
        private Int32 FTipo;
        private String FName;
        private Int32 FInterfaz;
        private String FSecuencia1;
        private String FSecuencia2;
        private Int64 FIdModelo;
        private Boolean FIsInitialized;
        private bool FIsLocked;
        private string FPassword;
        /// <summary>
        /// Created empty in the constructor and replaceable through the Parametros setter.
        /// </summary>
        private Dictionary<int, object> FParametros;

        public event TestFinalizadoEventHandler OnTestFinalizado;
        public event ErrorDispositivoEventHandler OnError;

        public abstract void IniciarTest();
        public abstract void DetenerTest();
        public abstract void Configurar();

        public abstract BitmapImage Imagen { get; }

        #region Propiedades
        /// <summary>
        /// Id, Tipo and IsInitialized raise no change notification, unlike the other settable
        /// properties.
        /// </summary>
        public Int64 Id
        {
            get { return FId; }
            set { FId = value; }
        }

        public Int32 Tipo
        {
            get { return FTipo; }
            set { FTipo = value; }
        }

        public String Name
        {
            get { return FName; }
            set
            {
                FName = value;
                this.SendPropertyChanged("Name");
            }
        }

        public Int64 IdModelo
        {
            get { return FIdModelo; }
            set
            {
                FIdModelo = value;
                this.SendPropertyChanged("IdModelo");
            }
        }

        public Boolean IsInitialized
        {
            get { return FIsInitialized; }
            set { FIsInitialized = value; }
        }

        public bool IsLocked
        {
            get { return FIsLocked; }
            set
            {
                FIsLocked = value;
                this.SendPropertyChanged("IsLocked");
            }
        }

        public String PathImagenes
        {
            // Plain concatenation with no separator added, relying on BaseDirectory's trailing
            // separator.
            get { return AppDomain.CurrentDomain.BaseDirectory + PATH_IMAGENES; }
        }

        /// <summary>
        /// The Parametro ids used here are 1, 3, 4 and 5.
        /// </summary>
        [Parametro(Id = 1)]
        public int Interfaz
        {
            set { FInterfaz = value; this.SendPropertyChanged("Interfaz"); }
            get { return this.FInterfaz; }
        }

        [Parametro(Id = 3)]
        public string Secuencia1
        {
            set { FSecuencia1 = value; this.SendPropertyChanged("Secuencia1"); }
            get { return this.FSecuencia1; }
        }

        [Parametro(Id = 4)]
        public string Secuencia2
        {
            set { FSecuencia2 = value; this.SendPropertyChanged("Secuencia2"); }
            get { return this.FSecuencia2; }
        }

        [Parametro(Id = 5)]
        public string Password
        {
            set
            {
                FPassword = value;

                // Any non-empty password locks the device, and null or empty unlocks it. IsLocked
                // raises its own notification before the one for Password.
                if ((value != null) && (value != ""))
                {
                    this.IsLocked = true;
                }
                else
                {
                    this.IsLocked = false;
                }
                
                this.SendPropertyChanged("Password");
            }
            get { return this.FPassword; }
        }
        #endregion

        /// <summary>
        /// With no named tokens, every item in the command must be a number.
        /// </summary>
        protected byte[] ParseComando(string comando)
        {
            return ParseComando(comando, new Dictionary<string, byte>());
        }

        protected byte[] ParseComando(string comando, Dictionary<string, byte> parametros)
        {
            // Each comma-separated item becomes one byte. With parametros {"ESC": 27}, "ESC, 64"
            // gives [27, 64].
            string[] valores = comando.Split(',');
            byte[] bytes = new byte[valores.Length];

            for (int i = 0; i < valores.Length; i++)
            {
                // Named items match only after trimming; lookup is case-sensitive.
                if (parametros.ContainsKey(valores[i].Trim()))
                {
                    bytes[i] = parametros[valores[i].Trim()];
                }
                else
                {
                    // Convert.ToInt32 accepts surrounding spaces, and the unchecked cast keeps
                    // only the low 8 bits, so 300 becomes 44. An empty item, as in "1,,2", throws
                    // FormatException.
                    bytes[i] = (byte)Convert.ToInt32(valores[i]);
                }
            }

            return bytes;
        }

        /// <summary>
        /// Nothing is raised when no handler is attached. nombreFuncion names the failing operation
        /// for the handler.
        /// </summary>
        protected void RaiseError(string nombreFuncion, String message)
        {
            if (OnError != null)
            {
                OnError(this, new ErrorDispositivoEventArgs(nombreFuncion, message));
            }
        }

        /// <summary>
        /// isCorrecto reports whether the test passed; with no subscribers nothing is raised.
        /// </summary>
        protected void RaiseTestFinalizado(bool isCorrecto, String message)
        {
            if (OnTestFinalizado != null)
            {
                OnTestFinalizado(this, new TestFinalizadoEventArgs(isCorrecto, message));
            }
        }


        public Dictionary<int, object> Parametros
        {
            get { return this.FParametros; }
            set { this.FParametros = value; }
        }

        public Dispositivo()
        {
            // The dictionary is never null unless a caller sets it to null.
            this.FParametros = new Dictionary<int, object>();
        }

        //DataBind
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The name strings passed in must match the property names exactly, or bound controls will
        /// not refresh.
        /// </summary>
        protected void SendPropertyChanged(String propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
