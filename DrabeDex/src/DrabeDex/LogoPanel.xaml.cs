/*
 * Shows this control above everything else on a host canvas and removes it again; with no host
 * both calls do nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DrabeDex
{
    /// <summary>
    /// Interaction logic for LogoPanel.xaml
    /// </summary>
    public partial class LogoPanel : UserControl,ILogoPanel
    {
        #region campos
        
        Canvas hostPanel;
        
        #endregion

        public LogoPanel(Canvas host)
        {
            InitializeComponent();

            hostPanel = host;
        }

        #region implementacion ILogoPanel

        public void Show()
        {
            if (hostPanel != null)
            {
                // The check keeps repeated Show calls from adding the control twice, which WPF
                // rejects for an element that already has a parent.
                if (!hostPanel.Children.Contains(this))
                {
                    // Int32.MaxValue puts the control above every sibling on the canvas.
                    Panel.SetZIndex(this, Int32.MaxValue);
                    hostPanel.Children.Add(this);
                }

            }
        }


        public void Hide()
        {
            if (hostPanel != null && hostPanel.Children.Contains(this))
            {
                hostPanel.Children.Remove(this);
            }


        }

        #endregion
    }
}
