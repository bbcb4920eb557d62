/*
 * Wraps ControllerConsultaVentas as a module. Construction registers five data services and one
 * view with the shared container, then creates the controller and relays its close result through
 * the module's own close. Execute starts the controller and does not pass its argument on.
 */
using DRADEVO.Base;
using DRADEVO.Modules.ConsultaVentas;
using DRADEVO.DataService;

namespace PelbeRenScale
{
    public class ModuleConsultaVentas : Module, IModule
    {
        private IControllerConsultaVentas controller;

        public ModuleConsultaVentas()
        {
            RegisterServices();
            RegisterViews();

            this.controller = new ControllerConsultaVentas();
            // The controller's Result object is passed to base.Close unchanged, and the module
            // adds no result of its own.
            this.controller.OnClosed += new ClosedEventHandler(controller_OnClosed);
        }

        public void RegisterServices()
        {
            Container.Instance.RegisterType<IDataServiceEmpresa>(typeof(DataServiceEmpresa));
            Container.Instance.RegisterType<IDataServiceDocumento>(typeof(DataServiceDocumento));
            Container.Instance.RegisterType<IDataServicePlantillasTiquet>(typeof(DataServicePlantillasTiquet));
            Container.Instance.RegisterType<IDataServiceSeguridad>(typeof(DataServiceSeguridad));
            Container.Instance.RegisterType<IDataServiceUsuario>(typeof(DataServiceUsuario));
        }

        public void RegisterViews()
        {
            Container.Instance.RegisterType<IViewConsultaVentas>(typeof(ViewConsultaVentas));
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
        /// Sends subscriptions made through an IModule reference to the base OnClosed event.
        /// ModuleManager subscribes to that same event on the concrete type, so both paths share
        /// one handler list.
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
