/*
 * Event data that pairs the current password-entry state (EstadoEntradaPassword) with a text
 * value, both set once in the constructor and read-only to handlers.
 */
using System;

namespace DrabeDex
{
    public class PasswordNotificationEventArgs : EventArgs
    {
        public PasswordNotificationEventArgs(EstadoEntradaPassword estado, string text)
        {
            this.Estado = estado;
            this.Text = text;
        }

        /// <summary>
        /// Estado actual del password
        /// </summary>
        public EstadoEntradaPassword Estado {get;private set;}

        public string Text { get; private set; }
    }
}
