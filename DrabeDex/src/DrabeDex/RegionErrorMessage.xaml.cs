/*
 * Shows a message by adding itself to a given Canvas, and takes itself off that canvas when the
 * accept button or the timer handler calls Close. The canvas is remembered only while the control
 * is shown, and Close clears it, so a second Close does nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace DrabeDex
{
    public partial class RegionErrorMessage : UserControl
    {
        private Canvas hostPanel = null;

        public RegionErrorMessage()
        {
            InitializeComponent();
        }

        private void btAceptar_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        public void Show(Canvas hostPanel, string message)
        {
            tbMessage.Text = message;

            if (hostPanel != null)
            {
                // If the control is already on this canvas, only the text changes. A null canvas
                // also updates only the text and leaves the stored canvas as it was.
                if (!hostPanel.Children.Contains(this))
                {
                    this.hostPanel = hostPanel;
                    hostPanel.Children.Add(this);
                }
            }
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            this.Close();
        }

        public void Close()
        {
            if (this.hostPanel != null)
            {
                if (this.hostPanel.Children.Contains(this))
                {
                    this.hostPanel.Children.Remove(this);
                }
            }

            // Cleared even when the control was not found, so Close leaves no link to the old
            // canvas.
            hostPanel = null;
        }
    }
}
