/*
 * Shows a Document in a list of lines. Setting Document makes it the control's DataContext, so the
 * XAML bindings display it. Each selection in ListBoxLineas is passed on as OnLineSelected with
 * the same event arguments. Callers can also clear the selection or scroll a given item into view.
 */
using System;
using DrabeDex;
using System.Windows;
using System.Windows.Controls;

namespace DrabeDex
{
    public partial class DocumentViewer : UserControl
    {
        public DocumentViewer()
        {
            InitializeComponent();
            this.ListBoxLineas.ItemSelelected += new ItemSelectedEventHandler(ListBoxLineas_ItemSelelected);
        }

        void ListBoxLineas_ItemSelelected(object sender, ItemSelectedEventArgs e)
        {
            // If OnLineSelected has no subscribers, the selection is simply dropped.
            if (OnLineSelected != null)
            {
                OnLineSelected(this, e);
            }

        }

        Document document;

        public Document Document
        {
            get 
            {
                return document;
            }

            set 
            {
                document = value;
                this.DataContext = document;
            } 
        }

        public event EventHandler<ItemSelectedEventArgs> OnLineSelected;


        public void UnSellectAll()
        {
            this.ListBoxLineas.SelectedItem = null;
        }

        public void ScrollIntoView(object value)
        {
            this.ListBoxLineas.ScrollIntoView(value);
        }
    }
}
