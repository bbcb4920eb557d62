/*
 * Log-on form: it returns the typed user and password, shows a message, and turns its two buttons
 * into the OnAceptar and OnCancelar events that ControllerInicializacion handles.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PelbeRenScale;

namespace DRADEVO.Modules.Inicializacion
{
    public partial class ViewInicializacion : UserControl, IViewInicializacion
    {
        public event EventHandler OnAceptar;

        public event EventHandler OnCancelar;

        public ViewInicializacion()
        {
            InitializeComponent();
        }

        public string Usuario
        {
            get { return this.TextUsuario.Text; }
        }

        public string Password
        {
            // The password comes from a PasswordBox and is returned as a plain string.
            get { return this.TextPassword.Password; }
        }

        public void Mostrar()
        {
            MainWindow.ShowView(this);
        }

        public void MostrarMensaje(string mensaje)
        {
            // Each message replaces the previous one and stays until the next call.
            this.TextMensaje.Text = mensaje;
        }

        private void Aceptar_Click(object sender, RoutedEventArgs e)
        {
            this.OnAceptar(this, EventArgs.Empty);
        }

        private void Cancelar_Click(object sender, RoutedEventArgs e)
        {
            this.OnCancelar(this, EventArgs.Empty);
        }
    }
}
