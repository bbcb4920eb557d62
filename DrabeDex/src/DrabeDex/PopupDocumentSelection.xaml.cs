/*
 * Shows a list of documents in a popup panel and reports the user's pick through DocumentSelected.
 * The panel hides after any selection, whether or not the picked item is a Document.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace DrabeDex
{
    public partial class PopupDocumentSelection : UserControl
    {
        public event EventHandler<DocumentSelectedEventArgs> DocumentSelected;

        public PopupDocumentSelection()
        {
            InitializeComponent();

            // Wired once in the constructor, so every later Show call reuses this handler.
            ListBoxDocuments.ItemSelelected += new ItemSelectedEventHandler(ListBoxDocuments_ItemSelelected);
        }

        public void Show(List<Document> documents)
        {
            Panel.Show();

            this.Visibility = Visibility.Visible;

            this.ListBoxDocuments.ItemsSource = documents;
        }

        void ListBoxDocuments_ItemSelelected(object sender, ItemSelectedEventArgs e)
        {
            // Items that are not a Document give null here and raise no event.
            Document document = e.Value as Document;

            if (document != null)
            {
                // With no subscribers nothing is raised.
                if (this.DocumentSelected != null)
                    this.DocumentSelected(this, new DocumentSelectedEventArgs(document));
            }

            Panel.Hide();
        }
    }
}
