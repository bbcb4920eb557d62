// Stand-in for the scale maker's SDK: its busy indicator, a ring that turns while IsActive.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace EPELSA
{
    public class SpinProgress : UserControl
    {
        private readonly RotateTransform rotation = new RotateTransform();
        private bool isActive;

        public SpinProgress()
        {
            Ellipse ring = new Ellipse
            {
                Width = 40,
                Height = 40,
                Stroke = Brushes.SteelBlue,
                StrokeThickness = 5,
                StrokeDashArray = new DoubleCollection { 3, 2 },
                RenderTransformOrigin = new Point(0.5, 0.5),
                RenderTransform = rotation
            };
            Content = ring;
            Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Shown and turning while true, hidden otherwise.
        /// </summary>
        public bool IsActive
        {
            get { return isActive; }
            set
            {
                isActive = value;
                Visibility = value ? Visibility.Visible : Visibility.Hidden;
                DoubleAnimation turn = null;
                if (value)
                {
                    turn = new DoubleAnimation(0, 360, TimeSpan.FromSeconds(1)) { RepeatBehavior = RepeatBehavior.Forever };
                }
                rotation.BeginAnimation(RotateTransform.AngleProperty, turn);
            }
        }
    }
}
