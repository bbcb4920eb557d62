using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;

namespace Informes
{
    /// <summary>
    /// Printable document made of fixed pages of one size.
    /// </summary>
    public class DocumentoXps
    {
        private double width;
        private double height;

        public DocumentoXps(double width, double height)
        {
            this.width = width;
            this.height = height;
            FixedDocument = new FixedDocument();
            FixedDocument.DocumentPaginator.PageSize = new Size(width, height);
        }

        /// <summary>
        /// Lays the report out for print: the detail row is bound to the report's data, as the
        /// viewer does, then the rows follow one another down the page, and a row that no longer
        /// fits starts a new page.
        /// </summary>
        public DocumentoXps(double width, double height, Informe informe)
            : this(width, height)
        {
            FormatoFila detalle = informe.GetFilaDetalle();
            if (detalle != null)
            {
                detalle.DataContext = informe.DataContext.Data;
            }

            StackPanel panelPagina = null;
            double heightPagina = 0;
            foreach (BandaInforme banda in informe.Bandas)
            {
                foreach (FormatoFila fila in banda.Filas)
                {
                    StackPanel panelFila = new StackPanel();
                    panelFila.Width = informe.Width;
                    fila.CrearFrameworkElements(panelFila, true);
                    panelFila.Measure(new Size(informe.Width, double.PositiveInfinity));

                    if (panelPagina == null || heightPagina + panelFila.DesiredSize.Height > height)
                    {
                        panelPagina = new StackPanel();
                        heightPagina = 0;
                        AddElemento(panelPagina);
                    }
                    panelPagina.Children.Add(panelFila);
                    heightPagina += panelFila.DesiredSize.Height;
                }
            }

            // A report with no rows gives one blank page, so that printing it feeds one label.
            if (panelPagina == null)
            {
                AddElemento(new StackPanel());
            }
        }

        public FixedDocument FixedDocument { get; private set; }

        /// <summary>
        /// Adds the element on a new page.
        /// </summary>
        public void AddElemento(FrameworkElement elemento)
        {
            FixedPage pagina = new FixedPage();
            pagina.Width = width;
            pagina.Height = height;
            pagina.Children.Add(elemento);

            PageContent contenido = new PageContent();
            ((IAddChild)contenido).AddChild(pagina);
            FixedDocument.Pages.Add(contenido);
        }
    }
}
