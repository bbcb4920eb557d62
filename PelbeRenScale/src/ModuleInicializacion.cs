/*
 * Wraps the initialization controller as a module. The constructor registers the company, security
 * and user data services and the view in the shared container before it creates the controller and
 * hooks its OnClosed. Unlike the modules that take an argument, Execute starts the controller with
 * none.
 */
using DRADEVO.Base;
using DRADEVO.DataService;
using DRADEVO.Modules.Inicializacion;

namespace PelbeRenScale
{
    /// <summary>
    /// System test module. The controller's close result, a boxed ResultTestSistema, is passed
    /// unchanged to the module's OnClosed subscribers.
    /// </summary>
    public class ModuleInicializacion : Module, IModule
    {
        private IControllerInicializacion controller;

        public ModuleInicializacion()
        {
            RegisterServices();
            RegisterViews();

            this.controller = new ControllerInicializacion();
            this.controller.OnClosed += new ClosedEventHandler(controller_OnClosed);
        }

        public void RegisterServices()
        {
            // The installation module also registers the company and user mappings, with the same
            // concrete types.
            Container.Instance.RegisterType<IDataServiceEmpresa>(typeof(DataServiceEmpresa));
            Container.Instance.RegisterType<IDataServiceSeguridad>(typeof(DataServiceSeguridad));
            Container.Instance.RegisterType<IDataServiceUsuario>(typeof(DataServiceUsuario));
        }

        public void RegisterViews()
        {
            Container.Instance.RegisterType<IViewInicializacion>(typeof(ViewInicializacion));
        }

        public void Execute(object args)
        {
            // args is not passed on, so whatever the caller supplies has no effect on the run.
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
