/*
 * Runs the clock-in screen: each press of the clock button checks the typed name and password
 * against the users table, then toggles that user's attendance record and reports which way it
 * went. The view and both data services come from the container, and the handlers are wired in the
 * constructor, so Execute only shows the view. The check must come before the toggle; without it,
 * any typed name could open or close an entry.
 */
using System;
using DRADEVO.Base;
using DRADEVO.DataService;

namespace DRADEVO.Modules.ControlPresencia
{
    public interface IControllerControlPresencia
    {
        event ClosedEventHandler OnClosed;

        void Execute(object args);
    }

    public interface IViewControlPresencia
    {
        event EventHandler OnFichar;

        event EventHandler OnCerrar;

        string Usuario { get; }

        string Password { get; }

        void Mostrar();

        void MostrarMensaje(string mensaje);
    }

    /// <summary>
    /// A user clocks in or out with name and password; the view stays open for the next user.
    /// Closing returns to sales; the result is null.
    /// </summary>
    public class ControllerControlPresencia : Module, IControllerControlPresencia
    {
        private IViewControlPresencia view;
        private IDataServiceUsuario dataServiceUsuario;
        private IDataServiceControlPresencia dataServiceControlPresencia;

        public ControllerControlPresencia()
        {
            this.view = Container.Instance.Resolve<IViewControlPresencia>();
            this.dataServiceUsuario = Container.Instance.Resolve<IDataServiceUsuario>();
            this.dataServiceControlPresencia = Container.Instance.Resolve<IDataServiceControlPresencia>();

            this.view.OnFichar += new EventHandler(view_OnFichar);
            this.view.OnCerrar += new EventHandler(view_OnCerrar);
        }

        public void Execute(object args)
        {
            this.view.Mostrar();
        }

        void view_OnFichar(object sender, EventArgs e)
        {
            // Name and password are read from the view on each press, so the values typed at click
            // time are the ones checked.
            if (this.dataServiceUsuario.ExisteUsuario(this.view.Usuario, this.view.Password) == false)
            {
                this.view.MostrarMensaje("Usuario o contraseña incorrectos.");
                return;
            }

            // One timestamp feeds both the stored record and the message, so the time shown
            // matches the time saved.
            DateTime momento = DateTime.Now;

            // True means no entry was open and one was just opened, so the message says entrada; a
            // second press by the same user closes it and reports salida.
            if (this.dataServiceControlPresencia.Fichar(this.view.Usuario, momento))
            {
                this.view.MostrarMensaje(this.view.Usuario + ": entrada a las " + momento.ToShortTimeString());
            }
            else
            {
                this.view.MostrarMensaje(this.view.Usuario + ": salida a las " + momento.ToShortTimeString());
            }
        }

        void view_OnCerrar(object sender, EventArgs e)
        {
            Close(null);
        }
    }
}
