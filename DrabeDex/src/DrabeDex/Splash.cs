using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;
using EPELSA;

namespace DrabeDex
{
    /// <summary>
    /// Start-up overlay on the root canvas, sibling of LogoPanel. It shows the firmware read by the
    /// system test and the test's message for a few seconds, then removes itself and raises
    /// OnClose.
    /// </summary>
    public class Splash : Border, ISplash
    {
        Canvas hostPanel;
        TextBlock textBlock;
        DispatcherTimer timer;

        public Splash(Canvas host)
        {
            hostPanel = host;

            Background = Brushes.White;
            textBlock = new TextBlock();
            textBlock.FontSize = 22;
            textBlock.TextAlignment = TextAlignment.Center;
            textBlock.HorizontalAlignment = HorizontalAlignment.Center;
            textBlock.VerticalAlignment = VerticalAlignment.Center;
            Child = textBlock;

            timer = new DispatcherTimer();
            timer.Interval = new TimeSpan(0, 0, 3);
            timer.Tick += new EventHandler(timer_Tick);
        }

        public FirmwareInfo FirmwareInfo { get; private set; }

        public event EventHandler OnClose;

        /// <summary>
        /// A null firmware means none could be read. Showing again while shown restarts the
        /// countdown.
        /// </summary>
        public void ShowTestResult(FirmwareInfo firmwareInfo, string message)
        {
            FirmwareInfo = firmwareInfo;

            StringBuilder text = new StringBuilder();
            if (firmwareInfo != null)
            {
                text.AppendLine(string.Format("{0}: {1}", Strings.Get("sFirmwareVersion"), firmwareInfo.FirmwareVersion));
                text.AppendLine(string.Format("{0}: {1:dd/MM/yyyy HH:mm}", Strings.Get("sVersionDate"), firmwareInfo.FirmwareDate));
            }
            text.Append(message);
            textBlock.Text = text.ToString();

            if (hostPanel != null && !hostPanel.Children.Contains(this))
            {
                // Bound, because at start-up the canvas may not be measured yet.
                SetBinding(WidthProperty, new Binding("ActualWidth") { Source = hostPanel });
                SetBinding(HeightProperty, new Binding("ActualHeight") { Source = hostPanel });
                // Added after the logo panel with the same ZIndex, so the splash is drawn above it.
                Panel.SetZIndex(this, Int32.MaxValue);
                hostPanel.Children.Add(this);
            }
            timer.Stop();
            timer.Start();
        }

        void timer_Tick(object sender, EventArgs e)
        {
            timer.Stop();
            if (hostPanel != null && hostPanel.Children.Contains(this))
            {
                hostPanel.Children.Remove(this);
            }
            if (OnClose != null)
            {
                OnClose(this, EventArgs.Empty);
            }
        }
    }
}
