/*
 * Drives a Windows print queue as a receipt printer. Reports print either as an XPS fixed document
 * or as one byte stream of text and printer commands. Impresora wraps a PrintQueue in a
 * PuertoSistema port. Inicializar, called by the queue-based constructors and by Configurar, takes
 * the printer's names, stores the dispatcher, loads the command templates and sets IsInitialized,
 * which Imprimir(Informe) requires. Text mode walks every band row, pads or cuts the text to fixed
 * widths, puts SetEstilo font commands before each field and ends with a paper cut. The print test
 * also starts a timeout thread that reports an error through the dispatcher.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Printing;
using System.Windows.Documents;
using System.Threading;
using Informes;

namespace Informes
{
    /// <summary>
    /// Representa a una impresora.
    /// </summary>
    public class Impresora : DispositivoPuerto
    {
        #region Miembros

        /// <summary>
        /// Width of a text-mode line in characters: single-field rows and separators are padded and
        /// cut to it, and it is also the separator width when a field gives no NumCaracteres.
        /// </summary>
        private const int NUM_CARACTERES_POR_LINEA = 42;
        private const int TIEMPO_ESPERA_IMAGEN_IMPRESORA = 15000; //Número de ms máximo a esperar mientras se comprueba la impresora
        private const int TIEMPO_ESPERA_ESTADO_IMPRESORA = 1500; //Número de ms máximo a esperar mientras se comprueba la impresora
        /// <summary>
        /// Delay before the background check in ImprimirPruebaImpresion decides whether the test
        /// job is still queued.
        /// </summary>
        private const int TIEMPO_ESPERA_PRUEBA_IMPRESION = 15000; //Número de ms máximo a esperar mientras se comprueba la impresora
        private const int MIN_NUM_LINEAS = 10; //Número mínimo de filas que debe tener un informe para ser impreso en modo texto

        /// <summary>
        /// Set by Inicializar; the print-test timeout thread sends its error report and job
        /// clearing through it, so a test needs an initialized printer.
        /// </summary>
        private Dispatcher FDispatcher;
        private enumProcesoImpresora FProceso;
        private HelperReflexion FHelperReflexion = new HelperReflexion(); //Helper para obtener info dinamica de una propiedad mediante reflexión
        private bool FIsModoGrafico;
        private string FNombreEnWindows;
        /// <summary>
        /// Set by CancelarPruebaImpresion and read by the timeout thread, so a cancelled test
        /// raises no timeout error.
        /// </summary>
        private bool FIsPruebaCancelada;
        /// <summary>
        /// Filled only for published queues; Configurar uses it to open the queue on that host
        /// instead of the local print server.
        /// </summary>
        private string FNombreHost;
        /// <summary>
        /// Paper size override for graphic mode; zero means take it from the queue's capabilities,
        /// and ImprimirInformeModoGrafico sets both back to zero after each print.
        /// </summary>
        private double widthPapel;
        private double heightPapel;
        /// <summary>
        /// Command templates copied from a command set by CargarComandosImpresora; they stay null
        /// until Inicializar runs, and ParseComando turns them into bytes while a text job is
        /// built.
        /// </summary>
        private string CMD_INICIALIZAR;
        private string CMD_MAPA_CARACTERES;
        private string CMD_SET_MARGEN_LEFT;
        private string CMD_IMPRIMIR_LOGO;
        private string CMD_MODO_UNDERLINE;
        private string CMD_CORTAR_PAPEL;
        private string CMD_PETICION_ESTADO_IMPRESORA;
        private string CMD_TIPO_FUENTE;
        private string CMD_SIZE_FUENTE;

        #endregion

        #region Constructores

        /// <summary>
        /// The id-based constructors create no port and do not call Inicializar; Configurar does
        /// both later, from Name and NombreHost.
        /// </summary>
        public Impresora(long id, string nombre)
        {
            this.Id = id;
            this.Name = nombre;

            this.Tipo = ID_IMPRESORATIQUETS;
        }

        public Impresora(long id, string nombre, int tipo)
        {
            this.Id = id;
            this.Name = nombre;

            this.Tipo = tipo;

        }

        /// <summary>
        /// Crea una instancia de Impresora
        /// </summary>
        /// <param name="nombre">Nombre de la impresora</param>
        public Impresora(string nombre, Dispatcher dispatcher)
        {
            // Looks the queue up by name on the local print server and initializes at once.
            this.Puerto = new PuertoSistema(ServidorImpresion.GetLocalPrintQueue(nombre), dispatcher);
            Inicializar(dispatcher);
        }

        public Impresora(PrintQueue printQueue, Dispatcher dispatcher)
        {
            // Inicializar then replaces any name with the queue's own name.
            this.Puerto = new PuertoSistema(printQueue, dispatcher);
            Inicializar(dispatcher);

        }

        /// <summary>
        /// Without a port or a queue it returns early and leaves IsInitialized untouched, so
        /// Imprimir(Informe) then prints nothing. Otherwise IsInitialized is set last, after the
        /// names, dispatcher, interface and command templates are in place.
        /// </summary>
        private void Inicializar(Dispatcher dispatcher)
        {
            if (this.Puerto == null || ((this.Puerto as PuertoSistema).PrintQueue == null))
                return;

            this.Name = (this.Puerto as PuertoSistema).PrintQueue.Name;
            this.NombreEnWindows = (this.Puerto as PuertoSistema).PrintQueue.Name;
            // Only a published queue records its host, which later makes Configurar open the queue
            // remotely.
            if ((this.Puerto as PuertoSistema).PrintQueue.IsPublished)
            {
                this.NombreHost = (this.Puerto as PuertoSistema).PrintQueue.HostingPrintServer.Name;
            }
            this.FDispatcher = dispatcher;

            this.Interfaz = (int)enumInterfazDispositivo.WinSpool;

            // Has to run before any text-mode print, since the CMD_ fields it fills feed
            // SetEstilo, the separator rows and the paper cut.
            this.CargarComandosImpresora(new ComandosImpresoraEPSON());

            this.IsInitialized = true;
        }

        #endregion

        #region Propiedades
        /// <summary>
        /// Obtiene las características de la impresora
        /// </summary>
        public PrintCapabilities Caracteristicas
        {
            // Each access asks the queue again and needs a PuertoSistema port that holds a queue.
            get { return (this.Puerto as PuertoSistema).PrintQueue.GetPrintCapabilities(); }
        }

        /// <summary>
        /// Indica si los informes se deben imprimir como gráficos.
        /// </summary>
        [Parametro(Id = 100)]
        public bool IsModoGrafico
        {
            get { return this.FIsModoGrafico; }
            // Raises the change notification on every assignment, even of the same value.
            set
            {
                this.FIsModoGrafico = value;

                this.SendPropertyChanged("IsModoGrafico");
            }
        }

        /// <summary>
        /// Nombre de la impresora en Windows.
        /// </summary>
        [Parametro(Id = 101)]
        public string NombreEnWindows
        {
            get { return this.FNombreEnWindows; }
            set
            {
                this.FNombreEnWindows = value;

                this.SendPropertyChanged("NombreEnWindows");
            }
        }

        /// <summary>
        /// Nombre del host que publica al servidor de impresión que contiene esta 
        /// impresora.
        /// </summary>
        [Parametro(Id = 102)]
        public string NombreHost
        {
            get
            {
                return this.FNombreHost;
            }
            set
            {
                this.FNombreHost = value;
            }
        }

        public double WidthPapel
        {
            get 
            {
                return this.widthPapel;
            }
            set
            {
                this.widthPapel = value;
            }
        }

        public double HeightPapel
        {
            get 
            {
                return this.heightPapel;
            }
            set 
            {
             this.heightPapel = value;   
            }
        }
        /// <summary>
        /// Obtiene el proceso actual de la impresora.
        /// </summary>
        public enumProcesoImpresora Proceso
        {
            get { return this.FProceso; }
        }

        /// <summary>
        /// Obtiene la cola de impresión apuntada por esta instancia.
        /// </summary>
        public PrintQueue PrintQueue
        {
            // Null when the port is missing or of another type, whereas Caracteristicas assumes a
            // PuertoSistema.
            get { return (this.Puerto is PuertoSistema) ? (this.Puerto as PuertoSistema).PrintQueue : null; }
        }

        public override Puerto Puerto
        {
            get
            {
                return (PuertoSistema)this.FPuerto;
            }
            set
            {
                // A non-null port gets ControlarErroresPuerto called on it; assigning null just
                // clears the field.
                this.FPuerto = value;                

                if (this.FPuerto != null)
                    this.ControlarErroresPuerto();
            }
        }

        /// <summary>
        /// Obtiene la imagen de la impresora.
        /// </summary>
        public override BitmapImage Imagen
        {
            get
            {
                // This device provides no image.
                return null;
            }
        }

        #endregion

        #region Métodos


        /// <summary>
        /// Realiza la impresión 
        /// </summary>
        /// <param name="cadena">Cadena a imprimir</param>
        /// <param name="nombreDocumento">Nombre que aparecerá en la cola de impresión para el documento.</param>
        public void Imprimir(string cadena, string nombreDocumento)
        {
            (this.Puerto as PuertoSistema).Escribir(nombreDocumento, cadena, true);
        }

        /// <summary>
        /// Realiza la impresion de la cadena que se pasa como parámetro.
        /// </summary>
        /// <param name="cadena">Cadena a imprimir</param>
        public void Imprimir(string nombreJob, string cadena, ConfiguracionImpresion configuracion)
        {
            (this.Puerto as PuertoSistema).Escribir(nombreJob, cadena, configuracion);
        }

        /// <summary>
        /// Realiza la impresion de la cadena que se pasa como parámetro.
        /// </summary>
        /// <param name="cadena">Cadena a imprimir</param>
        public void Imprimir(string cadena, ConfiguracionImpresion configuracion)
        {
            (this.Puerto as PuertoSistema).Escribir("PelbeRenScale_Document", cadena, configuracion);
        }

        /// <summary>
        /// Sends the bytes as they are, with none of the style, padding or cut commands the report
        /// path adds.
        /// </summary>
        public void Imprimir(byte[] byteArray)
        {
            this.Puerto.Escribir(byteArray, true);
        }

        /// <summary>
        /// Returns silently when the printer was never initialized; otherwise IsModoGrafico chooses
        /// between an XPS page and a command byte stream.
        /// </summary>
        public void Imprimir(Informe informe)
        {
            if (!this.IsInitialized)
                return;

            if (this.IsModoGrafico)
                this.ImprimirInformeModoGrafico(informe);
            else
                this.ImprimirInformeModoComando(informe);
        }

        public void Imprimir(FixedDocument fixedDocument, PageOrientation pageOrientation, int numCopias)
        {
            // A document without a name goes to the queue under the default job name.
            String nameDocument = String.IsNullOrEmpty(fixedDocument.Name)?"PelbeRenScale_Document":fixedDocument.Name;
            ((PuertoSistema)this.Puerto).Escribir(nameDocument,fixedDocument, pageOrientation, numCopias);
        }
        

        private void ImprimirInformeModoGrafico(Informe informe)
        {
            // Caller-set sizes take precedence; otherwise the queue's oriented media size is used,
            // and the fixed fallbacks apply only when the printer reports none.
            if (this.widthPapel == 0)
                this.widthPapel = (this.Caracteristicas.OrientedPageMediaWidth != null)
                                ? this.Caracteristicas.OrientedPageMediaWidth.Value
                                : 302;
            if (this.heightPapel == 0)
                this.heightPapel = (this.Caracteristicas.OrientedPageMediaHeight != null)
                                ? this.Caracteristicas.OrientedPageMediaHeight.Value
                                : 1122;
            DocumentoXps documentoXps = new DocumentoXps(this.WidthPapel,this.HeightPapel ,informe);
            this.Imprimir(documentoXps.FixedDocument, PageOrientation.Portrait, 1);
            // Resetting means a caller's size applies to one print only; the next call asks the
            // printer again.
            this.widthPapel = 0;
            this.heightPapel = 0;
        }

        /// <summary>
        /// Carga los datos de comandos de impresora a la impresora.
        /// </summary>
        /// <param name="comandos">El objeto que contiene los comandos.</param>
        private void CargarComandosImpresora(ComandosImpresora comandos)
        {
            CMD_INICIALIZAR = comandos.CMD_INICIALIZAR;
            CMD_MAPA_CARACTERES = comandos.CMD_MAPA_CARACTERES;
            CMD_SET_MARGEN_LEFT = comandos.CMD_SET_LEFT_MARGIN;
            CMD_IMPRIMIR_LOGO = comandos.CMD_IMPRIMIR_LOGO;
            CMD_MODO_UNDERLINE = comandos.CMD_MODO_UNDERLINE;
            CMD_CORTAR_PAPEL = comandos.CMD_CORTAR_PAPEL;
            CMD_PETICION_ESTADO_IMPRESORA = comandos.CMD_PETICION_ESTADO_IMPRESORA;
            CMD_SIZE_FUENTE = comandos.CMD_SIZE_FUENTE;
            CMD_TIPO_FUENTE = comandos.CMD_TIPO_FUENTE;
        }

        /// <summary>
        /// Builds the whole job in memory as one byte array and writes it to the port in a single
        /// call. It first pads short reports, then adds style commands and text for each row of
        /// each band, a line break after every row, and finally the paper cut.
        /// </summary>
        private void ImprimirInformeModoComando(Informe informe)
        {
            byte[] comandosImprimir = new byte[0];
            byte[] comandoReset = new byte[0];

            // Short reports get blank rows added to their last band, which changes the report
            // passed in; 7 rows gets 3 blanks to reach the minimum of 10, and a report needs at
            // least one band for Last() to work.
            int numFilas = informe.GetNumFilas();

            if (numFilas < MIN_NUM_LINEAS)
            {
                BandaInforme ultimaBanda = informe.Bandas.Last();
                for (int i = numFilas; i < MIN_NUM_LINEAS; i++)
                {
                    ultimaBanda.AddFilaEnBlanco();
                }
            }

            foreach (var banda in informe.Bandas)
            {
                foreach (FormatoFila fila in banda.Filas)
                {
                    switch (fila.Tipo)
                    {
                        // A separation row prints a run of spaces after the CMD_MODO_UNDERLINE
                        // command, using the first field's style and width.
                        case enumTipoFormatoFila.Separacion:

                            var campo = fila.Campos.First();

                            this.SetEstilo(ref comandosImprimir, campo);

                            // A width of zero or less means a full 42-character line.
                            int numCaracteres = campo.NumCaracteres > 0 ? campo.NumCaracteres : NUM_CARACTERES_POR_LINEA;

                            string textoImpr = this.CreateSpaces(numCaracteres);

                            switch (campo.TextAlignment)
                            {
                                case TextAlignment.Center:
                                    // Centering spreads the unused width on both sides: width 30
                                    // leaves 12, so 6 spaces each side make 42; an odd remainder
                                    // loses one space to integer division.
                                    numCaracteres = NUM_CARACTERES_POR_LINEA - numCaracteres;
                                    if (numCaracteres < 0) numCaracteres = 0;
                                    textoImpr = this.CreateSpaces(numCaracteres / 2) + textoImpr + this.CreateSpaces(numCaracteres / 2);
                                    break;
                                case TextAlignment.Left:
                                    textoImpr = textoImpr.PadRight(NUM_CARACTERES_POR_LINEA);
                                    break;
                                case TextAlignment.Right:
                                    textoImpr = textoImpr.PadLeft(NUM_CARACTERES_POR_LINEA);
                                    break;
                                default:
                                    break;
                            }

                            HelperNumerico.AddBytesToArray(ref comandosImprimir, this.ParseComando(this.CMD_MODO_UNDERLINE));

                            HelperNumerico.AddBytesToArray(ref comandosImprimir, textoImpr);
                            break;
                        case enumTipoFormatoFila.Normal:

                            // A single field owns the whole line, so its alignment and cutting use
                            // the 42-character line width.
                            if (fila.Campos.Count() == 1)
                            {
                                campo = fila.Campos.First();

                                textoImpr = GetValor(campo, fila.DataContext);

                                if (textoImpr != null)
                                {
                                    switch (campo.TextAlignment)
                                    {
                                        case TextAlignment.Center:
                                            // Centering uses the text length: 18 characters leave
                                            // 24, giving 12 spaces each side; 17 characters leave
                                            // 25 and also give 12 per side, a 41-character line.
                                            numCaracteres = NUM_CARACTERES_POR_LINEA - textoImpr.Length;
                                            if (numCaracteres < 0)
                                                numCaracteres = 0;

                                            textoImpr = this.CreateSpaces(numCaracteres / 2) + textoImpr + this.CreateSpaces(numCaracteres / 2);
                                            break;
                                        case TextAlignment.Left:
                                            textoImpr = textoImpr.PadRight(NUM_CARACTERES_POR_LINEA);
                                            break;
                                        case TextAlignment.Right:
                                            textoImpr = textoImpr.PadLeft(NUM_CARACTERES_POR_LINEA);
                                            break;
                                        default:
                                            break;
                                    }
                                    // Text longer than a line is cut to its first 42 characters,
                                    // not wrapped.
                                    if (textoImpr.Length > NUM_CARACTERES_POR_LINEA)
                                        textoImpr = textoImpr.Substring(0, NUM_CARACTERES_POR_LINEA);

                                    // The field's style commands are written just before its text.
                                    this.SetEstilo(ref comandosImprimir, campo);

                                    HelperNumerico.AddBytesToArray(ref comandosImprimir, textoImpr);
                                }
                            }
                            else
                            {
                                // With several fields, each is padded or cut to its own
                                // NumCaracteres and written one after another on the same line, so
                                // their widths set the layout rather than the line width.
                                textoImpr = "";
                                foreach (FormatoCampo formatoCampo in fila.Campos)
                                {
                                    textoImpr = GetValor(formatoCampo, fila.DataContext);

                                    if (textoImpr != null)
                                    {
                                        switch (formatoCampo.TextAlignment)
                                        {
                                            case TextAlignment.Center:
                                                // Centering here works within the field's own width;
                                                // a 10-wide field holding 4 characters gets 3 spaces
                                                // each side.
                                                numCaracteres = formatoCampo.NumCaracteres - textoImpr.Length;
                                                if (numCaracteres < 0)
                                                    numCaracteres = 0;

                                                textoImpr = this.CreateSpaces(numCaracteres / 2) + textoImpr + this.CreateSpaces(numCaracteres / 2);
                                                break;
                                            case TextAlignment.Left:
                                                textoImpr = textoImpr.PadRight(formatoCampo.NumCaracteres);
                                                break;
                                            case TextAlignment.Right:
                                                textoImpr = textoImpr.PadLeft(formatoCampo.NumCaracteres);
                                                break;
                                            default:
                                                break;
                                        }
                                        // A field with NumCaracteres of zero keeps its text whole,
                                        // since padding to zero changes nothing and the cut is
                                        // skipped.
                                        if (textoImpr.Length > formatoCampo.NumCaracteres && formatoCampo.NumCaracteres > 0)
                                            textoImpr = textoImpr.Substring(0, formatoCampo.NumCaracteres);

                                        this.SetEstilo(ref comandosImprimir, formatoCampo);

                                        HelperNumerico.AddBytesToArray(ref comandosImprimir, textoImpr);
                                    }
                                }
                            }
                            break;
                        case enumTipoFormatoFila.Imagen:
                            // Image rows print nothing, but the line break below still gives each
                            // one an empty line.
                            break;
                        default:
                            break;
                    }
                    // Every row, whatever its type, ends with a line break.
                    HelperNumerico.AddBytesToArray(ref comandosImprimir, Environment.NewLine);
                }


            }

            HelperNumerico.AddBytesToArray(ref comandosImprimir, this.ParseComando(this.CMD_CORTAR_PAPEL)); //Orden de cortar el papel al final

            byte[] cadenaEscritura = new byte[0];

            HelperNumerico.AddBytesToArray(ref cadenaEscritura, comandoReset);
            HelperNumerico.AddBytesToArray(ref cadenaEscritura, comandosImprimir);
            // A system port gets a named job, with the default name when the report has none; any
            // other port receives only the bytes.
            if (this.Puerto is PuertoSistema)
            {
                String nameDocument = (informe.Nombre == null) ? "PelbeRenScale_Document" : informe.Nombre;
                (this.Puerto as PuertoSistema).Escribir(nameDocument ,cadenaEscritura, true);
            }
            else
                this.Puerto.Escribir(cadenaEscritura, true);
        }

        /// <summary>
        /// Appends two commands to the buffer: CMD_TIPO_FUENTE with parameter n taken from the font
        /// weight and style, then CMD_SIZE_FUENTE with n from the style. Both are written for every
        /// field, so a Normal, non-bold field sends 0 for both.
        /// </summary>
        private void SetEstilo(ref byte[] array, FormatoCampo formato)
        {
            byte underline = 0;
            byte estilo = 0;

            // Only the FontWeight of this style object is read; a Bold or Black weight sets the
            // first parameter before the style switch runs.
            EstiloCampo estilocampo = new EstiloCampo(formato.Body.Estilo, false);
            Dictionary<string, byte> parametros = new Dictionary<string, byte>();

            /*
            En esta TPV la fuente BoldC aparece seleccionada
             * Poniendo b seleccionamos Bold B
             * Poniendo 1(valor predeterminado) seleccionamos BoldC
             * Poniendo 8 seleccionamos BoldM
            */
            if(estilocampo.FontWeight == FontWeights.Bold)
                underline = 8;
            else if (estilocampo.FontWeight == FontWeights.Black)
                underline = 8;


            // The style switch can override the weight result: Titulo and Subrayado set their own
            // first value, while Subtitulo keeps the weight-derived one and sets only the second.
            switch (formato.Body.Estilo)
            {
                case enumEstiloCampo.Titulo:
                    underline = 8;
                    estilo = 1;
                    break;
                case enumEstiloCampo.Subtitulo:
                    estilo = 1;
                    break;
                case enumEstiloCampo.Subrayado:
                    underline = 176;
                    estilo = 1;
                    break;
                case enumEstiloCampo.Normal:
                    break;
            }

            // The same dictionary serves both commands: key n is added once, then overwritten for
            // the size command.
            parametros.Add("n", underline);
            HelperNumerico.AddBytesToArray(ref array, this.ParseComando(this.CMD_TIPO_FUENTE,parametros));

            parametros["n"] = estilo;
            HelperNumerico.AddBytesToArray(ref array, this.ParseComando(this.CMD_SIZE_FUENTE, parametros));
        }

        /// <summary>
        /// Obtiene la cadena que sera impresa a partir del DataContext y el FormatoCampo que se pasa como entrada.
        /// </summary>
        /// <param name="campo">Campo que se utilizara para formatear la propiedad que se imprimira</param>
        /// <param name="dataContext">Objeto que contiene las propiedad que se quiere formatear</param>
        /// <returns>Nueva cadena con el formato del FormatoCampo que sera impresa</returns>
        private string GetValor(FormatoCampo campo, object dataContext)
        {
            // Resolves the text by binding a throwaway ContentControl through the field's
            // SetBinding and reading its Content back as a string.
            ContentControl content = new ContentControl();

            campo.SetBinding(content, ContentControl.ContentProperty, campo.Valor, null);

            return Convert.ToString(content.Content);
        }

        /// <summary>
        /// Returns numSpaces spaces, so 3 gives three; zero or a negative count gives an empty
        /// string.
        /// </summary>
        private string CreateSpaces(int numSpaces)
        {
            string spaces = "";
            for (int i = 0; i < numSpaces; i++)
            {
                spaces += " ";
            }
            return spaces;
        }

        public void Feed()
        {
            // Writes this fixed three-byte sequence straight to the port, without going through
            // the command templates.
            this.Puerto.Escribir(new byte[3] { 27, 74, 0xff }, true);
        }
        /// <summary>
        /// Realiza una prueba de impresión, con una cabecera con el título, dos blancos, una línea de letras mayúsculas,
        /// un espacio, una línea de letras minúsculas, un espacio una línea de números y un espacio.
        /// </summary>
        public void ImprimirPruebaImpresion()
        {
            string cadenaMayusculas = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            string cadenaNumeros = "0123456789";
            // Without a port an error is raised and nothing prints.
            if (this.Puerto == null)
            {
                RaiseError("Imprimir", "ImpresoraNoEncontrada");
                return;
            }

            // While an earlier test job is still queued this call does nothing, so tests do not
            // pile up.
            if (!(this.Puerto as PuertoSistema).IsPrintTestInQueue)
            {
                // A test cancelled before does not stop this one from timing out.
                this.FIsPruebaCancelada = false;
                if (this.IsModoGrafico)
                {
                    // The page takes the queue's oriented media size directly, so the printer must
                    // report both values.
                    DocumentoXps doc = new DocumentoXps(Caracteristicas.OrientedPageMediaWidth.Value, Caracteristicas.OrientedPageMediaHeight.Value);
                    StackPanel panel = new StackPanel();

                    TextBlock txtTitulo = new TextBlock();
                    txtTitulo.Text = "HiOscale printer test";
                    txtTitulo.TextWrapping = TextWrapping.Wrap;
                    txtTitulo.FontSize = 16;
                    txtTitulo.TextDecorations = TextDecorations.Underline;
                    txtTitulo.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                    txtTitulo.Height = 35;

                    panel.Children.Add(txtTitulo);

                    TextBlock txtLetrasMayNormal = new TextBlock();
                    txtLetrasMayNormal.FontSize = 12;
                    txtLetrasMayNormal.TextWrapping = TextWrapping.Wrap;
                    txtLetrasMayNormal.Text = cadenaMayusculas;
                    panel.Children.Add(txtLetrasMayNormal);

                    TextBlock txtLetrasMayNegr = new TextBlock();
                    txtLetrasMayNegr.FontSize = 14;
                    txtLetrasMayNegr.TextWrapping = TextWrapping.Wrap;
                    txtLetrasMayNegr.FontWeight = FontWeights.Bold;
                    txtLetrasMayNegr.Text = cadenaMayusculas;
                    panel.Children.Add(txtLetrasMayNegr);

                    TextBlock txtNumerosNormal = new TextBlock();
                    txtNumerosNormal.Margin = new Thickness(0, 20, 0, 0);
                    txtNumerosNormal.FontSize = 12;
                    txtNumerosNormal.TextWrapping = TextWrapping.Wrap;
                    txtNumerosNormal.Text = cadenaNumeros;
                    panel.Children.Add(txtNumerosNormal);

                    TextBlock txtNumerosNegr = new TextBlock();
                    txtNumerosNegr.FontSize = 14;
                    txtNumerosNegr.TextWrapping = TextWrapping.Wrap;
                    txtNumerosNegr.FontWeight = FontWeights.Bold;                    
                    txtNumerosNegr.Text = cadenaNumeros;
                    panel.Children.Add(txtNumerosNegr);

                    doc.AddElemento(panel);

                    this.Imprimir(doc.FixedDocument, System.Printing.PageOrientation.Portrait, 1);
                }
                else
                {
                    // Text mode prints two test reports through the normal report path, the first
                    // in upper case and the second in lower case, each as its own job named with
                    // its index.
                    InformeTest informeTest = new InformeTest();
                    BandaInforme band = informeTest.AddBanda();

                    for (int i = 1; i <= 2; i++)
                    {
                        // The same report and band are used for both passes, with Clear called
                        // before each pass is filled.
                        informeTest.Clear();
                        informeTest.Nombre = "PelbeRenScale printer test " + i.ToString();
                        //Cabecera
                        band.AddFila("PelbeRenScale printer test " + i.ToString(),System.Windows.TextAlignment.Center, enumEstiloCampo.Subrayado);
                        band.AddFilaEnBlanco();
                        //Cuerpo
                        band.AddFila((i == 1)? cadenaMayusculas : cadenaMayusculas.ToLower(), System.Windows.TextAlignment.Left, enumEstiloCampo.Normal);
                        band.AddFila((i == 1) ? cadenaMayusculas : cadenaMayusculas.ToLower(), System.Windows.TextAlignment.Left, enumEstiloCampo.Titulo);
                        band.AddFilaEnBlanco();
                        band.AddFila(cadenaNumeros, System.Windows.TextAlignment.Left, enumEstiloCampo.Normal);
                        band.AddFila(cadenaNumeros, System.Windows.TextAlignment.Left, enumEstiloCampo.Titulo);
                        band.AddFilaSeparacion();
                        
                        band.AddFilaEnBlanco();
                        band.AddFilaEnBlanco();

                        // Going through Imprimir(Informe) adds padding rows and the paper cut, and
                        // still needs IsInitialized.
                        this.Imprimir(informeTest);
                    }

                }

                // The print call returns without waiting for the job. This thread sleeps for the
                // test delay and, unless CancelarPruebaImpresion ran meanwhile, checks whether the
                // test is still queued. If it is, it reports a timeout and clears the queue's
                // jobs.
                Thread threadTimeout = new Thread(new ThreadStart(() =>
                    {
                        Thread.Sleep(TIEMPO_ESPERA_PRUEBA_IMPRESION);

                        if (!this.FIsPruebaCancelada && (this.Puerto as PuertoSistema).IsPrintTestInQueue)
                        {
                            // Invoke blocks this worker until the dispatcher thread has raised the
                            // error and cleared the jobs.
                            this.FDispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(() =>
                            {
                                RaiseError("PruebaImpresion", "TiempoEspera");
                                (this.Puerto as PuertoSistema).ClearJobs();
                            }));
                        }
                    }));

                threadTimeout.Start();
            }
        }

        public void CancelarPruebaImpresion()
        {
            // The flag is set before the jobs are cleared, so a pending timeout check skips its
            // error.
            this.FIsPruebaCancelada = true;

            (this.Puerto as PuertoSistema).ClearJobs();
        }

        public override void IniciarTest()
        {
            // Rebuilding the port first lets the test run for printers created with the id-based
            // constructors.
            this.Configurar();
            this.ImprimirPruebaImpresion();
        }

        public override void DetenerTest()
        {
            this.CancelarPruebaImpresion();
        }

        public override void Configurar()
        {
            // With no stored host the queue is looked up locally by Name; otherwise it is opened
            // on that host. The current thread's dispatcher is stored, so the test timeout later
            // reports through the thread that called Configurar.
            if (string.IsNullOrEmpty(this.FNombreHost))
            {
                this.Puerto = new PuertoSistema(ServidorImpresion.GetLocalPrintQueue(this.Name), System.Windows.Threading.Dispatcher.CurrentDispatcher);
            }
            else
            {
                this.Puerto = new PuertoSistema(ServidorImpresion.GetRemotePrintQueue(this.Name,this.FNombreHost), System.Windows.Threading.Dispatcher.CurrentDispatcher);
            }

            this.Inicializar(System.Windows.Threading.Dispatcher.CurrentDispatcher);
        }

        #endregion
    }

    /// <summary>
    /// Minimal report used by the text-mode print test; rows are added from outside and Generar
    /// does nothing.
    /// </summary>
    public class InformeTest : Informe
    {
        public InformeTest()
            : base(400)
        {

        }

        public override void Generar()
        {

        }
    }
}
