/*
 * Licence-key form: it returns the typed key, shows the refusal message, and raises OnAceptar or
 * OnCancelar for ControllerLicencia.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PelbeRenScale;

namespace DRADEVO.Modules.Licencia
{
    public partial class ViewLicencia : UserControl, IViewLicencia
    {
        public event EventHandler OnAceptar;

        public event EventHandler OnCancelar;

        public ViewLicencia()
        {
            InitializeComponent();
        }

        public string Clave
        {
            // The text is read on each call, so the controller's check and its save both use the
            // box's current text, untrimmed.
            get { return this.TextClave.Text; }
        }

        public void Mostrar()
        {
            MainWindow.ShowView(this);
        }

        public void MostrarMensaje(string mensaje)
        {
            // Each message overwrites the previous one.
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
