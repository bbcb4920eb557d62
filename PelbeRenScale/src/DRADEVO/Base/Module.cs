using System;

namespace DRADEVO.Base
{
    /// <summary>
    /// Base of the modules and their controllers: Close hands its result unchanged to the OnClosed
    /// subscribers.
    /// </summary>
    public abstract class Module
    {
        public event ClosedEventHandler OnClosed;

        protected void Close(object result)
        {
            ClosedEventHandler handler = this.OnClosed;

            if (handler != null)
            {
                handler(this, new ClosedEventArgs(result));
            }
        }
    }
}
