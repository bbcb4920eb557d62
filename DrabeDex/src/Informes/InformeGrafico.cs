using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media;

namespace Informes
{
    public class InformeGrafico
    {
        private const double WIDTH = 793;
        StackPanel rootStackPanel = new StackPanel();

        public void AddLineaHorizontal()
        {
            AddLineaHorizontal(WIDTH, Brushes.Black, 0.5);
        }

        public void AddLineaHorizontal(double width, Brush brush, double strokeThickness)
        {
            Line linea = new Line();
            linea.X1 = 0;
            linea.X2 = width;
            linea.Stroke = brush;
            linea.StrokeThickness = strokeThickness;

            rootStackPanel.Children.Add(linea);
        }

        /// <summary>
        /// Draws a vertical segment from y 0 to height, and X1 and X2 keep their default of 0.
        /// </summary>
        public void AddLineaVertical(double height, Brush brush, double strokeThickness)
        {
            Line linea = new Line();
            linea.Y1 = 0;
            linea.Y2 = height;
            linea.Stroke = brush;
            linea.StrokeThickness = strokeThickness;

            rootStackPanel.Children.Add(linea);
        }
    }
}
