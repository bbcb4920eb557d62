/*
 * Declares the till-count controller and view contracts and the controller between them. The view
 * raises OnCalcular and OnCerrar. The controller answers the first by parsing the counted amount,
 * computing today's totals through ArqueoCaja and showing them or an error. It answers the second
 * by closing.
 */
using System;
using System.Globalization;
using DRADEVO.Base;
using DRADEVO.Modules.Estadistica;

namespace DRADEVO.Modules.Arqueo
{
    public interface IControllerArqueo
    {
        event ClosedEventHandler OnClosed;

        void Execute(object args);
    }

    public interface IViewArqueo
    {
        event EventHandler OnCalcular;

        event EventHandler OnCerrar;

        string Contado { get; }

        void Mostrar();

        void MostrarArqueo(decimal totalVentas, decimal diferencia);

        void MostrarMensaje(string mensaje);
    }

    /// <summary>
    /// The user types the cash counted and sees it against today's sales. Closing returns to
    /// sales; the result is null.
    /// </summary>
    public class ControllerArqueo : Module, IControllerArqueo
    {
        private IViewArqueo view;
        private ArqueoCaja arqueo;

        /// <summary>
        /// Both dependencies come from the container, so IViewArqueo and IDataServiceEstadistica
        /// must be registered first or Resolve throws.
        /// </summary>
        public ControllerArqueo()
        {
            this.view = Container.Instance.Resolve<IViewArqueo>();
            this.arqueo = new ArqueoCaja(Container.Instance.Resolve<IDataServiceEstadistica>());

            this.view.OnCalcular += new EventHandler(view_OnCalcular);
            this.view.OnCerrar += new EventHandler(view_OnCerrar);
        }

        public void Execute(object args)
        {
            this.view.Mostrar();
        }

        void view_OnCalcular(object sender, EventArgs e)
        {
            decimal contado;

            // The Number style in the current culture allows group separators and a sign, so
            // "1,234.50" gives 1234.50 under en-US.
            if (decimal.TryParse(this.view.Contado, NumberStyles.Number, CultureInfo.CurrentCulture, out contado) == false)
            {
                this.view.MostrarMensaje("Importe no válido.");
                return;
            }

            this.arqueo.Calcular(DateTime.Today, contado);
            // With sales of 500 and 480 counted, the difference shown is -20, which is cash short.
            this.view.MostrarArqueo(this.arqueo.TotalVentas, this.arqueo.Diferencia);
        }

        void view_OnCerrar(object sender, EventArgs e)
        {
            Close(null);
        }
    }
}
