/*
 * Runs the automatic-deletes page. It deletes the grand total through Scale.RemoveGrandTotal and
 * shows an OK or error image for the result. It also edits MaxMonthsTransactions through a
 * checkbox and a bound months box, where 0 means transaction deletion is turned off. Initialize
 * loads the value from Controller.Configuration and derives the checkbox state from it.
 * RegionConfiguration copies the value back into the configuration on save. RootCanvas binds to
 * this control, while Controller comes from the inherited DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using System.Windows.Threading;
using System.Threading;
using EPELSA;


namespace DrabeDex
{
    /// <summary>
    /// Interaction logic for RegionRemoveGrandTotal.xaml
    /// </summary>
    public partial class RegionRemoveGrandTotal : UserControl, IRegionRemoveGrandTotal, IRegion, INotifyPropertyChanged
    {
        public RegionRemoveGrandTotal()
        {
            this.InitializeComponent();

            RootCanvas.DataContext = this;

            btDeleteGrandTotal.Click += new RoutedEventHandler(btDeleteGrandTotal_Click);
            chkRemoveTransactions.Click += new RoutedEventHandler(chkRemoveTransactions_Click);

            // Labels are fetched by key from EPELSA.Strings once, at construction.
            btDeleteGrandTotal.Content = EPELSA.Strings.Get("sDeleteGrandTotal");
            chkRemoveTransactions.Content = EPELSA.Strings.Get("sDeleteTransactionsOlderThan");
            tbMonths.Text = EPELSA.Strings.Get("sMonths");
        }

        #region IRegionRemoveGrandTotal Members

        public IMainController Controller
        {
            get { return DataContext as IMainController; }
        }

        private bool isRegionVisible;

        public bool IsRegionVisible
        {
            get { return isRegionVisible; }
            set
            {
                if (isRegionVisible != value)
                {
                    isRegionVisible = value;
                    Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        private int maxMonthsTransactions;

        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even for an unchanged value.
        /// </summary>
        public int MaxMonthsTransactions
        {
            get { return maxMonthsTransactions; }
            set
            {
                maxMonthsTransactions = value;
                SendPropertyChanged("MaxMonthsTransactions");
            }
        }

        #endregion

        /// <summary>
        /// Explicit IRegion implementation that forwards to FrameworkElement.DataContext.
        /// </summary>
        object IRegion.DataContext
        {
            get { return this.DataContext; }
            set { this.DataContext = value; }
        }

        public void Initialize()
        {
            // The region starts hidden; RegionConfiguration then makes it visible through its
            // Show* methods.
            IsRegionVisible = false;

            btDeleteGrandTotal.IsEnabled = true;

            MaxMonthsTransactions = Controller.Configuration.MaxMonthsTransactions;

            // A stored value of 0 unchecks the box, and any positive value, such as 6, checks it.
            chkRemoveTransactions.IsChecked = MaxMonthsTransactions > 0;

            ImageDeleteGrandTotalOK.Visibility = Visibility.Collapsed;
            ImageErrorDeleteGrandTotal.Visibility = Visibility.Collapsed;
        }

        void btDeleteGrandTotal_Click(object sender, RoutedEventArgs e)
        {
            // Both images are cleared first so that only the result of this attempt is shown.
            ImageDeleteGrandTotalOK.Visibility = Visibility.Collapsed;
            ImageErrorDeleteGrandTotal.Visibility = Visibility.Collapsed;

            ResultFunction result = Controller.Scale.RemoveGrandTotal();

            if (result.Ok)
            {
                ImageDeleteGrandTotalOK.Visibility = Visibility.Visible;
            }
            else
            {
                ImageErrorDeleteGrandTotal.Visibility = Visibility.Visible;
                Controller.ShowMessagePopup(result.ErrorMessage);
            }
        }

        void chkRemoveTransactions_Click(object sender, RoutedEventArgs e)
        {
            // Checking the box from 0 sets the value to 3 and then focuses the months box.
            // Unchecking it sets the value to 0, whatever it was before, for example 6 becomes 0.
            if (MaxMonthsTransactions == 0)
                MaxMonthsTransactions = 3;

            if (chkRemoveTransactions.IsChecked.Value)
                this.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new ThreadStart(() =>
            {
                // The focus is queued at ApplicationIdle so it runs after the click has been
                // processed.
                Keyboard.Focus(tBoxMonthsTransactions);
            }));
            else
                MaxMonthsTransactions = 0;
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void SendPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
