/*
 * Wraps ControllerLicencia as a module. It registers only its view with the shared container, then
 * creates the controller and relays the controller's close result to the base Module close. Unlike
 * ModuleConsultaVentas, Execute forwards its argument to the controller.
 */
using DRADEVO.Base;
using DRADEVO.Modules.Licencia;

namespace PelbeRenScale
{
    class ModuleLicencia : Module, IModule
    {
        private IControllerLicencia controller;

        public ModuleLicencia()
        {
            RegisterServices();
            RegisterViews();

            this.controller = new ControllerLicencia();
            this.controller.OnClosed += new ClosedEventHandler(controller_OnClosed);
        }

        public void RegisterServices()
        {

        }

        public void RegisterViews()
        {
            Container.Instance.RegisterType<IViewLicencia>(typeof(ViewLicencia));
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
        /// This explicit IModule event routes handlers to the base OnClosed, so handlers added
        /// through the interface join those added on the class.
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
