/*
 * Wraps the back-office controller as a module. The constructor registers the view type in the
 * shared container before it creates the controller and hooks its OnClosed. Execute hands its
 * argument on, and the controller's close result goes to base.Close.
 */
using DRADEVO.Base;
using DRADEVO.Modules.BackOffice;

namespace PelbeRenScale
{
    /// <summary>
    /// Back-office module: its menu closes it with a boxed TypeModule.
    /// </summary>
    public class ModuleBackOffice : Module, IModule
    {
        private IControllerBackOffice controller;

        public ModuleBackOffice()
        {
            RegisterServices();
            RegisterViews();

            this.controller = new ControllerBackOffice();
            this.controller.OnClosed += new ClosedEventHandler(controller_OnClosed);
        }

        public void RegisterServices()
        {

        }

        public void RegisterViews()
        {
            Container.Instance.RegisterType<IViewBackOffice>(typeof(ViewBackOffice));
        }

        public void Execute(object args)
        {
            this.controller.Execute(args);
        }

        void controller_OnClosed(object sender, ClosedEventArgs e)
        {
            base.Close(e.Result);
        }

        #region IModule Members

        void IModule.Close(object e)
        {
            base.Close(e);
        }

        /// <summary>
        /// Adding or removing a handler through IModule works on the base Module's OnClosed, so
        /// both routes share one list of handlers.
        /// </summary>
        event ClosedEventHandler IModule.OnClosed
        {
            add
            {
                base.OnClosed += value;
            }
            remove
            {
                base.OnClosed -= value;
            }
        }

        #endregion
    }
}
