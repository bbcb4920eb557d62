using System.Windows.Controls;
using System.Windows.Media;
using System;
using System.Printing;

namespace Informes
{
    /// <summary>
    /// Config params for printing. It suppose an extension of the configurable attributes of an input control (Text) 
    /// </summary>
    public class ConfiguracionImpresion
    {
        /// <summary>
        /// Properties start at their type defaults. PuertoSistema.Escribir copies Calidad, Color,
        /// DimensionesPapel, Orientacion and NumCopias into the print ticket without checks, so set
        /// them before printing.
        /// </summary>
        public ConfiguracionImpresion()
        {
        }

        /// <summary>
        /// Print quality
        /// </summary>
        public OutputQuality Calidad { get; set; }

        /// <summary>
        /// Print resolution (dpi)
        /// </summary>
        public int Resolucion { get; set; }

        /// <summary>
        /// Print color
        /// </summary>
        public OutputColor Color { get; set; }

        /// <summary>
        /// Lenght x width of the target page
        /// </summary>
        public PageMediaSize DimensionesPapel { get; set; }

        /// <summary>
        /// Orientation of the target page: Portrait, landscape
        /// </summary>
        public PageOrientation Orientacion { get; set; }

        /// <summary>
        /// Number of copies to print
        /// </summary>
        public Int32 NumCopias { get; set; }
    }
}
