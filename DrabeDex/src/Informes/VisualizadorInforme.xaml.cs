/*
 * Displays an Informe by letting each of its rows create WPF elements inside RootStackPanel, and
 * scrolls the result with a ScrollerControl driven by mouse drags or by ScrollArriba and
 * ScrollAbajo. Setting Informe clears the panel, detaches and disposes the previous report, links
 * the new one to this viewer and subscribes to its OnRefrescar, then calls Refrescar. Refrescar
 * adds elements only for rows not yet generated, then returns to the top.
 */
using System.Windows;
using System.Windows.Controls;

namespace Informes
{
    using System.Windows.Input;

    public partial class VisualizadorInforme : UserControl, IScrollControl, IVisualizadorInforme
    {
        public static readonly DependencyProperty InformeProperty
            = DependencyProperty.Register("Informe", typeof(Informe), typeof(VisualizadorInforme), new PropertyMetadata(new PropertyChangedCallback(Informe_changed)));

        /// <summary>
        /// No change callback is registered, so a new value shows only on the next Refrescar.
        /// </summary>
        public static readonly DependencyProperty IsImagenesVisibleProperty
            = DependencyProperty.Register("IsImagenesVisible", typeof(bool), typeof(VisualizadorInforme));

        /// <summary>
        /// Zero, the default, makes each scroll step two thirds of the viewport height.
        /// </summary>
        public static readonly DependencyProperty IncrementoScrollProperty
            = DependencyProperty.Register("IncrementoScroll", typeof(double), typeof(VisualizadorInforme));

        ScrollerControl scroller;

        public VisualizadorInforme()
        {
            InitializeComponent();
            IsImagenesVisible = true;

            // Only vertical scrolling and IsEfectoTopeVerticalEnabled are turned on.
            scroller = new ScrollerControl(ScrollViewer);
            scroller.IsEfectoTopeHorizontalEnabled = false;
            scroller.IsEfectoTopeVerticalEnabled = true;
            scroller.IsHorizontalScrollEnabled = false;
            scroller.IsVerticalScrollEnabled = true;
        }

        public Informe Informe
        {
            get { return (Informe)GetValue(InformeProperty); }
            set { SetValue(InformeProperty, value); }
        }

        private static void Informe_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VisualizadorInforme visualizador = (VisualizadorInforme)d;

            // This is a reference comparison, and Refrescar below runs even when the value is
            // unchanged.
            if (e.NewValue != e.OldValue)
            {
                visualizador.RootStackPanel.Children.Clear();

                if (e.OldValue != null)
                {
                    Informe informeOld = e.OldValue as Informe;
                    if (informeOld != null)
                    {
                        // A new delegate for the same static method compares equal, so this
                        // detaches the handler that was added when this report was set.
                        informeOld.OnRefrescar -= new RoutedEventHandler(Informe_OnRefrescar);
                        informeOld.Dispose();
                    }
                }

                if (e.NewValue != null)
                {
                    // The detail row, when there is one, is bound to the report's data.
                    FormatoFila fila = visualizador.Informe.GetFilaDetalle();
                    if (fila!=null){
                        fila.DataContext = visualizador.Informe.DataContext.Data;
                    }

                    visualizador.Width = visualizador.Informe.Width;
                    visualizador.Informe.Visualizador = visualizador;
                    visualizador.Informe.OnRefrescar += new RoutedEventHandler(Informe_OnRefrescar);
                }
            }
            visualizador.Refrescar();
        }

        /// <summary>
        /// The handler is static, so it reaches the viewer only through sender, which must be the
        /// viewer for the cast to work.
        /// </summary>
        private static void Informe_OnRefrescar(object sender, RoutedEventArgs e)
        {
            (sender as VisualizadorInforme).Refrescar();
        }

        public bool IsImagenesVisible
        {
            get { return (bool)GetValue(IsImagenesVisibleProperty); }
            set { SetValue(IsImagenesVisibleProperty, value); }
        }

        public void Visualizar(Informe informeTexto)
        {
            Informe = informeTexto;
        }

        public void Refrescar()
        {
            if (Informe == null) return;

            RootStackPanel.Width = Informe.Width;

            foreach (BandaInforme banda in Informe.Bandas)
            {
                foreach (FormatoFila fila in banda.Filas)
                {
                    // Rows whose IsElementosGenerados is true are skipped, and nothing is removed
                    // from the panel here.
                    if (!fila.IsElementosGenerados)
                    {
                        if (fila.Tipo == enumTipoFormatoFila.Imagen)
                        {
                            if (IsImagenesVisible)
                            {
                                fila.CrearFrameworkElements(RootStackPanel, false);
                            }
                        }
                        else
                        {
                            fila.CrearFrameworkElements(RootStackPanel, false);
                        }
                    }
                }
            }
  
            ScrollTop();
        }

        public double IncrementoScroll
        {
            get { return (double)GetValue(IncrementoScrollProperty); }
            set { SetValue(IncrementoScrollProperty, value); }
        }

        #region IScrollControl Members

        public void ScrollArriba()
        {
            // A 600-unit viewport with IncrementoScroll at 0 scrolls 400.
            double incremento = IncrementoScroll == 0 ? ScrollViewer.ViewportHeight * 2 / 3 : IncrementoScroll;
            scroller.ScrollArriba(incremento);
        }

        public void ScrollAbajo()
        {
            double incremento = IncrementoScroll == 0 ? ScrollViewer.ViewportHeight * 2 / 3 : IncrementoScroll;            
            scroller.ScrollAbajo(incremento);
        }

        public void ScrollTop()
        {
            scroller.ScrollTo(0, 0);
        }

        #endregion
        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            // Capturing keeps move and up events coming while the pointer leaves the control
            // during a drag.
            if (!IsMouseCaptured)
            {
                CaptureMouse();
                scroller.MouseDown(e.GetPosition(this));
            }

            // The event is not marked handled, so children still receive the press.
            base.OnPreviewMouseDown(e);
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            if (IsMouseCaptured)
            {
                // The cursor shows ScrollAll only while the scroller reports a scroll and can
                // scroll.
                bool scrolling = scroller.MouseMove(e.GetPosition(this));
                if (scrolling && IsMouseCaptured && scroller.CanScroll)
                {
                    Cursor = Cursors.ScrollAll;
                }
                else
                {
                    Cursor = Cursors.Arrow;
                }
            }
            base.OnPreviewMouseMove(e);
        }

        protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
        {
            if (IsMouseCaptured)
            {
                ReleaseMouseCapture();
                scroller.MouseUp(e.GetPosition(this));
                this.Cursor = Cursors.Arrow;
            }

            base.OnPreviewMouseUp(e);
        }
    }
}
