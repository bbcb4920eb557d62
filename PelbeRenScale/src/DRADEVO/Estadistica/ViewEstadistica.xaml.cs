/*
 * Statistics screen: Mostrar fills both date pickers and puts the view in the main window, and the
 * Consultar, Aceptar and Cancelar buttons each raise the matching event for a controller to
 * handle. The controller reads the chosen period back through Desde and Hasta and passes the
 * computed totals to MostrarTotales, which binds them as the rows of the list.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using EPELSA;
using PelbeRenScale;

namespace DRADEVO.Modules.Estadistica
{
    public partial class ViewEstadistica : UserControl, IViewEstadistica
    {
        public event EventHandler OnConsultar;

        public event EventHandler OnAceptar;

        public event EventHandler OnCancelar;

        public ViewEstadistica()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A cleared picker counts as today at midnight, so an empty period runs from
        /// DateTime.Today to DateTime.Today.
        /// </summary>
        public DateTime Desde
        {
            get { return this.FechaDesde.SelectedDate ?? DateTime.Today; }
        }

        public DateTime Hasta
        {
            get { return this.FechaHasta.SelectedDate ?? DateTime.Today; }
        }

        public void Mostrar(DateTime desde, DateTime hasta)
        {
            this.FechaDesde.SelectedDate = desde;
            this.FechaHasta.SelectedDate = hasta;
            MainWindow.ShowView(this);
        }

        /// <summary>
        /// The totals are shown as the rows of the scale program's grand-total report, in the
        /// current culture's currency.
        /// </summary>
        public void MostrarTotales(GrandTotalResult totales)
        {
            NumberFormatInfo formato = NumberFormatInfo.CurrentInfo;
            // The rows replace any earlier ones, because the whole ItemsSource is swapped on each
            // call.
            this.ListaTotales.ItemsSource = new DrabeDex.GrandTotalReport.DataGrandTotalSource(totales, formato.CurrencyDecimalDigits, formato.CurrencySymbol).Data;
        }

        private void Consultar_Click(object sender, RoutedEventArgs e)
        {
            this.OnConsultar(this, EventArgs.Empty);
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
