/*
 * Draws a rounded-rectangle balloon with a triangular arrow whose side and place come from the
 * PosicionFlecha dependency property. Each time the geometry is read, GetWidthRect and
 * GetHeightRect shrink the element's Width and Height to leave room for the arrow, and
 * GetOrigenRect moves the rectangle away from the arrow's side. DefiningGeometry then builds the
 * triangle from these values and unions it with the rectangle. Width and Height are read directly,
 * so the shape needs explicit sizes, because the default NaN would carry into every coordinate.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace DrabeDex
{
    public class BalloonShape : Shape
    {
        /// <summary>
        /// Horizontal room taken by an arrow on the left or right side, and the inset of the arrows
        /// drawn near a corner of the top or bottom edge.
        /// </summary>
        private const int MARGIN_FLECHA = 40;

        /// <summary>
        /// Added only to the Y of the Izda arrow points.
        /// </summary>
        private double offset;

        /// <summary>
        /// The change callback is what makes a new arrow position redraw the shape.
        /// </summary>
        public static readonly DependencyProperty PosicionFlechaProperty
            = DependencyProperty.Register("PosicionFlecha", typeof(PosicionFlecha), typeof(BalloonShape),
                new PropertyMetadata(new PropertyChangedCallback(BalloonShape.PosicionFlecha_changed)));

        public PosicionFlecha PosicionFlecha
        {
            get
            {
                return (PosicionFlecha)GetValue(PosicionFlechaProperty);
            }
            set
            {
                SetValue(PosicionFlechaProperty, value);
            }
        }

        /// <summary>
        /// Runs on every change of PosicionFlecha, and InvalidateVisual makes WPF render the shape
        /// again with the geometry for the new position.
        /// </summary>
        private static void PosicionFlecha_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BalloonShape shape = (BalloonShape)d;
            shape.InvalidateVisual();
        }  

        /// <summary>
        /// Top-left corner of the balloon's rectangle. IzdaCentro gives (40, 0), ArribaCentro gives
        /// (0, 20), and Dcha, Abajo and None stay at (0, 0).
        /// </summary>
        public Point GetOrigenRect()
        {
            Point p = new Point();
            // si la posición es izquierda, el punto de origen x será 40
            switch (PosicionFlecha)
            {
                case PosicionFlecha.IzdaAbajo: case PosicionFlecha.IzdaCentro: case PosicionFlecha.IzdaArriba:
                    p.X = MARGIN_FLECHA;
                    break;
                default :
                    p.X = 0;
                    break;
            }

            // si la posición es arriba, el punto de origen y será 20
            switch (PosicionFlecha)
            {
                case PosicionFlecha.ArribaIzda: case PosicionFlecha.ArribaCentro: case PosicionFlecha.ArribaDcha:
                    p.Y = 20;
                    break;
                default:
                    p.Y = 0;
                    break;
            }

            return p;
        }

        /// <summary>
        /// The Izda and Dcha families give up 40 for the arrow plus a 5-unit margin, and every
        /// other value gives up only the margin. Width 300 gives 255 or 295.
        /// </summary>
        private double GetWidthRect()
        {
            // si la posición es izquirda o derecha, el rectángulo tendrá una anchura menor
            switch (PosicionFlecha)
            {
                case PosicionFlecha.IzdaAbajo: case PosicionFlecha.IzdaCentro: case PosicionFlecha.IzdaArriba:
                case PosicionFlecha.DchaAbajo: case PosicionFlecha.DchaCentro: case PosicionFlecha.DchaArriba:
                    return Width - MARGIN_FLECHA - 5;
                default :
                    return Width - 5;
            }
        }

        /// <summary>
        /// Top and bottom arrows take 20 units plus the 5-unit margin. None also falls here, so
        /// it still leaves 25 units empty below. Height 200 gives 195 or 175.
        /// </summary>
        private double GetHeightRect()
        {
            // si la posición es izquierda o derecha, el rectángulo tendrá una altura mayor
            switch (PosicionFlecha)
            {
                case PosicionFlecha.IzdaAbajo: case PosicionFlecha.IzdaCentro: case PosicionFlecha.IzdaArriba:
                case PosicionFlecha.DchaAbajo: case PosicionFlecha.DchaCentro: case PosicionFlecha.DchaArriba:
                    return Height - 5;
                default:
                    return Height - 25;
            }
        }

        protected override Geometry DefiningGeometry
        {
            get
            {
                double width_rect = GetWidthRect();
                double height_rect = GetHeightRect();

                // Measured from the rectangle's size only. The cases that use it move the
                // rectangle along the other axis, so center.X and center.Y still fall at the
                // middle of the edge the arrow sits on.
                Point center = new Point();
                center.X = width_rect / 2;
                center.Y = height_rect / 2;

                Point origen_rect = GetOrigenRect();

                Rect rect = new Rect(origen_rect.X, origen_rect.Y, width_rect, height_rect);
                RectangleGeometry rectGeometry = new RectangleGeometry(rect, 5, 5);

                // The triangle is one closed figure with unstroked segments, and the union below
                // gives a single outline around rectangle and arrow with no line where they meet.
                PathGeometry pathFlecha = new PathGeometry();
                pathFlecha.FillRule = FillRule.Nonzero;

                PathSegmentCollection psc = new PathSegmentCollection();

                switch (PosicionFlecha)
                {
                    case PosicionFlecha.DchaArriba:
                        // Fixed distances from the top. The base spans y 50 to 75 on the
                        // rectangle's right edge and the tip sits at (Width - 5, 40).
                        psc.Add(new LineSegment(new Point(Width - 5, 40), false));
                        psc.Add(new LineSegment(new Point(width_rect, 75), false));
                        pathFlecha.Figures.Add(new PathFigure(new Point(width_rect, 50), psc, true));
                        break;

                    case PosicionFlecha.DchaCentro:
                        // With Width 300 and Height 200, width_rect is 255, height_rect 195 and
                        // center.Y 97.5, so the triangle runs from (255, 87.5) to the tip (295,
                        // 97.5) and back to (255, 107.5).
                        psc.Add(new LineSegment(new Point(Width - 5, center.Y), false));
                        psc.Add(new LineSegment(new Point(width_rect, center.Y + 10), false));
                        pathFlecha.Figures.Add(new PathFigure(new Point(width_rect, center.Y - 10), psc, true));
                        break;

                    case PosicionFlecha.DchaAbajo:
                        // Same shape measured from the rectangle's bottom: base from height_rect -
                        // 75 to height_rect - 50, tip at height_rect - 40.
                        psc.Add(new LineSegment(new Point(Width - 5, height_rect - 40), false));
                        psc.Add(new LineSegment(new Point(width_rect, height_rect - 50), false));
                        pathFlecha.Figures.Add(new PathFigure(new Point(width_rect, height_rect - 75), psc, true));
                        break;

                    case PosicionFlecha.IzdaArriba:
                        psc.Add(new LineSegment(new Point(0, MARGIN_FLECHA + offset), false));
                        psc.Add(new LineSegment(new Point(MARGIN_FLECHA, 75 + offset), false));
                        pathFlecha.Figures.Add(new PathFigure(new Point(MARGIN_FLECHA, 50 + offset), psc, true));
                        break;

                    case PosicionFlecha.IzdaAbajo:
                        // Measured from Height rather than height_rect, which is Height - 5 here,
                        // so these points sit 5 units lower than the matching DchaAbajo ones.
                        psc.Add(new LineSegment(new Point(0, Height - MARGIN_FLECHA + offset), false));
                        psc.Add(new LineSegment(new Point(MARGIN_FLECHA, Height - 50 + offset), false));
                        pathFlecha.Figures.Add(new PathFigure(new Point(MARGIN_FLECHA, Height - 75 + offset), psc, true));
                        break;

                    case PosicionFlecha.IzdaCentro:
                        psc.Add(new LineSegment(new Point(0, center.Y + offset), false));
                        psc.Add(new LineSegment(new Point(MARGIN_FLECHA, center.Y + 12 + offset), false));
                        pathFlecha.Figures.Add(new PathFigure(new Point(MARGIN_FLECHA, center.Y - 12 + offset), psc, true));
                        break;

                    case PosicionFlecha.ArribaDcha:
                        // Right-angled triangle: tip at (Width - 40, 0), base from x Width - 60 to
                        // Width - 40 along the rectangle's top edge at y 20.
                        psc.Add(new LineSegment(new Point(Width - MARGIN_FLECHA, 0), false));
                        psc.Add(new LineSegment(new Point(Width - MARGIN_FLECHA - 20, 20), false));
                        pathFlecha.Figures.Add(new PathFigure(new Point(Width - MARGIN_FLECHA, 20), psc, true));
                        break;

                    case PosicionFlecha.ArribaCentro:
                        // With Width 300 and Height 200, width_rect is 295 and center.X 147.5, so
                        // the base runs from 157.5 to 137.5 at y 20 and the tip is at (147.5, 0).
                        psc.Add(new LineSegment(new Point(center.X, 0), false));
                        psc.Add(new LineSegment(new Point(center.X - 10, 20), false));
                        pathFlecha.Figures.Add(new PathFigure(new Point(center.X + 10, 20), psc, true));
                        break;

                    case PosicionFlecha.ArribaIzda:
                        psc.Add(new LineSegment(new Point(MARGIN_FLECHA, 0), false));
                        psc.Add(new LineSegment(new Point(MARGIN_FLECHA, 20), false));
                        pathFlecha.Figures.Add(new PathFigure(new Point(MARGIN_FLECHA + 20, 20), psc, true));
                        break;

                    case PosicionFlecha.AbajoIzda:
                        // The rectangle stays at y 0, and the tip lands at height_rect + 20, which
                        // equals Height - 5.
                        psc.Add(new LineSegment(new Point(MARGIN_FLECHA, height_rect + 20), false));
                        psc.Add(new LineSegment(new Point(MARGIN_FLECHA + 20, height_rect), false));
                        pathFlecha.Figures.Add(new PathFigure(new Point(MARGIN_FLECHA, height_rect), psc, true));
                        break;

                    case PosicionFlecha.AbajoCentro:
                        psc.Add(new LineSegment(new Point(center.X, height_rect + 20), false));
                        psc.Add(new LineSegment(new Point(center.X + 10, height_rect), false));
                        pathFlecha.Figures.Add(new PathFigure(new Point(center.X - 10, height_rect), psc, true));
                        break;

                    case PosicionFlecha.AbajoDcha:
                        // Placed from width_rect, which is Width - 5 here: tip at x Width - 45,
                        // base from Width - 65 to Width - 45.
                        psc.Add(new LineSegment(new Point(width_rect - 40, height_rect + 20), false));
                        psc.Add(new LineSegment(new Point(width_rect - 40, height_rect), false));
                        pathFlecha.Figures.Add(new PathFigure(new Point(width_rect - 60, height_rect), psc, true));
                        break;
                }

                // None leaves the figure list empty, so the rectangle is returned on its own.
                // Any unlisted value is unioned with an empty path and draws the same rectangle.
                Geometry geometry;
                if (PosicionFlecha == PosicionFlecha.None)
                {
                    geometry = rectGeometry;
                }
                else
                {
                    geometry = new CombinedGeometry(GeometryCombineMode.Union, rectGeometry, pathFlecha);
                }

                return geometry;
            }
        }
    }
}
