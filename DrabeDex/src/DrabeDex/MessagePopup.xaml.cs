using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace DrabeDex
{
    /// <summary>
    /// A message shown for a number of seconds. A new message replaces the one showing and
    /// restarts the count.
    /// </summary>
    public partial class MessagePopup : UserControl
    {
        DispatcherTimer timer;

        public MessagePopup()
        {
            InitializeComponent();

            timer = new DispatcherTimer();
            timer.Tick += (sender, e) =>
            {
                timer.Stop();
                Visibility = Visibility.Collapsed;
            };
        }

        public void Show(string caption, int seconds)
        {
            timer.Stop();
            tbCaption.Text = caption;
            Visibility = Visibility.Visible;
            timer.Interval = TimeSpan.FromSeconds(seconds);
            timer.Start();
        }
    }
}
