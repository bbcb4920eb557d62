/*
 * Drives the sales-document lookup screen: the view raises search, selection and close events, and
 * the controller answers by querying the document data service and pushing results back into the
 * view. A search turns the typed text into a number and lists the matches, and choosing one
 * fetches it in full. A failure in either query becomes a message, so the screen stays usable. The
 * view and service come from the container, and the handlers are wired in the constructor, so
 * Execute only has to show the view.
 */
using System;
using System.Collections.Generic;
using DRADEVO.Base;
using DRADEVO.DataService;
using DrabeDex;

namespace DRADEVO.Modules.ConsultaVentas
{
    public interface IControllerConsultaVentas
    {
        event ClosedEventHandler OnClosed;

        void Execute();
    }

    public interface IViewConsultaVentas
    {
        event EventHandler OnBuscar;

        event EventHandler OnDocumentoSeleccionado;

        event EventHandler OnCerrar;

        string Numero { get; }

        Document DocumentoSeleccionado { get; }

        void Mostrar();

        void MostrarDocumentos(List<Document> documentos);

        void MostrarDocumento(Document documento);

        void MostrarMensaje(string mensaje);
    }

    /// <summary>
    /// Finds the sales documents with a number, local ones first and then the shared database's,
    /// and shows the chosen one with its lines. Closing gives null.
    /// </summary>
    public class ControllerConsultaVentas : Module, IControllerConsultaVentas
    {
        private IViewConsultaVentas view;
        private IDataServiceDocumento dataServiceDocumento;

        public ControllerConsultaVentas()
        {
            this.view = Container.Instance.Resolve<IViewConsultaVentas>();
            this.dataServiceDocumento = Container.Instance.Resolve<IDataServiceDocumento>();

            this.view.OnBuscar += new EventHandler(view_OnBuscar);
            this.view.OnDocumentoSeleccionado += new EventHandler(view_OnDocumentoSeleccionado);
            this.view.OnCerrar += new EventHandler(view_OnCerrar);
        }

        public void Execute()
        {
            this.view.Mostrar();
        }

        void view_OnBuscar(object sender, EventArgs e)
        {
            int numero;

            // Blank text, text like "12a" or a value beyond int range fails TryParse, so only a
            // message is shown and the data service never sees a bad number.
            if (int.TryParse(this.view.Numero, out numero) == false)
            {
                this.view.MostrarMensaje("Número de documento no válido.");
                return;
            }

            try
            {
                // The second argument is onlyLocal; false means the search is not limited to the
                // local database.
                this.view.MostrarDocumentos(this.dataServiceDocumento.GetDocumentsByNumber(numero, false));
            }
            catch (Exception ex)
            {
                this.view.MostrarMensaje(ex.Message);
            }
        }

        void view_OnDocumentoSeleccionado(object sender, EventArgs e)
        {
            Document documento = this.view.DocumentoSeleccionado;

            try
            {
                // The second argument is isOnLine, so it is the negation of IsLocal: a document
                // marked local gives false and is read locally, and any other document is read
                // online.
                this.view.MostrarDocumento(this.dataServiceDocumento.GetDocument(documento.IdDocument, documento.IsLocal == false));
            }
            catch (Exception ex)
            {
                this.view.MostrarMensaje(ex.Message);
            }
        }

        void view_OnCerrar(object sender, EventArgs e)
        {
            Close(null);
        }
    }
}
