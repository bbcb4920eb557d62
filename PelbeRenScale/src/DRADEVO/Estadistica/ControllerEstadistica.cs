/*
 * Runs the sales statistics screen. The view holds a from date and a to date. Each query passes
 * them to EstadisticaVentas, which is built over the statistics data service, and shows the totals
 * it returns. Execute fills in the dates and runs one query itself, so totals are on screen before
 * any click.
 */
using System;
using DRADEVO.Base;
using EPELSA;

namespace DRADEVO.Modules.Estadistica
{
    public interface IControllerEstadistica
    {
        event ClosedEventHandler OnClosed;

        void Execute(object args);
    }

    public interface IViewEstadistica
    {
        event EventHandler OnConsultar;

        event EventHandler OnAceptar;

        event EventHandler OnCancelar;

        DateTime Desde { get; }

        DateTime Hasta { get; }

        void Mostrar(DateTime desde, DateTime hasta);

        void MostrarTotales(GrandTotalResult totales);
    }

    /// <summary>
    /// Shows the sales totals from one day to another, both included; today's when it opens.
    /// Accept closes with a ResultEstadistica, cancel with one whose ConfiguracionCancelada is true.
    /// </summary>
    public class ControllerEstadistica : Module, IControllerEstadistica
    {
        private IViewEstadistica view;
        private EstadisticaVentas estadistica;

        public ControllerEstadistica()
        {
            this.view = Container.Instance.Resolve<IViewEstadistica>();
            this.estadistica = new EstadisticaVentas(Container.Instance.Resolve<IDataServiceEstadistica>());

            this.view.OnConsultar += new EventHandler(view_OnConsultar);
            this.view.OnAceptar += new EventHandler(view_OnAceptar);
            this.view.OnCancelar += new EventHandler(view_OnCancelar);
        }

        public void Execute(object args)
        {
            this.view.Mostrar(DateTime.Today, DateTime.Today);
            view_OnConsultar(this, EventArgs.Empty);
        }

        void view_OnConsultar(object sender, EventArgs e)
        {
            // The end date becomes the start of the following day because the data query's upper
            // bound is exclusive: day D to day D becomes D 00:00 up to D+1 00:00, so the whole
            // last day counts. Date drops any time of day the view may carry.
            this.view.MostrarTotales(this.estadistica.Calcular(this.view.Desde.Date, this.view.Hasta.Date.AddDays(1)));
        }

        void view_OnAceptar(object sender, EventArgs e)
        {
            Close(new ResultEstadistica());
        }

        void view_OnCancelar(object sender, EventArgs e)
        {
            Close(new ResultEstadistica() { ConfiguracionCancelada = true });
        }
    }
}
