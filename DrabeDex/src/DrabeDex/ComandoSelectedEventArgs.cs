/*
 * Event data holding a single IComando, set once in the constructor and exposed through a
 * read-only property.
 */
using System;


namespace DrabeDex
{
    public class ComandoSelectedEventArgs:EventArgs
    {
        private IComando comando;

        public ComandoSelectedEventArgs(IComando comando)
        {
            this.comando = comando;
        }

        public IComando Comando
        {
            get { return this.comando; }
        }  
    }
}
