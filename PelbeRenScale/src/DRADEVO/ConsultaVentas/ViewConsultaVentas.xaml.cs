/*
 * WPF view of the sales lookup: it forwards the search button, list selection and close button as
 * events and displays what the controller hands back. The document list is fed through ItemsSource
 * and the detail through the panel's DataContext. Because they are separate, a new search has to
 * clear the detail and the message itself before showing the new list.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using DrabeDex;

namespace DRADEVO.Modules.ConsultaVentas
{
    public partial class ViewConsultaVentas : UserControl, IViewConsultaVentas
    {
        public event EventHandler OnBuscar;

        public event EventHandler OnDocumentoSeleccionado;

        public event EventHandler OnCerrar;

        public ViewConsultaVentas()
        {
            InitializeComponent();
        }

        public string Numero
        {
            get { return this.TextNumero.Text; }
        }

        public Document DocumentoSeleccionado
        {
            get { return this.ListDocumentos.SelectedItem as Document; }
        }

        public void Mostrar()
        {
            PelbeRenScale.MainWindow.ShowView(this);
        }

        public void MostrarDocumentos(List<Document> documentos)
        {
            this.TextMensaje.Text = "";
            // Without this, the detail of a document from the previous search would stay on screen
            // beside a list it no longer belongs to.
            this.PanelDocumento.DataContext = null;
            this.ListDocumentos.ItemsSource = documentos;
        }

        public void MostrarDocumento(Document documento)
        {
            this.PanelDocumento.DataContext = documento;
        }

        public void MostrarMensaje(string mensaje)
        {
            this.TextMensaje.Text = mensaje;
        }

        private void Buscar_Click(object sender, RoutedEventArgs e)
        {
            this.OnBuscar(this, EventArgs.Empty);
        }

        private void ListDocumentos_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared selection, as when a new list is bound, gives null here; the check keeps
            // that from reaching the controller, which reads IdDocument from the selected
            // document.
            if (this.DocumentoSeleccionado != null)
            {
                this.OnDocumentoSeleccionado(this, EventArgs.Empty);
            }
        }

        private void Cerrar_Click(object sender, RoutedEventArgs e)
        {
            this.OnCerrar(this, EventArgs.Empty);
        }
    }
}
