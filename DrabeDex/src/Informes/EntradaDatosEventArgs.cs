using System;

namespace Informes
{
    /// <summary>
    /// Data received by a port, as text.
    /// </summary>
    public class EntradaDatosEventArgs : EventArgs
    {
        public EntradaDatosEventArgs(string datos)
        {
            this.Datos = datos;
        }

        public string Datos { get; private set; }
    }
}
