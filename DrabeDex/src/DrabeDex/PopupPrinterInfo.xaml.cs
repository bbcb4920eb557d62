/*
 * Shows a printer's name, status and job count, read from its local print queue, or a
 * not-configured or not-found message, and then makes the panel visible. The inner panel's close
 * event collapses the whole control, so Show can be called again to reopen it with fresh values.
 */
using System;
using System.Printing;
using System.Windows;
using System.Windows.Controls;

namespace DrabeDex
{
    /// <summary>
    /// Shows the state of a printer's queue on this machine. The close button hides it.
    /// </summary>
    public partial class PopupPrinterInfo : UserControl
    {
        public PopupPrinterInfo()
        {
            InitializeComponent();
            Panel.OnPanelClosed += (sender, e) => Visibility = Visibility.Collapsed;
        }

        public void Show(string printerName)
        {
            PrintQueue queue = String.IsNullOrEmpty(printerName) ? null : Informes.ServidorImpresion.GetLocalPrintQueue(printerName);

            if (queue == null)
            {
                tbPrinterName.Text = String.IsNullOrEmpty(printerName) ? "Printer is not configured" : printerName;
                tbStatus.Text = String.IsNullOrEmpty(printerName) ? "" : "Printer not found";
                tbJobs.Text = "";
            }
            else
            {
                // Refresh reloads the queue's properties, so the status and job count are current
                // rather than those read when the queue object was made.
                queue.Refresh();
                tbPrinterName.Text = queue.Name;
                // None means no status flag is set and is shown as Ready. Other values print their
                // flag names, with several flags joined by commas.
                tbStatus.Text = "Status: " + (queue.QueueStatus == PrintQueueStatus.None ? "Ready" : queue.QueueStatus.ToString());
                tbJobs.Text = "Jobs: " + queue.NumberOfJobs;
            }

            Panel.Show();
            Visibility = Visibility.Visible;
        }
    }
}
