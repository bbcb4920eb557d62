using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DrabeDex
{
    /// <summary>
    /// List of the popups and viewers. Each click on an item raises ItemSelelected, also when the
    /// item was already selected.
    /// </summary>
    public class ListBoxViewer : ListBox
    {
        public event ItemSelectedEventHandler ItemSelelected;

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonUp(e);

            DependencyObject container = ContainerFromElement(this, e.OriginalSource as DependencyObject);
            if (container != null && ItemSelelected != null)
            {
                object item = ItemContainerGenerator.ItemFromContainer(container);
                ItemSelelected(this, new ItemSelectedEventArgs(item, e.GetPosition(this), Name));
            }
        }
    }
}
