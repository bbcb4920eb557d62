/*
 * Event data reporting whether a test finished correctly, with a message; both values can still be
 * changed after construction.
 */
using System;
using System.Windows;

namespace Informes
{
    /// <summary>
    /// Argumentos del evento de generacion del informe 
    /// </summary>
    public class TestFinalizadoEventArgs : EventArgs
    {
        private bool FIsCorrecto;
        private string FMessage;

        public TestFinalizadoEventArgs(bool isCorrecto, string message)
        {
            this.FIsCorrecto = isCorrecto;
            this.FMessage = message;
        }

        public bool IsCorrecto
        {
            get { return FIsCorrecto; }
            set { FIsCorrecto = value; }
        }

        public string Message
        {
            get { return FMessage; }
            set { FMessage = value; }
        }

    }
}
