using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Informes
{
    /// <summary>
    /// Drag scrolling of a ScrollViewer: the content follows the pointer while the button is held.
    /// Dragging past an edge shifts the content by a third of the overshoot (edge effect) until the
    /// button is released.
    /// </summary>
    public class ScrollerControl
    {
        /// <summary>
        /// Movements shorter than this are a click, not a drag.
        /// </summary>
        private const double DISTANCIA_MINIMA_ARRASTRE = 5;
        private const double FACTOR_EFECTO_TOPE = 3;

        private ScrollViewer scrollViewer;
        private Point puntoInicial;
        private Point offsetInicial;
        private bool isPulsado;
        private bool isArrastrando;

        public ScrollerControl(ScrollViewer scrollViewer)
        {
            this.scrollViewer = scrollViewer;
        }

        public bool IsEfectoTopeHorizontalEnabled { get; set; }
        public bool IsEfectoTopeVerticalEnabled { get; set; }
        public bool IsHorizontalScrollEnabled { get; set; }
        public bool IsVerticalScrollEnabled { get; set; }

        /// <summary>
        /// True when an enabled axis has content beyond the visible area.
        /// </summary>
        public bool CanScroll
        {
            get
            {
                return (IsVerticalScrollEnabled && scrollViewer.ScrollableHeight > 0)
                    || (IsHorizontalScrollEnabled && scrollViewer.ScrollableWidth > 0);
            }
        }

        public void ScrollArriba(double incremento)
        {
            scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - incremento);
        }

        public void ScrollAbajo(double incremento)
        {
            scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset + incremento);
        }

        public void ScrollTo(double horizontalOffset, double verticalOffset)
        {
            scrollViewer.ScrollToHorizontalOffset(horizontalOffset);
            scrollViewer.ScrollToVerticalOffset(verticalOffset);
        }

        public void MouseDown(Point punto)
        {
            puntoInicial = punto;
            offsetInicial = new Point(scrollViewer.HorizontalOffset, scrollViewer.VerticalOffset);
            isPulsado = true;
            isArrastrando = false;
        }

        /// <summary>
        /// Returns true while the pointer drags the content.
        /// </summary>
        public bool MouseMove(Point punto)
        {
            if (!isPulsado)
                return false;

            Vector desplazamiento = puntoInicial - punto;
            if (!isArrastrando && Math.Abs(desplazamiento.X) < DISTANCIA_MINIMA_ARRASTRE && Math.Abs(desplazamiento.Y) < DISTANCIA_MINIMA_ARRASTRE)
                return false;
            isArrastrando = true;

            double exceso;
            TranslateTransform efectoTope = new TranslateTransform();
            if (IsHorizontalScrollEnabled)
            {
                exceso = Desplazar(offsetInicial.X + desplazamiento.X, scrollViewer.ScrollableWidth, scrollViewer.ScrollToHorizontalOffset);
                if (IsEfectoTopeHorizontalEnabled)
                    efectoTope.X = -exceso / FACTOR_EFECTO_TOPE;
            }
            if (IsVerticalScrollEnabled)
            {
                exceso = Desplazar(offsetInicial.Y + desplazamiento.Y, scrollViewer.ScrollableHeight, scrollViewer.ScrollToVerticalOffset);
                if (IsEfectoTopeVerticalEnabled)
                    efectoTope.Y = -exceso / FACTOR_EFECTO_TOPE;
            }
            SetEfectoTope(efectoTope);
            return true;
        }

        public void MouseUp(Point punto)
        {
            isPulsado = false;
            isArrastrando = false;
            SetEfectoTope(new TranslateTransform());
        }

        /// <summary>
        /// Scrolls to the offset kept within 0..maximo and returns how far it went past.
        /// </summary>
        private double Desplazar(double offset, double maximo, Action<double> scrollTo)
        {
            double offsetValido = Math.Max(0, Math.Min(offset, maximo));
            scrollTo(offsetValido);
            return offset - offsetValido;
        }

        private void SetEfectoTope(Transform transform)
        {
            UIElement contenido = scrollViewer.Content as UIElement;
            if (contenido != null)
                contenido.RenderTransform = transform;
        }
    }
}
