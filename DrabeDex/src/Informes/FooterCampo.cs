/*
 * Data holder for a report footer column; Width starts at 0, unlike HeaderCampo.
 */
using System.Windows.Controls;


namespace Informes
{
    public class FooterCampo
    {
        public string Titulo { get; set; }

        public enumTipoPieCampo Tipo { get; set; }

        public ControlTemplate Template { get; set; }

        public double Width { get; set; }
    }
}
