using System;

namespace Informes
{
    /// <summary>
    /// Error reported by a device or port: the function that failed and its message.
    /// </summary>
    public class ErrorDispositivoEventArgs : EventArgs
    {
        public ErrorDispositivoEventArgs(string nombreFuncion, string message)
        {
            this.NombreFuncion = nombreFuncion;
            this.Message = message;
        }

        public string NombreFuncion { get; private set; }

        public string Message { get; private set; }
    }
}
