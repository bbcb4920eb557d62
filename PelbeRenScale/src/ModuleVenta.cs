/*
 * Wraps the sales controller as a module. The constructor registers the sales view in the shared
 * container, then creates the controller and hooks its OnClosed so the controller's close result
 * is handed to base.Close.
 */
using DRADEVO.Base;
using DRADEVO.Modules.Venta;

namespace PelbeRenScale
{
    /// <summary>
    /// Sales module: the sales screen, in menu mode when Execute gets true. It closes with a
    /// boxed MotivoCierreVenta.
    /// </summary>
    public class ModuleVenta : Module, IModule
    {
        private IControllerVenta controller;

        public ModuleVenta()
        {
            RegisterServices();
            RegisterViews();

            this.controller = new ControllerVenta();
            this.controller.OnClosed += new ClosedEventHandler(controller_OnClosed);
        }

        public void RegisterServices()
        {

        }

        public void RegisterViews()
        {
            Container.Instance.RegisterType<IViewVenta>(typeof(ViewVenta));
        }

        public void Execute(object showMenu)
        {
            // The value is passed on as received, with no check here.
            this.controller.Execute(showMenu);
        }

        void controller_OnClosed(object sender, ClosedEventArgs e)
        {
            base.Close(e.Result);
        }

        #region IModule Members

        /// <summary>
        /// Closing through IModule takes the same base.Close path as a close that comes from the
        /// controller.
        /// </summary>
        void IModule.Close(object e)
        {
            base.Close(e);
        }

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
