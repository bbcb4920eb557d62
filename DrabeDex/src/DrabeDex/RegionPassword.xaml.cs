/*
 * Drives a two-step unlock prompt: the user enters a password, then a key, and each accepted entry
 * is raised through OnPasswordNotification with the step it answers. Results come back through
 * HandlePasswordResult and HandleKeyResult, which move Estado forward, into OnError with a
 * three-second countdown, or into a message popup. The Estado setter resets boxes, buttons and
 * panels for each waiting state, and the Text setter writes into whichever box the current state
 * owns. Keyboard input and the buttons both end in the same accept methods.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using EPELSA;


namespace DrabeDex
{
    /// <summary>
    /// Interaction logic for RegionPassword.xaml
    /// </summary>
    public partial class RegionPassword : UserControl,IRegionPassword
    {
        #region campos

        /// <summary>
        /// Mirrors the active box's content; the Estado setter clears this field directly rather
        /// than through the Text setter.
        /// </summary>
        string text;
        /// <summary>
        /// ShowWaitingMessage sets this to 3 before every timer start, so the countdown always
        /// begins from 3.
        /// </summary>
        int secondsRemaining = 20;
        bool isRegionVisible;
        /// <summary>
        /// Starts as None, the enum's first member, until the region is first shown.
        /// </summary>
        EstadoEntradaPassword estado;
        DispatcherTimer timer;

        /// Notificación de password

        EventHandler<PasswordNotificationEventArgs> passwordNotificationHandler;

        #endregion

        public RegionPassword()
        {

            InitializeComponent();

            //Inicializamos el control temporizador
            timer = new DispatcherTimer();
            // One-second ticks drive the countdown in timer_Tick; the timer is only started by
            // ShowWaitingMessage.
            timer.Interval = new TimeSpan(0, 0, 1);
            timer.Tick += new EventHandler(timer_Tick);

            //Eventos de botones

            btCancel.Click += new RoutedEventHandler(btCancel_Click);
            // The buttons call the same accept methods as the Intro key, so the empty-text check
            // applies to both.
            BotPassword.Click += (sender, e) => AcceptPassword();
            BotKey.Click += (sender, e) => AcceptKey();
        }


        #region propiedades publicas

        /// <summary>
        /// Acts only on a change. Showing sets Estado to WaitingPassword, but if Estado already
        /// holds that value the setter skips its reset, so earlier text stays. Hiding uses Hidden,
        /// which keeps the control's layout space, and leaves the timer and Estado as they are.
        /// </summary>
        public bool IsRegionVisible
        {
            get { return isRegionVisible; }
            set
            {
                if (isRegionVisible != value)
                {
                    isRegionVisible = value;

                    if (isRegionVisible)
                    {
                        Estado = EstadoEntradaPassword.WaitingPassword;

                        Visibility = Visibility.Visible;
                    }
                    else
                        Visibility = Visibility.Hidden;
                    
                }
            }
        }

        public EstadoEntradaPassword Estado
        {
            get { return estado; }
            set
            {
                if (estado != value)
                {
                    estado = value;

                    // Only the two waiting states change the UI; OnError, UnLocked and any other
                    // value just store the state.
                    switch (estado) 
                    { 
                        case EstadoEntradaPassword.WaitingPassword:
                            // This stops the countdown, since timer_Tick enters this branch when
                            // it reaches zero.
                            if (timer.IsEnabled)
                                timer.Stop();

                            spinProgress.IsActive  = false;

                            PanelMessage.Visibility = Visibility.Hidden;
                            PanelKey.Visibility = Visibility.Hidden;
                            tbPassword.Text = "";
                            tbKey.Text = "";

                            text = "";

                            BotPassword.Visibility = Visibility.Visible;

                            break;

                        // Swaps the password button for the key button and shows the key panel;
                        // the password box is left as it was.
                        case EstadoEntradaPassword.WaitingKey:

                            tbKey.Text = "";
                            text = "";

                            BotPassword.Visibility = Visibility.Hidden;
                            BotKey.Visibility = Visibility.Visible;

                            PanelKey.Visibility = Visibility.Visible;
                            break;
                    }
                }
            }
        }

        public string Text
        {
            get { return text; }
            set
            {
                if (text != value)
                {
                    text = value;

                    // In any other state, such as OnError, only the field changes and no box is
                    // updated.
                    switch (estado)
                    {
                        case EstadoEntradaPassword.WaitingPassword:
                            tbPassword.Text = text;
                            break;

                        case EstadoEntradaPassword.WaitingKey:
                            tbKey.Text = text;
                            break;
                    }
                }
            }
        }

        #endregion

        #region propiedades privadas

        /// <summary>
        /// Null when DataContext does not implement IMainController; the popup branches below
        /// require it to be set.
        /// </summary>
        IMainController Controller { get { return this.DataContext as IMainController; } }
        #endregion

        #region implementacion de IRegionPassword

        public void HandleKeyboardInput(KeyboardInputEventArgs args)
        {
            // While OnError, only Clear gets through; everything else, Intro included, is dropped
            // until Estado leaves OnError.
            if (Estado == EstadoEntradaPassword.OnError &&
                args.InputType != KeyboardInputType.Clear)
                return;

            // Input types other than Clear, TextChanged and Intro fall through unhandled.
            switch (args.InputType)
            {
                case KeyboardInputType.Clear:
                    Text = "";
                    break;

                case KeyboardInputType.TextChanged:
                    Text = args.Text;
                    break;

                case KeyboardInputType.Intro:
                    switch (Estado)
                    {
                        case EstadoEntradaPassword.WaitingPassword:
                            AcceptPassword();
                            break;

                        case EstadoEntradaPassword.WaitingKey:
                            AcceptKey();
                            break;
                    }
                    break;
            }
        }


        /// <summary>
        /// On success the returned RandomKey is shown in tbKeyCode and the prompt moves to the key
        /// step.
        /// </summary>
        public void HandlePasswordResult(PasswordResult result)
        {

            if (result.Ok)
            {
                tbKeyCode.Text = result.RandomKey;
                Estado = EstadoEntradaPassword.WaitingKey;
            }
            else
            {
                // OnError is set before Text is cleared, so the clear changes only the field and
                // writes to no box.
                Estado = EstadoEntradaPassword.OnError;
                Text = "";

                TypeScaleError err = result.Error;

                switch (err)
                {
                   
                    case  TypeScaleError.ErrorPasswordNoCoincidente:
                        // Starts the 3-second wait; when it ends, the region returns to
                        // WaitingPassword.
                        ShowWaitingMessage("Invalid password. Please wait for");
                        break;

                    // Other errors show ErrorMessage in a popup and start no countdown, so nothing
                    // in this class leaves OnError except a new assignment to Estado or
                    // IsRegionVisible.
                    default:

                        Controller.ShowMessagePopup(result.ErrorMessage);
                        break;
                }
                    
           }
        }



        /// <summary>
        /// Success unlocks and notifies listeners with empty text. Failure follows the same pattern
        /// as HandlePasswordResult, but the countdown case is ErrorPasswordNoCalibracion, and its
        /// reset goes to WaitingPassword, so the user starts again from the password step.
        /// </summary>
        public void HandleKeyResult(PasswordResult result)
        {

            if (result.Ok)
            {
                Estado = EstadoEntradaPassword.UnLocked;
                SendPasswordNotification("", EstadoEntradaPassword.UnLocked);
            }
            else
            {
                Estado = EstadoEntradaPassword.OnError;
                Text = "";

                TypeScaleError err = result.Error;

                switch (err)
                {

                    case TypeScaleError.ErrorPasswordNoCalibracion:
                        ShowWaitingMessage("Invalid password. Please wait for");
                        break;

                    default:

                        Controller.ShowMessagePopup(result.ErrorMessage);
                        break;
                }   
            }
            
        }


        #endregion

        #region metodos privados
        /// <summary>
        /// Hides both accept buttons so nothing can be sent during the wait, and starts at 3.
        /// Trace: ticks show 2, 1, 0, and at 0 timer_Tick sets WaitingPassword, whose branch stops
        /// the timer and hides this panel.
        /// </summary>
        void ShowWaitingMessage(string message)
        {

            PanelMessage.Visibility = Visibility.Visible;
            BotPassword.Visibility = Visibility.Hidden;
            BotKey.Visibility = Visibility.Hidden;
            tbErrorMessage.Text = message;
            tbSeconds.Text = "3";
            spinProgress.IsActive = true;

            secondsRemaining = 3;
            timer.Start();
        }
        #endregion

        #region manejo eventos

        void timer_Tick(object sender, EventArgs e)
        {
            secondsRemaining -= 1;
            tbSeconds.Text = secondsRemaining.ToString();

            // Reaching zero changes Estado away from OnError, so the setter runs and stops the
            // timer.
            if (secondsRemaining == 0)
            {
                Estado = EstadoEntradaPassword.WaitingPassword;
            }
        }

     

        /// <summary>
        /// Sends the typed text tagged WaitingPassword so listeners know which step it answers;
        /// Estado is not changed here and waits for HandlePasswordResult. Null or empty text sends
        /// nothing.
        /// </summary>
        void AcceptPassword()
        {
            if (!String.IsNullOrEmpty(Text))
            {
                SendPasswordNotification(Text, EstadoEntradaPassword.WaitingPassword);
            }
        }

        /// <summary>
        /// Same as AcceptPassword but tagged WaitingKey; the outcome comes back through
        /// HandleKeyResult.
        /// </summary>
        void AcceptKey()
        {
            if (!String.IsNullOrEmpty(Text))
            {
                SendPasswordNotification(Text, EstadoEntradaPassword.WaitingKey);
            }
        }


        /// <summary>
        /// Sends Canceled with empty text; the region's own state and boxes are left unchanged.
        /// </summary>
        void btCancel_Click(object sender, RoutedEventArgs e)
        {
            SendPasswordNotification("", EstadoEntradaPassword.Canceled);
        }

        #endregion

        #region implementacion IRegionPassword

        /// <summary>
        /// The parameters shadow the fields of the same names, so the arguments are what is sent.
        /// Nothing is raised when no handler is attached.
        /// </summary>
        void SendPasswordNotification(string text, EstadoEntradaPassword estado)
        {
            if (passwordNotificationHandler != null) passwordNotificationHandler(this, new PasswordNotificationEventArgs(estado, text));
        }

        /// <summary>
        /// Synchronized accessors lock on the instance while handlers are added or removed.
        /// </summary>
        public event EventHandler<PasswordNotificationEventArgs> OnPasswordNotification
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { passwordNotificationHandler += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { passwordNotificationHandler -= value; }
        }

        #endregion
    }
}
