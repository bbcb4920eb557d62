/*
 * A user control that lets the user pick an SQL server from a list. Show starts a server load
 * through the model unless one is already running, and shows a message panel with a spinner while
 * it waits. model_ServersLoaded unsubscribes itself, hides the spinner and binds the model's
 * server list. Picking an item hides the panel and the control, then passes the same event args on
 * to ServerSelected subscribers.
 */
using System;
using System.Windows.Controls;

namespace DrabeDex
{
	/// <summary>
	/// Interaction logic for PopupServerSelection.xaml
	/// </summary>
	public partial class PopupServerSelection : UserControl
	{
        private ModelServidoresSQL model;
		
		#region Builders 
		
            public PopupServerSelection()
		    {
			    this.InitializeComponent();
			
				this.model = new ModelServidoresSQL();

                this.ListBoxServers.ItemSelelected += new ItemSelectedEventHandler(ListBoxServers_ItemSelelected);
		    }
			
		#endregion
		
        #region Methods

            public void Show()
            {
                if (this.model.State != ModelServidoresSQL.LoadingState.Loading)
                {
                    this.PanelMessage.Visibility = System.Windows.Visibility.Visible;
                    this.spinProgress.IsActive = true;

                    // The handler is added once per started load and removed when it fires. A Show
                    // call made while a load is still running skips this block, so handlers do not
                    // stack up.
                    this.model.ServersLoaded += new EventHandler(model_ServersLoaded);

                    this.ListBoxServers.ItemsSource = null;
                    this.model.LoadServidoresSQL();
                }

                this.Panel.Show();
                this.Visibility = System.Windows.Visibility.Visible;
            }

        #endregion

        #region Handlers

            void model_ServersLoaded(object sender, EventArgs e)
            {
                // Removing with a new delegate instance works because delegates compare equal by
                // target and method.
                this.model.ServersLoaded -= new EventHandler(model_ServersLoaded);

                this.PanelMessage.Visibility = System.Windows.Visibility.Collapsed;
                this.spinProgress.IsActive = false;
                this.ListBoxServers.ItemsSource = model.ServidoresSQL;
            }

            void ListBoxServers_ItemSelelected(object sender, ItemSelectedEventArgs e)
            {
                Panel.Hide();
                this.Visibility = System.Windows.Visibility.Collapsed;

                if (this.serverSelected != null)
                    this.serverSelected(this, e);
            }

            /// <summary>
            /// Backing delegate for ServerSelected. It is null until someone subscribes, so the
            /// raise site checks for null first.
            /// </summary>
            ItemSelectedEventHandler serverSelected;
            public event ItemSelectedEventHandler ServerSelected
            {
                add
                {
                    this.serverSelected += value;
                }
                remove
                {
                    this.serverSelected -= value;
                }
            } 

        #endregion
    }
}
