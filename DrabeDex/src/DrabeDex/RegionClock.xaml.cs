/*
 * Shows the current time, weekday and date in three text blocks, filling them once on construction
 * and then every five seconds through a DispatcherTimer, whose ticks run on the UI thread. Weekday
 * and month names come from the current culture.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Globalization;

namespace DrabeDex
{
    /// <summary>
    /// Interaction logic for RegionClock.xaml
    /// </summary>
    public partial class RegionClock : UserControl
    {
        private DispatcherTimer timer;


        public RegionClock()
        {
            this.InitializeComponent();

            // Filling the text before the timer starts shows values at once instead of after the
            // first five-second tick; it must follow InitializeComponent, which creates the text
            // blocks.
            Refresh();

            //----------------- Inicializa el timer de refresco
            timer = new DispatcherTimer();
            timer.Interval = new TimeSpan(0, 0, 5); // seconds

            timer.Tick += timer_Tick;
            timer.Start();
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            Refresh();
        }

        private void Refresh()
        {
            DateTime dt = DateTime.Now;

            try
            {
                tblockHora.Text = dt.ToString("HH:mm");
                // DayOfWeek casts to 0 for Sunday, matching the DayNames index order.
                tblockDiaSemana.Text = CultureInfo.CurrentCulture.DateTimeFormat.DayNames[(int)dt.DayOfWeek];
                // Month is 1-based, so March (3) reads MonthNames[2].
                tblockDiaMes.Text = string.Format("{0},  {1} {2}", dt.ToString("dd"), CultureInfo.CurrentCulture.DateTimeFormat.MonthNames[dt.Month - 1], dt.Year);
            }
            catch
            {
                tblockDiaSemana.Text = "";
                tblockDiaMes.Text = "";
            }
        }
    }
}
