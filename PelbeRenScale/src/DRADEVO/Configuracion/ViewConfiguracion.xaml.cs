/*
 * WPF view of the configuration screen. It shows itself through MainWindow.ShowView and turns its
 * three buttons into the events the configuration controller subscribes to. It also answers the
 * controller's calls for the chosen culture, a backup file and messages. The controller reads
 * Idioma and calls SeleccionarCopiaSeguridad only after the matching event, so whatever the combo
 * holds at click time is what gets saved.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using PelbeRenScale;

namespace DRADEVO.Modules.Configuracion
{
    public partial class ViewConfiguracion : UserControl, IViewConfiguracion
    {
        public event EventHandler OnCambiarIdioma;

        public event EventHandler OnRestaurarCopia;

        public event EventHandler OnCancelar;

        public ViewConfiguracion()
        {
            InitializeComponent();
        }

        public string Idioma
        {
            // Null when nothing is selected or the selected value is not a string; the controller
            // then returns without saving a language.
            get { return this.ComboIdioma.SelectedValue as string; }
        }

        public void Mostrar(string idioma)
        {
            this.ComboIdioma.SelectedValue = idioma;
            MainWindow.ShowView(this);
        }

        public string SeleccionarCopiaSeguridad()
        {
            OpenFileDialog dialogo = new OpenFileDialog();
            dialogo.Filter = "Copias de seguridad (*.bak)|*.bak|Todos los archivos (*.*)|*.*";

            // ShowDialog returns a nullable bool, so only an accepted dialog yields a file name;
            // cancelling or closing gives null, which the controller takes as giving up.
            return (dialogo.ShowDialog() == true) ? dialogo.FileName : null;
        }

        public void MostrarMensaje(string mensaje)
        {
            this.TextMensaje.Text = mensaje;
        }

        private void CambiarIdioma_Click(object sender, RoutedEventArgs e)
        {
            this.OnCambiarIdioma(this, EventArgs.Empty);
        }

        private void RestaurarCopia_Click(object sender, RoutedEventArgs e)
        {
            this.OnRestaurarCopia(this, EventArgs.Empty);
        }

        private void Cancelar_Click(object sender, RoutedEventArgs e)
        {
            this.OnCancelar(this, EventArgs.Empty);
        }
    }
}
