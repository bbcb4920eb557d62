/*
 * WPF view of the clock-in screen. It shows itself through MainWindow.ShowView, exposes the typed
 * user name and the PasswordBox content, and raises the clock and close events for the controller.
 * The controller reports both failed and successful attempts through MostrarMensaje.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PelbeRenScale;

namespace DRADEVO.Modules.ControlPresencia
{
    public partial class ViewControlPresencia : UserControl, IViewControlPresencia
    {
        public event EventHandler OnFichar;

        public event EventHandler OnCerrar;

        public ViewControlPresencia()
        {
            InitializeComponent();
        }

        public string Usuario
        {
            get { return this.TextUsuario.Text; }
        }

        public string Password
        {
            // A PasswordBox exposes its content through Password rather than Text.
            get { return this.TextPassword.Password; }
        }

        public void Mostrar()
        {
            MainWindow.ShowView(this);
        }

        /// <summary>
        /// The password is cleared after each attempt, ready for the next user.
        /// </summary>
        public void MostrarMensaje(string mensaje)
        {
            this.TextMensaje.Text = mensaje;
            this.TextPassword.Clear();
        }

        private void Fichar_Click(object sender, RoutedEventArgs e)
        {
            this.OnFichar(this, EventArgs.Empty);
        }

        private void Cerrar_Click(object sender, RoutedEventArgs e)
        {
            this.OnCerrar(this, EventArgs.Empty);
        }
    }
}
