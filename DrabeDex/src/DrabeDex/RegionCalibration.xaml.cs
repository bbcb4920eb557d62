/*
 * Runs the two-step scale calibration page: a zero adjustment followed by calibration with a known
 * weight. A successful CalibrateZero makes the weight section visible through
 * VisibilityCalibracion and focuses the weight box. The weight can then be submitted with the
 * Calibrate button or the box's OnExitPorTeclado event. It must be a multiple of 500 that is at
 * least 500 before Scale.CalibrateWeight is called. The status flags raise PropertyChanged for
 * bindings under root. RegionConfiguration reads IsCalibrationOk when saving, and Initialize
 * resets everything each time the configuration screen opens.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using EPELSA;
using System.Windows.Threading;
using System.Threading;

namespace DrabeDex
{
	/// <summary>
	/// Interaction logic for RegionCalibration.xaml
	/// </summary>
	public partial class RegionCalibration : UserControl, IRegionCalibration, INotifyPropertyChanged
	{
		public RegionCalibration()
		{
			this.InitializeComponent();

            // Only root gets this control as its DataContext, so bindings under root see these
            // properties. The control's own DataContext stays the inherited controller that
            // Controller casts.
            root.DataContext=this;

            btZeroAdjustment.Click += new RoutedEventHandler(btZeroAdjustment_Click);
            btCalibrate.Click += new RoutedEventHandler(btCalibrate_Click);
            weightTextBox.OnExitPorTeclado+=new EventHandler<TeclaPulsadaEventArgs>(weightTextBox_OnExitPorTeclado);
        }

        public void Initialize()
        {
            // Collapsing the weight section means the zero adjustment must succeed again before a
            // weight can be calibrated. Unlike the flag setters, the VisibilityCalibracion setter
            // raises PropertyChanged even when the value is unchanged.
            VisibilityCalibracion = System.Windows.Visibility.Collapsed;
            IsCalibrationOk = false;
            IsCalibrationError = false;
            IsZeroAdjustmentError = false;
        }

        #region Events

        void weightTextBox_OnExitPorTeclado(object sender, TeclaPulsadaEventArgs e)
        {
            // Reuses the button handler, which ignores both sender and the null event args.
            btCalibrate_Click(this, null);
        }
        #endregion Events

        #region IRegionCalibration Members

        private bool isRegionVisible;

        public IMainController Controller
        {
            get { return DataContext as IMainController; }
        }

        private Visibility visibilityCalibracion;
        
        public Visibility VisibilityCalibracion
        {
            get { return visibilityCalibracion; }
            set
            {
                visibilityCalibracion = value;
                SendPropertyChanged("VisibilityCalibracion");
            }
        }

        /// <summary>
        /// Raises no PropertyChanged and instead sets the control's own Visibility directly, only
        /// when the value actually changes.
        /// </summary>
        public bool IsRegionVisible
        {
            get { return isRegionVisible; }
            set
            {
                if (isRegionVisible != value)
                {
                    isRegionVisible = value;

                    this.Visibility = isRegionVisible ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        private bool isCalibrationOk;

        public bool IsCalibrationOk
        {
            get { return isCalibrationOk; }
            set
            {
                if (isCalibrationOk != value)
                {
                    isCalibrationOk = value;
                    SendPropertyChanged("IsCalibrationOk");
                }
            }
        }


        private bool isCalibrationError;

        public bool IsCalibrationError
        {
            get { return isCalibrationError; }
            set
            {
                if (isCalibrationError != value)
                {
                    isCalibrationError = value;
                    SendPropertyChanged("IsCalibrationError");
                }
            }
        }



        private bool isZeroAdjustmentError;

        public bool IsZeroAdjustmentError
        {
            get { return isZeroAdjustmentError; }
            set
            {
                if (isZeroAdjustmentError != value)
                {
                    isZeroAdjustmentError = value;
                    SendPropertyChanged("IsZeroAdjustmentError");
                }
            }
        }

        #endregion

        /// <summary>
        /// On failure the weight section's visibility is left untouched, so it stays visible if an
        /// earlier zero adjustment succeeded.
        /// </summary>
        void btZeroAdjustment_Click(object sender, RoutedEventArgs e)
        {
            ResultFunction result = Controller.Scale.CalibrateZero();

            if (result.Ok)
            {
                VisibilityCalibracion = Visibility.Visible;
                FocusTextBox();
                IsZeroAdjustmentError = false;
            }
            else
            {
                Controller.ShowMessagePopup(result.ErrorMessage);
                IsZeroAdjustmentError = true;
            }
        }

        void btCalibrate_Click(object sender, RoutedEventArgs e)
        {
            int weight=0;

            // Empty text leaves weight at 0, and so does unparsable text through the catch; both
            // fail the check below.
            if (!string.IsNullOrEmpty(weightTextBox.Text))
            {
                try
                {
                    weight = Convert.ToInt32(weightTextBox.Text);
                }
                catch
                {
                    weight = 0;
                }
            }

            // Traced through the check: 1500 passes; 750 fails because 750 % 500 is 250; 0 and any
            // negative value fail the < 500 test.
            if (weight<500 || (weight%500)!=0) 
            {
                Controller.ShowMessagePopup("Weight must be multiple of 500 g");

                IsCalibrationOk = false;
                IsCalibrationError = true;
            }
            else
            {
                // Runs only for a valid weight. On failure the message below is fixed text rather
                // than the result's ErrorMessage.
                ResultFunction result = Controller.Scale.CalibrateWeight(weight);

                if (result.Ok)
                {
                    IsCalibrationOk = true;
                    IsCalibrationError = false;
                }
                else
                {
                    IsCalibrationOk = false;
                    IsCalibrationError = true;

                    Controller.ShowMessagePopup("Error in calibration");
                }
            }
            // Refocuses after every outcome so the selected text can be overwritten with the next
            // value.
            FocusTextBox();
        }

        private void FocusTextBox()
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new ThreadStart(() =>
            {
                Keyboard.Focus(weightTextBox);

                weightTextBox.SelectionStart = 0;
                weightTextBox.SelectionLength = weightTextBox.Text.Length;
            }));
        }


        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void SendPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }



        #endregion
    }
}
