/*
 * Lets the user pick a printer: Show fills the list with the queue names ServidorImpresion returns
 * and reveals the control, and a selection in that list hides it again and passes the same event
 * arguments on through PrinterSelected.
 */
using Informes;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace DrabeDex
{
    /// <summary>
    /// Lógica de interacción para PopupPrinterSelection.xaml
    /// </summary>
    public partial class PopupPrinterSelection : UserControl
    {
        public PopupPrinterSelection()
        {
            InitializeComponent();
            ListBoxPrinters.ItemSelelected += new ItemSelectedEventHandler(ListBoxPrinters_ItemSelelected);
        }

        public void Show()
        {
            Dictionary<string, System.Printing.PrintQueue> LocalPrintQueues = ServidorImpresion.GetPrintQueues();
            // Only the dictionary keys, the queue names, are bound as list items.
            ListBoxPrinters.ItemsSource = LocalPrintQueues.Keys;
            Panel.Show();
            Visibility = Visibility.Visible;
        }

        private void ListBoxPrinters_ItemSelelected(object sender, ItemSelectedEventArgs e)
        {
            Panel.Hide();
            Visibility = Visibility.Collapsed;
            // Skips raising the event when nothing has subscribed.
            if (PrinterSelected != null)
            {
                PrinterSelected(this, e);
            }
        }

        public event ItemSelectedEventHandler PrinterSelected;


    }
}
