/*
 * Lets the user enter a numeric tare and apply it to the scale, or clear the current tare. Show
 * empties the text box and focuses it. The OK button and the text box's OnExitPorTeclado event
 * both run SetNumericTare. That method parses the text and calls Controller.Scale.Tare, then hides
 * the popup on success or shows the error and refocuses the box. Controller is read from
 * DataContext, so DataContext must be a MainController before any of these handlers run.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using EPELSA;
using System.Windows.Threading;
using System.Threading;

namespace DrabeDex
{
    /// <summary>
    /// Interaction logic for PopupNumericTare.xaml
    /// </summary>
    public partial class PopupNumericTare : UserControl
    {
        public PopupNumericTare()
        {
            InitializeComponent();
            tboxTare.OnExitPorTeclado += new EventHandler<TeclaPulsadaEventArgs>(tboxTare_OnExitPorTeclado);
            btOk.Click += new RoutedEventHandler(btOk_Click);
        }

        #region Events and Properties

        /// <summary>
        /// Uses an `as` cast, so this is null when DataContext is not a MainController, and
        /// SetNumericTare and ClearNumericTare would then throw NullReferenceException.
        /// </summary>
        public MainController Controller
        {
            get { return DataContext as MainController; }
        }

        /// <summary>
        /// Hides UIElement.IsVisible with `new` and reports the inner Panel's visibility. Callers
        /// holding a UIElement or UserControl reference still get the base property.
        /// </summary>
        public new bool IsVisible 
        {
            get { return Panel.IsVisible; }
        }

        #endregion Events and Properties

        #region Methods

        /// <summary>
        /// Convert.ToInt32 throws on empty, non-numeric or out-of-range text, and the catch turns
        /// every such case into 0. For example, "abc" and "99999999999" both give 0.
        /// </summary>
        private int GetValue()
        {
            int i;

            try
            {
                i=Convert.ToInt32(tboxTare.Text);
            }
            catch
            {
                i = 0;
            }

            return i;
        }

        private void SetNumericTare(bool isfixed)
        {
            int value = GetValue();

            // A zero from the parse, whether typed or from invalid text, never reaches the scale
            // and goes to the message branch.
            if(value!=0)
            {
                // Both handlers pass true for isfixed, so in every shown call the second argument
                // is false.
                TareResult ret = Controller.Scale.Tare(value, !isfixed);

                if (ret.Ok)
                {
                    Hide();
                }
                else
                {
                    Controller.ShowMessagePopup(ret.ErrorMessage);
                    // Refocusing selects the whole text so the next keystroke replaces the
                    // rejected value.
                    FocusTextBox();
                }
            }
            else
            {
                Controller.ShowMessagePopup("Tare must be multiple of step");
                FocusTextBox();
            }
        }

        #endregion Methods

        #region Events

        void tboxTare_OnExitPorTeclado(object sender, TeclaPulsadaEventArgs e)
        {
            SetNumericTare(true);
        }

        void btOk_Click(object sender, RoutedEventArgs e)
        {
            SetNumericTare(true);
        }

        #endregion Events

        #region Public methods

        public void Show()
        {
            Panel.Visibility = Visibility.Visible;

            tboxTare.Text = "";
            FocusTextBox();
        }

        public void Hide()
        {
            Panel.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Errors are reported, but the popup's visibility is left unchanged in both outcomes.
        /// </summary>
        public void ClearNumericTare()
        {
            TareResult ret = Controller.Scale.RemoveTare(true);

            if (!ret.Ok)
                Controller.ShowMessagePopup(ret.ErrorMessage);
        }

        private void FocusTextBox()
        {
            // The focus and selection are queued at SystemIdle so they run after pending
            // dispatcher work, such as the panel becoming visible, rather than immediately.
            Dispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new ThreadStart(() =>
            {
                Keyboard.Focus(tboxTare);

                tboxTare.SelectionStart = 0;
                tboxTare.SelectionLength = tboxTare.Text.Length;
            }));
        }

        #endregion Public methods
    }
}
