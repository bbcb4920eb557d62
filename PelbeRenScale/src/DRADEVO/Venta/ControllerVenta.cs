using System;
using DRADEVO.Base;
using DRADEVO.Modules.Configuracion;

namespace DRADEVO.Modules.Venta
{
    /// <summary>
    /// Why the sales screen closed: the menu entry chosen.
    /// </summary>
    public enum MotivoCierreVenta
    {
        MostrarConfiguracion,
        MostrarConsultaVentas,
        MostrarEstadistica,
        MostrarControlPresencia,
        MostrarArqueo,
        Salir
    }

    public interface IControllerVenta
    {
        event ClosedEventHandler OnClosed;

        void Execute(object showMenu);
    }

    /// <summary>
    /// The sales screen. Its menu closes it with the boxed MotivoCierreVenta chosen.
    /// </summary>
    public interface IViewVenta
    {
        event ClosedEventHandler OnCerrar;

        void Mostrar(bool mostrarMenu);
    }

    /// <summary>
    /// The sales hub: selling happens at the scale (DrabeDex), and this screen leads to the other
    /// modules. It is built once and shown again on each return, in menu mode when asked. The
    /// application language is applied when it is built.
    /// </summary>
    public class ControllerVenta : Module, IControllerVenta
    {
        private IViewVenta view;

        public ControllerVenta()
        {
            Idioma.Aplicar();

            this.view = Container.Instance.Resolve<IViewVenta>();
            this.view.OnCerrar += new ClosedEventHandler(view_OnCerrar);
        }

        public void Execute(object showMenu)
        {
            this.view.Mostrar((Boolean)showMenu);
        }

        void view_OnCerrar(object sender, ClosedEventArgs e)
        {
            Close(e.Result);
        }
    }
}
