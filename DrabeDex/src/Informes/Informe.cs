/*
 * Base for a report made of an ordered list of bands, which subclasses fill in Generar through
 * AddBanda and AddBandaCabecera. Setting DataContext hands the data source to every band that has
 * none yet. Bands added later get it only when DataContext is assigned again. GetFilaDetalle finds
 * the detail row format and GetNumFilas counts rows across all bands. OnRefrescar lets a viewer
 * redraw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Data.SqlTypes;
using System.Windows.Media.Animation;


namespace Informes
{
    public abstract class Informe : IDisposable
    {
        #region CAMPOS Y EVENTOS
        
                
        IList<BandaInforme> bandas;
        ISourceInforme dataContext;
        public event RoutedEventHandler OnRefrescar;
        #endregion

        #region PROPIEDADES
        
        public IEnumerable<BandaInforme> Bandas { get { return bandas; } }
        public BandaInformeCabecera BandaCabecera { get; private set; }
        public double Width { get; set; }
        public object Visualizador { get; set; }
        public String Nombre { get; set; }
        public ISourceInforme DataContext
        {
            get { return this.dataContext; }
            set 
            { 
                dataContext = value;
                SetDataContext(this.bandas);
            }
        }
        /// <summary>
        /// Bands that already have a data context keep it. A null source or band list leaves every
        /// band unchanged.
        /// </summary>
        private void SetDataContext(System.Collections.IEnumerable lista)
        {
            if (dataContext == null || lista == null)
            {
                return;
            }
            foreach (var banda in lista)
            {
                BandaInforme bandaInforme = (BandaInforme)banda;
                if (bandaInforme.DataContext == null)
                {
                    bandaInforme.DataContext = this.DataContext;
                }
            }
        }
        private void UnsetDataContext(System.Collections.IEnumerable lista)
        {            
            if (lista == null)
            {
                return;
            }
            foreach (var banda in lista)
            {
                ((BandaInforme)banda).DataContext = null;
            }
        }
        #endregion

        public Informe(double width)
        {
            bandas = new List<BandaInforme>();
            Width = width;
        }
        
        public abstract void Generar();

        /// <summary>
        /// Adds the header band to the list like any other band and remembers it; a second call
        /// adds another header and BandaCabecera points to the newest.
        /// </summary>
        public BandaInformeCabecera AddBandaCabecera()
        {
            var cabecera = new BandaInformeCabecera();
            bandas.Add(cabecera);
            this.BandaCabecera = cabecera;
            return cabecera;
        }

        public BandaInforme AddBanda()
        {
            var banda = new BandaInforme();
            bandas.Add(banda);
            return banda;
        }

        /// <summary>
        /// Returns the detail row of the first band that has one, in insertion order, or null if no
        /// band defines it.
        /// </summary>
        internal FormatoFila GetFilaDetalle()
        {
            foreach (var b in bandas)
            {
                if (b.FilaDetalle != null)
                {
                    return b.FilaDetalle;
                }
            }
            return null;
        }

        public int GetNumFilas()
        {
            int numFilas = 0;
            foreach (var b in bandas)
            {
                // Filas is enumerated with Count() for each band, so the total is recounted on
                // every call.
                numFilas += b.Filas.Count();
            }
            return numFilas;
        }

        /// <summary>
        /// Removes all bands, but BandaCabecera keeps its reference to the last header added.
        /// </summary>
        public void Clear()
        {
            bandas.Clear();
        }

        #region SEND EVENTOS
        public void SendRefrescar()
        {
            if (this.OnRefrescar != null)
            {
                // The viewer object is passed as sender, so it is null if Visualizador was never
                // set.
                OnRefrescar(Visualizador, new RoutedEventArgs());
            }
        }
        #endregion

        #region Dispose
        public void Dispose()
        {            
        }
        #endregion
    }
}
