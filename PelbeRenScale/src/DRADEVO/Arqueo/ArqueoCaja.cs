using System;
using DRADEVO.Modules.Estadistica;

namespace DRADEVO.Modules.Arqueo
{
    /// <summary>
    /// The till count: the cash counted set against the day's sales, less returns. A positive
    /// difference is cash over, a negative one cash short.
    /// </summary>
    public class ArqueoCaja
    {
        private readonly EstadisticaVentas estadistica;

        public ArqueoCaja(IDataServiceEstadistica dataService)
        {
            this.estadistica = new EstadisticaVentas(dataService);
        }

        public decimal TotalVentas { get; private set; }

        public decimal Contado { get; private set; }

        public decimal Diferencia
        {
            get { return this.Contado - this.TotalVentas; }
        }

        public void Calcular(DateTime dia, decimal contado)
        {
            this.TotalVentas = EstadisticaVentas.GetTotalVentas(this.estadistica.Calcular(dia.Date, dia.Date.AddDays(1)));
            this.Contado = contado;
        }
    }
}
