/*
 * Wraps the statistics controller as a module. Construction registers the statistics data service
 * and the view in the shared container, then creates the controller and forwards its close result
 * to base.Close. Execute passes its argument straight to the controller.
 */
using DRADEVO.Base;
using DRADEVO.Modules.Estadistica;

namespace PelbeRenScale
{
    /// <summary>
    /// Statistics module: the sales totals of a period. It closes with a ResultEstadistica.
    /// </summary>
    public class ModuleEstadistica : Module, IModule
    {
        private IControllerEstadistica controller;

        public ModuleEstadistica()
        {
            RegisterServices();
            RegisterViews();

            // The controller is built after the registrations, so both types are already in the
            // container when it is created.
            this.controller = new ControllerEstadistica();
            this.controller.OnClosed += new ClosedEventHandler(controller_OnClosed);
        }

        public void RegisterServices()
        {
            Container.Instance.RegisterType<IDataServiceEstadistica>(typeof(DataServiceEstadistica));
        }

        public void RegisterViews()
        {
            Container.Instance.RegisterType<IViewEstadistica>(typeof(ViewEstadistica));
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

        /// <summary>
        /// Lets a caller holding only IModule close the module by the same base.Close path the
        /// controller's close takes.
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
