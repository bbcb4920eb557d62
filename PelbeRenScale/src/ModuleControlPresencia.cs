/*
 * Wraps the attendance controller as a module. The constructor registers the user and attendance
 * data services and the view in the shared container before it creates the controller. It then
 * hooks the controller's OnClosed so the result reaches base.Close. Execute hands its argument to
 * the controller unchanged.
 */
using DRADEVO.Base;
using DRADEVO.Modules.ControlPresencia;
using DRADEVO.DataService;

namespace PelbeRenScale
{
    /// <summary>
    /// Attendance module: the users' clock-ins and clock-outs. The manager ignores its result.
    /// </summary>
    public class ModuleControlPresencia : Module, IModule
    {
        private IControllerControlPresencia controller;

        public ModuleControlPresencia()
        {
            RegisterServices();
            RegisterViews();

            this.controller = new ControllerControlPresencia();
            this.controller.OnClosed += new ClosedEventHandler(controller_OnClosed);
        }

        public void RegisterServices()
        {
            // The initialization and installation modules register this same user service mapping,
            // each with DataServiceUsuario.
            Container.Instance.RegisterType<IDataServiceUsuario>(typeof(DataServiceUsuario));
            Container.Instance.RegisterType<IDataServiceControlPresencia>(typeof(DataServiceControlPresencia));
        }

        public void RegisterViews()
        {
            Container.Instance.RegisterType<IViewControlPresencia>(typeof(ViewControlPresencia));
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
        /// Both accessors forward to the base Module's event, so IModule subscribers and base
        /// subscribers are one list.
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
