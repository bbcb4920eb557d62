using System;
using DRADEVO.Base;

namespace DRADEVO.Modules.BackOffice
{
    public interface IControllerBackOffice
    {
        event ClosedEventHandler OnClosed;

        void Execute(object args);
    }

    /// <summary>
    /// The back-office menu. It closes with the boxed TypeModule chosen; None ends the application.
    /// </summary>
    public interface IViewBackOffice
    {
        event ClosedEventHandler OnCerrar;

        void Mostrar();
    }

    /// <summary>
    /// The back-office's hub, shown while the replication listener receives the terminals'
    /// documents: sales lookup, statistics, configuration, or exit.
    /// </summary>
    public class ControllerBackOffice : Module, IControllerBackOffice
    {
        private IViewBackOffice view;

        public ControllerBackOffice()
        {
            this.view = Container.Instance.Resolve<IViewBackOffice>();
            this.view.OnCerrar += new ClosedEventHandler(view_OnCerrar);
        }

        public void Execute(object args)
        {
            this.view.Mostrar();
        }

        void view_OnCerrar(object sender, ClosedEventArgs e)
        {
            Close(e.Result);
        }
    }
}
