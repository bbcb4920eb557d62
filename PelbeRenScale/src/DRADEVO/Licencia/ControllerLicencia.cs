using System;
using DRADEVO.Base;
using DRADEVO.DataService;

namespace DRADEVO.Modules.Licencia
{
    public interface IControllerLicencia
    {
        event ClosedEventHandler OnClosed;

        void Execute(object args);
    }

    public interface IViewLicencia
    {
        event EventHandler OnAceptar;

        event EventHandler OnCancelar;

        string Clave { get; }

        void Mostrar();

        void MostrarMensaje(string mensaje);
    }

    /// <summary>
    /// The user enters a licence key. A key the licence server accepts is stored and the
    /// controller closes with true; a refused key is reported and the view stays. Cancel closes
    /// with false.
    /// </summary>
    public class ControllerLicencia : Module, IControllerLicencia
    {
        private IViewLicencia view;
        private IDataServiceSeguridad dataServiceSeguridad;

        public ControllerLicencia()
        {
            this.view = Container.Instance.Resolve<IViewLicencia>();
            this.dataServiceSeguridad = Container.Instance.Resolve<IDataServiceSeguridad>();

            this.view.OnAceptar += new EventHandler(view_OnAceptar);
            this.view.OnCancelar += new EventHandler(view_OnCancelar);
        }

        public void Execute(object args)
        {
            this.view.Mostrar();
        }

        void view_OnAceptar(object sender, EventArgs e)
        {
            if (ComprobadorLicencia.Comprobar(this.view.Clave) == false)
            {
                this.view.MostrarMensaje("Licencia no válida.");
                return;
            }

            this.dataServiceSeguridad.GuardarLicencia(this.view.Clave);
            Close(true);
        }

        void view_OnCancelar(object sender, EventArgs e)
        {
            Close(false);
        }
    }
}
