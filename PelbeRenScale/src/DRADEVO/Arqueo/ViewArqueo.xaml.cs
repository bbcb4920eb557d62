/*
 * The till-count screen returns the typed amount as raw text and shows itself in the main window.
 * It turns its two buttons into OnCalcular and OnCerrar.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PelbeRenScale;

namespace DRADEVO.Modules.Arqueo
{
    public partial class ViewArqueo : UserControl, IViewArqueo
    {
        public event EventHandler OnCalcular;

        public event EventHandler OnCerrar;

        public ViewArqueo()
        {
            InitializeComponent();
        }

        public string Contado
        {
            // The text is left unparsed; the controller validates it.
            get { return this.TextContado.Text; }
        }

        public void Mostrar()
        {
            MainWindow.ShowView(this);
        }

        public void MostrarArqueo(decimal totalVentas, decimal diferencia)
        {
            // Clearing the message drops an earlier invalid-amount notice once a valid result is
            // shown. Both figures use the current culture's currency format.
            this.TextMensaje.Text = "";
            this.TextVentas.Text = "Ventas del día: " + totalVentas.ToString("C");
            this.TextDiferencia.Text = "Diferencia: " + diferencia.ToString("C");
        }

        public void MostrarMensaje(string mensaje)
        {
            this.TextMensaje.Text = mensaje;
        }

        private void Calcular_Click(object sender, RoutedEventArgs e)
        {
            this.OnCalcular(this, EventArgs.Empty);
        }

        private void Cerrar_Click(object sender, RoutedEventArgs e)
        {
            this.OnCerrar(this, EventArgs.Empty);
        }
    }
}
