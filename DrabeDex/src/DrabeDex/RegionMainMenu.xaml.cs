/*
 * Code-behind for a main-menu control that gives six menu items the first six entries of
 * MainMenuCommands. It turns a list box selection into a CommandSelected event carrying the chosen
 * Comando. Callers subscribe to CommandSelected and use ClearSelection or SetEnabled to reset or
 * dim the menu.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Runtime.CompilerServices;

namespace DrabeDex
{
    public partial class RegionMainMenu : UserControl, IRegionMainMenu
    {
        private MainMenuCommands commands;
        private ComandoSelectedEventHandler commandSelectedHandler;

        public RegionMainMenu()
        {
            InitializeComponent();

            commands = new MainMenuCommands();
            // item1 to item6 each take the command at positions 0 to 5 of MainMenuCommands.
            item1.DataContext = commands[0];
            item2.DataContext = commands[1];
            item3.DataContext = commands[2];
            item4.DataContext = commands[3];
            item5.DataContext = commands[4];
            item6.DataContext = commands[5];
                
            ListBoxComandos.SelectionChanged += new SelectionChangedEventHandler(ListBoxComandos_SelectionChanged);
        }

        public event ComandoSelectedEventHandler CommandSelected
        {
            // Synchronized locks on this instance, so concurrent subscribe and unsubscribe calls
            // cannot interleave on the delegate field.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                commandSelectedHandler += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                commandSelectedHandler -= value;
            }
        }

        private void ListBoxComandos_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the selection also raises SelectionChanged; this null check makes that call
            // do nothing.
            if (ListBoxComandos.SelectedItem != null)
            {
                Comando comandoActivo = (ListBoxComandos.SelectedItem as ListBoxItem).DataContext as Comando;
                if (comandoActivo != null)
                {
                    commandSelectedHandler(this, new ComandoSelectedEventArgs(comandoActivo));
                }
            }
        }

        public void ClearSelection()
        {
            ListBoxComandos.SelectedItem = null;
        }

        public void SetEnabled(bool enabled)
        {
            this.IsEnabled = enabled;
            this.Opacity = enabled ? 1.0 : 0.17;  
            // Clearing on disable means that after re-enabling, picking the same item again counts
            // as a change and raises CommandSelected.
            if (!enabled)
            {
                this.ClearSelection();
            }
        }
    }
}
