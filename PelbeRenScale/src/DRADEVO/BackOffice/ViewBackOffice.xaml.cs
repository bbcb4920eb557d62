/*
 * The back-office menu screen; pressing an option closes it with the chosen module.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Base;
using PelbeRenScale;

namespace DRADEVO.Modules.BackOffice
{
    public partial class ViewBackOffice : UserControl, IViewBackOffice
    {
        public event ClosedEventHandler OnCerrar;

        public ViewBackOffice()
        {
            InitializeComponent();
        }

        public void Mostrar()
        {
            MainWindow.ShowView(this);
        }

        /// <summary>
        /// Each button names its TypeModule in its Tag.
        /// </summary>
        private void Opcion_Click(object sender, RoutedEventArgs e)
        {
            // Enum.Parse is case-sensitive here, so a Tag that names no TypeModule member throws
            // ArgumentException instead of closing.
            TypeModule modulo = (TypeModule)Enum.Parse(typeof(TypeModule), (string)((Button)sender).Tag);

            this.OnCerrar(this, new ClosedEventArgs(modulo));
        }
    }
}
