using System;

namespace DRADEVO.Base
{
    public delegate void ClosedEventHandler(object sender, ClosedEventArgs e);

    /// <summary>
    /// Carries the result a module or controller closes with; each receiver casts it to the type
    /// it expects.
    /// </summary>
    public class ClosedEventArgs : EventArgs
    {
        public ClosedEventArgs(object result)
        {
            this.Result = result;
        }

        public object Result { get; private set; }
    }
}
