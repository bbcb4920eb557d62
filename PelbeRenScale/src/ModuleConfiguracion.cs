/*
 * Wraps the configuration controller as a module. The constructor registers the backup data
 * service and then the view in the shared container before the controller is created. It then
 * hooks the controller's OnClosed so the controller's result is handed to base.Close. Execute
 * passes its argument to the controller unchanged.
 */
using DRADEVO.Base;
using DRADEVO.Modules.Configuracion;

namespace PelbeRenScale
{
    /// <summary>
    /// Configuration module: language and backup restore. It closes with a ResultConfiguracion.
    /// </summary>
    public class ModuleConfiguracion : Module, IModule
    {
        private IControllerConfiguracion controller;

        public ModuleConfiguracion()
        {
            RegisterServices();
            RegisterViews();

            this.controller = new ControllerConfiguracion();
            this.controller.OnClosed += new ClosedEventHandler(controller_OnClosed);
        }

        public void RegisterServices()
        {
            // Maps the service interface to its concrete type in Container.Instance, the single
            // container the other modules also register into.
            Container.Instance.RegisterType<IDataServiceCopiaSeguridad>(typeof(DataServiceCopiaSeguridad));
        }

        public void RegisterViews()
        {
            Container.Instance.RegisterType<IViewConfiguracion>(typeof(ViewConfiguracion));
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
