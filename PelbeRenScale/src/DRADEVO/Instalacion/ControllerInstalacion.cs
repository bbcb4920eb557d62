/*
 * Installation flow: the controller resolves its view, builds an Instalador and shows the form. On
 * Aceptar it reads the four fields, runs Instalar and closes with true; an exception's message is
 * shown instead and the form stays open. Cancelar closes with false.
 */
using System;
using DRADEVO.Base;
using DRADEVO.DataService;

namespace DRADEVO.Modules.Instalacion
{
    public interface IControllerInstalacion
    {
        event ClosedEventHandler OnClosed;

        void Execute();
    }

    public interface IViewInstalacion
    {
        event EventHandler OnAceptar;

        event EventHandler OnCancelar;

        string NombreEmpresa { get; }

        string Cif { get; }

        string Usuario { get; }

        string Password { get; }

        void Mostrar();

        void MostrarMensaje(string mensaje);
    }

    /// <summary>
    /// The user enters the company and the first user; the installation closes with true once
    /// they are stored, with false when cancelled. A failure is reported and the view stays.
    /// </summary>
    public class ControllerInstalacion : Module, IControllerInstalacion
    {
        private IViewInstalacion view;
        private Instalador instalador;

        public ControllerInstalacion()
        {
            this.view = Container.Instance.Resolve<IViewInstalacion>();
            // Both data services come from the container, so they must be registered before this
            // controller is built.
            this.instalador = new Instalador(Container.Instance.Resolve<IDataServiceEmpresa>(), Container.Instance.Resolve<IDataServiceUsuario>());

            this.view.OnAceptar += new EventHandler(view_OnAceptar);
            this.view.OnCancelar += new EventHandler(view_OnCancelar);
        }

        public void Execute()
        {
            this.view.Mostrar();
        }

        void view_OnAceptar(object sender, EventArgs e)
        {
            try
            {
                // The fields are read at click time, so a second attempt uses whatever the user
                // changed after the error.
                this.instalador.Instalar(this.view.NombreEmpresa, this.view.Cif, this.view.Usuario, this.view.Password);
            }
            catch (Exception ex)
            {
                // Steps that finished before the failure stay done. A retry runs Instalar again:
                // it skips creating the schema and registering the terminal when those already
                // exist, but stores the company and the user again.
                this.view.MostrarMensaje(ex.Message);
                // Returning here skips Close, so the module stays on this form.
                return;
            }

            Close(true);
        }

        void view_OnCancelar(object sender, EventArgs e)
        {
            Close(false);
        }
    }
}
