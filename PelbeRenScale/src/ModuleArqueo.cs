/*
 * Till-count module: its constructor registers the data service and the view in the container and
 * only then creates ControllerArqueo. When the controller closes, the module closes with the same
 * result, and its explicit IModule members route Close and OnClosed to the base Module.
 */
using DRADEVO.Base;
using DRADEVO.Modules.Arqueo;
using DRADEVO.Modules.Estadistica;

namespace PelbeRenScale
{
    /// <summary>
    /// Till count module: the cash counted against the day's sales. The manager ignores its
    /// result.
    /// </summary>
    public class ModuleArqueo : Module, IModule
    {
        private IControllerArqueo controller;

        public ModuleArqueo()
        {
            RegisterServices();
            RegisterViews();

            this.controller = new ControllerArqueo();
            this.controller.OnClosed += new ClosedEventHandler(controller_OnClosed);
        }

        public void RegisterServices()
        {
            // The till count reads its sales figures through the statistics data service.
            Container.Instance.RegisterType<IDataServiceEstadistica>(typeof(DataServiceEstadistica));
        }

        public void RegisterViews()
        {
            Container.Instance.RegisterType<IViewArqueo>(typeof(ViewArqueo));
        }

        public void Execute(object args)
        {
            // The arguments are passed on unchanged.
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
        /// Handlers added through IModule are attached to the base event, so base.Close is what
        /// raises them.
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
