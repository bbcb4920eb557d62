/*
 * Wraps the installation controller as a module. The constructor registers the company and user
 * data services and the view in the shared container, then creates the controller and forwards its
 * close result to base.Close. Execute ignores its argument and starts the controller with none.
 */
using DRADEVO.Base;
using DRADEVO.DataService;
using DRADEVO.Modules.Instalacion;

namespace PelbeRenScale
{
    /// <summary>
    /// Installation module. The controller's close result, a boxed Boolean, is passed
    /// unchanged to the module's OnClosed subscribers.
    /// </summary>
    public class ModuleInstalacion : Module, IModule
    {
        private IControllerInstalacion controller;

        public ModuleInstalacion()
        {
            RegisterServices();
            RegisterViews();

            this.controller = new ControllerInstalacion();
            // The handler is subscribed once, in the constructor, so each close of the controller
            // leads to one base.Close call.
            this.controller.OnClosed += new ClosedEventHandler(controller_OnClosed);
        }

        public void RegisterServices()
        {
            Container.Instance.RegisterType<IDataServiceEmpresa>(typeof(DataServiceEmpresa));
            Container.Instance.RegisterType<IDataServiceUsuario>(typeof(DataServiceUsuario));
        }

        public void RegisterViews()
        {
            Container.Instance.RegisterType<IViewInstalacion>(typeof(ViewInstalacion));
        }

        public void Execute(object args)
        {
            this.controller.Execute();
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
        /// A handler subscribed through IModule goes straight to the base Module's OnClosed.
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
