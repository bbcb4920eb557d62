/*
 * Data holder for a report header column, whose Width the constructor sets to NaN.
 */
using System.Windows.Controls;
using System;

namespace Informes
{
    public class HeaderCampo
    {
        public HeaderCampo()
        {
            // NaN marks the width as automatic until a caller assigns one.
            Width = double.NaN;
        }

        public string Titulo { get; set; }

        public Double Width { get; set; }

        public ControlTemplate Template { get; set; }
    }
}
