/*
 * Shows a reset notice on a host Canvas and removes it after scale.DURATION_RESET milliseconds. If
 * it is asked to wait for the weight to be removed and the scale still reports weight while
 * connected, it first shows a remove-weight message. It then listens to the scale's Refresh event
 * until zero weight or a disconnect is reported, and only then shows the spinner and starts the
 * timer. Close takes the control off the panel it was added to.
 */
using System.Windows.Controls;
using System.Windows.Threading;
using EPELSA;
using System;

namespace DrabeDex
{
    /// <summary>
    /// Interaction logic for RegionReset.xaml
    /// </summary>
    public partial class RegionReset : UserControl, IRegionReset
    {
       
        private Canvas hostPanel;
        /// <summary>
        /// The timer and its Tick handler are created once in the constructor, so repeated Show
        /// calls reuse them.
        /// </summary>
        private DispatcherTimer timer;

        public RegionReset()
        {
            InitializeComponent();
            timer = new DispatcherTimer();
            this.timer.Tick += new EventHandler(timer_Tick);
        }       

        private void btAceptar_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Close();
        }

        public void Show(Canvas hostPanel, IScale scale, bool waitingNoWeight)
        {
            // The control is added only if it is not already a child. The hostPanel field is
            // recorded only when it is added here, and that is the panel Close removes it from.
            if (hostPanel != null)
            {
                if (!hostPanel.Children.Contains(this))
                {
                    this.hostPanel = hostPanel;
                    hostPanel.Children.Add(this);
                }
            }

            // The interval is set in milliseconds on every call, before any Start.
            this.timer.Interval = new TimeSpan(0, 0, 0, 0, scale.DURATION_RESET);
            if (!waitingNoWeight)
            {
                RefreshTexts(false);
                spin.IsActive = true;
                timer.Start();
            }
            else
            {
                // If the scale is already at zero weight or disconnected, there is nothing to wait
                // for.
                if (scale.State.HayPesoCero || !scale.IsConnected)
                {
                    spin.IsActive = true;
                    RefreshTexts(false);
                    timer.Start();
                }
                else
                {
                    spin.IsActive = false;
                    RefreshTexts(true);
                    // The handler removes itself once zero weight or a disconnect is seen.
                    scale.Refresh += new EventHandler<RefreshEventArgs>(scale_Refresh);
                }
            }
        }

        void scale_Refresh(object sender, RefreshEventArgs e)
        {
            // Unsubscribes before starting the timer, so later refreshes cannot restart it. The
            // cast assumes the event sender is the IScale.
            if (e.DisplayInfo.Flags.HayPesoCero || !e.DisplayInfo.IsConnected)
            {
                (sender as IScale).Refresh -= scale_Refresh;
                RefreshTexts(false);
                spin.IsActive = true;
                timer.Start();
            }
        }

        private void RefreshTexts(bool waitingNoWeight)
        {
            if (waitingNoWeight)
            {
                this.tbMessage.Text = "Calibration saved";
                this.tbSubMessage.Text = "Please remove weight from scale";
            }
            else
            {
                this.tbMessage.Text = "Reseting scale";
                this.tbSubMessage.Text = "Please wait until becomes operational";
                this.tbLabelSpin.Text = "Initializing...";
            }
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            // Stopping first makes the timer fire only once per Show.
            timer.Stop();
            Close();
        }

        public void Close()
        {
            if (hostPanel != null)
            {
                if (hostPanel.Children.Contains(this))
                {
                    this.hostPanel.Children.Remove(this);
                }
            }
            // Clearing the field makes a second Close do nothing until Show adds the control
            // again.
            hostPanel = null;
        }
    }
}
