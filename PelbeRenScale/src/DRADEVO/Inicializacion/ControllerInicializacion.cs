using System;
using DRADEVO.Base;
using DRADEVO.DataService;

namespace DRADEVO.Modules.Inicializacion
{
    public interface IControllerInicializacion
    {
        event ClosedEventHandler OnClosed;

        void Execute();
    }

    /// <summary>
    /// The log-on view.
    /// </summary>
    public interface IViewInicializacion
    {
        event EventHandler OnAceptar;

        event EventHandler OnCancelar;

        string Usuario { get; }

        string Password { get; }

        void Mostrar();

        void MostrarMensaje(string mensaje);
    }

    /// <summary>
    /// Runs the system test and closes with its boxed ResultTestSistema. When every check passes
    /// the user logs on: a known user and password close with Aceptado, cancelling with
    /// UsuarioSesionNoLogado. It runs on the UI thread, so OnClosed is raised there.
    /// </summary>
    public class ControllerInicializacion : Module, IControllerInicializacion
    {
        private IViewInicializacion view;
        private IDataServiceUsuario dataServiceUsuario;
        private TestSistema testSistema;

        public ControllerInicializacion()
        {
            this.view = Container.Instance.Resolve<IViewInicializacion>();
            this.dataServiceUsuario = Container.Instance.Resolve<IDataServiceUsuario>();
            this.testSistema = new TestSistema(Container.Instance.Resolve<IDataServiceEmpresa>(), Container.Instance.Resolve<IDataServiceSeguridad>());

            this.view.OnAceptar += new EventHandler(view_OnAceptar);
            this.view.OnCancelar += new EventHandler(view_OnCancelar);
        }

        public void Execute()
        {
            ResultTestSistema result = this.testSistema.Ejecutar();

            if (result == ResultTestSistema.Aceptado)
            {
                this.view.Mostrar();
            }
            else
            {
                Close(result);
            }
        }

        void view_OnAceptar(object sender, EventArgs e)
        {
            if (this.dataServiceUsuario.ExisteUsuario(this.view.Usuario, this.view.Password) == false)
            {
                this.view.MostrarMensaje("Usuario o contraseña incorrectos.");
                return;
            }

            Close(ResultTestSistema.Aceptado);
        }

        void view_OnCancelar(object sender, EventArgs e)
        {
            Close(ResultTestSistema.UsuarioSesionNoLogado);
        }
    }
}
