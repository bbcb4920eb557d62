/*
 * Pairs a body field style with the control template that draws it.
 */
using System.Windows.Controls;

namespace Informes
{
    public class BodyCampo
    {
        public enumEstiloCampo Estilo { get; set; }

        public ControlTemplate Template { get; set; }
    }
}
