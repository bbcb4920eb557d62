using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace DrabeDex
{
    /// <summary>
    /// Text box of the forms. Enter, from the keyboard or from the on-screen keyboard, leaves the
    /// entry through OnExitPorTeclado.
    /// </summary>
    public class LabeledTextBox : TextBox
    {
        public event EventHandler<TeclaPulsadaEventArgs> OnExitPorTeclado;

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Key == Key.Enter)
            {
                SendExitPorTeclado(e.Key);
            }
        }

        internal void SendExitPorTeclado(Key key)
        {
            if (OnExitPorTeclado != null)
            {
                OnExitPorTeclado(this, new TeclaPulsadaEventArgs(key, Text));
            }
        }
    }
}
