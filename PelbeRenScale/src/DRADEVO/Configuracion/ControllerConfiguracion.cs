using System;
using System.Data.Common;
using DRADEVO.Base;

namespace DRADEVO.Modules.Configuracion
{
    /// <summary>
    /// How the configuration ended: a backup restored or the language changed (sales is rebuilt
    /// after a new system test), or cancelled (sales reopens in menu mode).
    /// </summary>
    public class ResultConfiguracion
    {
        public bool CopiaSeguridadRestaurada { get; set; }

        public bool IdiomaAplicacionCambiado { get; set; }

        public bool ConfiguracionCancelada { get; set; }
    }

    public interface IControllerConfiguracion
    {
        event ClosedEventHandler OnClosed;

        void Execute(object args);
    }

    public interface IViewConfiguracion
    {
        event EventHandler OnCambiarIdioma;

        event EventHandler OnRestaurarCopia;

        event EventHandler OnCancelar;

        /// <summary>
        /// The culture name chosen, for example "es-ES".
        /// </summary>
        string Idioma { get; }

        void Mostrar(string idioma);

        /// <summary>
        /// The backup file the user picks, or null when the user gives up.
        /// </summary>
        string SeleccionarCopiaSeguridad();

        void MostrarMensaje(string mensaje);
    }

    public class ControllerConfiguracion : Module, IControllerConfiguracion
    {
        private IViewConfiguracion view;
        private IDataServiceCopiaSeguridad dataServiceCopiaSeguridad;

        public ControllerConfiguracion()
        {
            this.view = Container.Instance.Resolve<IViewConfiguracion>();
            this.dataServiceCopiaSeguridad = Container.Instance.Resolve<IDataServiceCopiaSeguridad>();

            this.view.OnCambiarIdioma += new EventHandler(view_OnCambiarIdioma);
            this.view.OnRestaurarCopia += new EventHandler(view_OnRestaurarCopia);
            this.view.OnCancelar += new EventHandler(view_OnCancelar);
        }

        public void Execute(object args)
        {
            this.view.Mostrar(Idioma.Actual);
        }

        void view_OnCambiarIdioma(object sender, EventArgs e)
        {
            if (this.view.Idioma == null)
            {
                return;
            }

            Idioma.Guardar(this.view.Idioma);
            Close(new ResultConfiguracion() { IdiomaAplicacionCambiado = true });
        }

        /// <summary>
        /// A backup that cannot be restored is reported and the view stays.
        /// </summary>
        void view_OnRestaurarCopia(object sender, EventArgs e)
        {
            string fichero = this.view.SeleccionarCopiaSeguridad();

            if (fichero == null)
            {
                return;
            }

            try
            {
                this.dataServiceCopiaSeguridad.Restaurar(fichero);
            }
            catch (DbException ex)
            {
                this.view.MostrarMensaje("No se ha podido restaurar la copia de seguridad: " + ex.Message);
                return;
            }

            Close(new ResultConfiguracion() { CopiaSeguridadRestaurada = true });
        }

        void view_OnCancelar(object sender, EventArgs e)
        {
            Close(new ResultConfiguracion() { ConfiguracionCancelada = true });
        }
    }
}
