/*
 * Base class that raises PropertyChanged with a given property name for subclasses, doing nothing
 * when no handler is attached.
 */
using System.ComponentModel;


namespace DrabeDex
{
    public class NotifyPropertyClass : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void SendPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));

        }
        
    }
}
