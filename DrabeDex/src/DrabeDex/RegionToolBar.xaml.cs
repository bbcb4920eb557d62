/*
 * Hosts two toolbars, one bound to a ToolBarCommands collection and one to a DeviceCommands
 * collection, and re-raises a selection from either as this control's single ComandoSelected
 * event. Two boolean properties push their state onto the IsSelected flag of the K and
 * numeric-tare items in the first collection.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace DrabeDex
{
    /// <summary>
    /// Lógica de interacción para RegionToolBar.xaml
    /// </summary>
	public partial class RegionToolBar : UserControl, IRegionToolBar
	{
		private ToolBarCommands commands;
		private DeviceCommands deviceCommands;

		private bool isKCommandOn;
		private bool isNumericTareCommandOn;

        public IMainController Controller
        {
            // Yields null when the DataContext is unset or does not implement IMainController.
            get{ return this.DataContext as IMainController; }
        }			

		public RegionToolBar()
		{
			this.InitializeComponent();

			this.commands = new ToolBarCommands();
			this.deviceCommands = new DeviceCommands();


			this.toolBar.ItemsSource = this.commands;
			this.toolBar.ComandoSelected += new ComandoSelectedEventHandler(this.toolBar_ComandoSelected);


			this.devicesToolBar.ItemsSource = this.deviceCommands;
			this.devicesToolBar.ComandoSelected += new ComandoSelectedEventHandler(this.devicesToolBar_ComandoSelected);
		}

		private void toolBar_ComandoSelected(object sender, ComandoSelectedEventArgs e)
		{
			// With no subscribers the selection is dropped; otherwise the command is forwarded
			// with this control as sender, so listeners cannot tell which toolbar it came from.
			if (this.ComandoSelected != null)
			{
				this.ComandoSelected(this, new ComandoSelectedEventArgs(e.Comando));
			}
		}

		private void devicesToolBar_ComandoSelected(object sender, ComandoSelectedEventArgs e)
		{
			if (this.ComandoSelected != null)
			{
				this.ComandoSelected(this, new ComandoSelectedEventArgs(e.Comando));
			}
		}

        public event EventHandler<ComandoSelectedEventArgs> ComandoSelected;

		public bool IsKCommandOn
		{
			get { return this.isKCommandOn; }
			set
			{
				// The command item is only updated when the value actually changes, so assigning
				// the current value does nothing.
				if (this.isKCommandOn != value)
				{
					this.isKCommandOn = value;
					this.Commands.GetCommand(ToolBarCommands.CMD_K).IsSelected = value;
				}
			}
		}

		public bool IsNumericTareCommandOn
		{
			get { return this.isNumericTareCommandOn; }
			set
			{
				if (this.isNumericTareCommandOn != value)
				{
					this.isNumericTareCommandOn = value;
					this.Commands.GetCommand(ToolBarCommands.CMD_TNUMERICA).IsSelected = value;
				}
			}
		}

		public ToolBarCommands Commands
		{
			get { return this.commands; }
		}
	}
}
