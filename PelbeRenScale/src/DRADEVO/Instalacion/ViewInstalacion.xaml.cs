/*
 * Installation form: each getter reads its control when called, Mostrar puts the view in the main
 * window, MostrarMensaje shows an error, and the two buttons raise OnAceptar and OnCancelar for
 * ControllerInstalacion.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PelbeRenScale;

namespace DRADEVO.Modules.Instalacion
{
    public partial class ViewInstalacion : UserControl, IViewInstalacion
    {
        public event EventHandler OnAceptar;

        public event EventHandler OnCancelar;

        public ViewInstalacion()
        {
            InitializeComponent();
        }

        public string NombreEmpresa
        {
            // The text is returned as typed, with no trimming or check for empty values.
            get { return this.TextNombreEmpresa.Text; }
        }

        public string Cif
        {
            get { return this.TextCif.Text; }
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
            // The message replaces any earlier one.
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
