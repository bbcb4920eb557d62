/*
 * Sales screen: Mostrar sets whether the menu panel starts open and shows the view, and the Menu
 * button toggles the panel. Each option button closes the screen through OnCerrar, naming the
 * chosen MotivoCierreVenta, and ControllerVenta passes it on as its result.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Base;
using PelbeRenScale;

namespace DRADEVO.Modules.Venta
{
    public partial class ViewVenta : UserControl, IViewVenta
    {
        public event ClosedEventHandler OnCerrar;

        public ViewVenta()
        {
            InitializeComponent();
        }

        public void Mostrar(bool mostrarMenu)
        {
            this.PanelMenu.Visibility = mostrarMenu ? Visibility.Visible : Visibility.Collapsed;
            MainWindow.ShowView(this);
        }

        private void Menu_Click(object sender, RoutedEventArgs e)
        {
            // Clicking it once opens a collapsed panel; clicking it again collapses it.
            this.PanelMenu.Visibility = (this.PanelMenu.Visibility == Visibility.Visible) ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Each menu button names its MotivoCierreVenta in its Tag.
        /// </summary>
        private void Opcion_Click(object sender, RoutedEventArgs e)
        {
            // The Tag must be a string that matches an enum name exactly, since the parse is
            // case-sensitive. For example, "MostrarArqueo" gives MotivoCierreVenta.MostrarArqueo;
            // any other text makes Enum.Parse throw.
            MotivoCierreVenta motivo = (MotivoCierreVenta)Enum.Parse(typeof(MotivoCierreVenta), (string)((Button)sender).Tag);

            this.OnCerrar(this, new ClosedEventArgs(motivo));
        }
    }
}
