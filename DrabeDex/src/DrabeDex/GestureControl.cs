/*
 * Turns raw press, move and release positions into Move, Stop and Close gestures raised through
 * OnGestureCaptured. The host calls MouseDown, then any number of MouseMove calls, then MouseUp;
 * moves and releases without an active press are ignored. MouseMove reports each small step as a
 * Move with speed 0. MouseUp classifies the whole stroke: a quick flick becomes a Move carrying
 * the total displacement and a consecutive-flick counter, a quick, nearly straight swipe also
 * becomes a Close, and a tap released before movement becomes a Stop. A DispatcherTimer armed on
 * each press emits Stop if the pointer has not left the dead zone within 150 ms, ticking on the
 * dispatcher of the thread that built the object.
 */
#region RequiredNamespaces

using System;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
#endregion

namespace DrabeDex
{ 
	public class GestureControl 
	{
        /// <summary>
        /// None marks that no fast flick is remembered for that axis, so the next one starts the
        /// counter at 1.
        /// </summary>
        private enum Directions { None = 0, Up, Down, Left, Right };

        /// <summary>
        /// Stop is sent with zero displacement; Move and Close carry displacement only on the axes
        /// they apply to.
        /// </summary>
        public enum GestureType { Stop = 0, Move, Close };


        /// <summary>
        /// Minimum total displacement on an axis, in position units, for a release to count as a
        /// fast flick on that axis.
        /// </summary>
        private const double MIN_ESPACIO_FAST_SCROLL = 20;
        /// <summary>
        /// A flick must end within this many milliseconds of the first movement.
        /// </summary>
        private const double MAX_TIEMPO_FAST_SCROLL = 450;
        /// <summary>
        /// A press more than this many milliseconds after the previous release resets the
        /// consecutive-flick counter.
        /// </summary>
        private const double MAX_TIEMPO_FAST_SCROLL_CONSECUTIVO = 1000;
        /// <summary>
        /// Delay before the stop timer fires if the pointer stays inside the dead zone.
        /// </summary>
        private const double TIEMPO_STOP_GESTURE = 150;
        /// <summary>
        /// The dominant axis must move more than this for a Close.
        /// </summary>
        private const double MIN_ESPACIO_CLOSE_GESTURE = 30;
        /// <summary>
        /// A Close requires release within this many milliseconds of the first movement.
        /// </summary>
        private const double MAX_TIEMPO_CLOSE_GESTURE = 350;

        /// <summary>
        /// Dead zone: the pointer must get farther than this from the press point on an axis before
        /// that axis counts as moved.
        /// </summary>
        private const double ERROR_MOVIMIENTO_HORIZONTAL = 12;
        private const double ERROR_MOVIMIENTO_VERTICAL = 12;

        /// <summary>
        /// startPos is the press point used for total displacement; currentPos is the last seen
        /// point used for per-move deltas.
        /// </summary>
        private Point startPos;
        private Point currentPos; 
        private DateTime startTime;
        /// <summary>
        /// Set on the first MouseMove that changes a coordinate; MinValue means no movement yet,
        /// which makes the elapsed time in MouseUp enormous and rules out any flick or Close.
        /// </summary>
        private DateTime startTimeMoving;
        private DateTime lastEndTime;
        private bool isVerticalMoved;
        private bool isHorizontalMoved;
        /// <summary>
        /// Count of consecutive fast flicks in the same direction, passed as the speed of Move
        /// gestures raised by MouseUp.
        /// </summary>
        private int contadorVelocidad;
        private DispatcherTimer timerStopGesture;

        /// <summary>
        /// Direction of the last fast flick on each axis, compared with the new flick to continue
        /// or restart the counter.
        /// </summary>
        private Directions ultimaDireccionVerticalFast;
        private Directions ultimaDireccionHorizontalFast;


        public GestureControl()
        {
            startTime = DateTime.MinValue;
            startTimeMoving = DateTime.MinValue;
            lastEndTime = DateTime.MinValue;
            isVerticalMoved = false;
            isHorizontalMoved = false;
            contadorVelocidad = 0;
            this.timerStopGesture = new DispatcherTimer(DispatcherPriority.Background);
            this.timerStopGesture.IsEnabled = false;
            this.timerStopGesture.Tick += new EventHandler(TimerStopGesture_Tick);
        }

        /// <summary>
        /// Starts a stroke: records the press point and time, keeps the flick counter only if this
        /// press comes within one second of the last release, and arms the stop timer.
        /// </summary>
        public void MouseDown(Point position)
        {
            this.startPos = position;
            this.currentPos = position;
            this.startTime = DateTime.Now;
            this.isVerticalMoved = false;
            this.isHorizontalMoved = false;

            // lastEndTime precedes startTime, so the difference is negative, hence Math.Abs; when
            // lastEndTime is MinValue (first press, or after a reset) the gap is huge and the
            // counter clears.
            long milisegundos = HelperDateTime.GetMilliseconds(startTime, this.lastEndTime);
            if (Math.Abs(milisegundos) > MAX_TIEMPO_FAST_SCROLL_CONSECUTIVO)
            {
                contadorVelocidad = 0;
            }

            // Clearing lastEndTime means a second press without an intervening MouseUp also resets
            // the counter.
            this.startTimeMoving = DateTime.MinValue;
            this.lastEndTime = DateTime.MinValue;
            // Restarting the timer here measures the 150 ms window from this press.
            ActivarTimerStopGesture();
        }

        /// <summary>
        /// Ends a stroke and classifies it from the total displacement and the time since the first
        /// movement; it may raise a Move, a Stop and a Close, in that order, and returns whether
        /// the pointer left the dead zone.
        /// </summary>
        public bool MouseUp(Point position)
        {
            // Read before stopping the timer: still enabled means it neither ticked nor was
            // stopped by movement, so the release came within 150 ms without leaving the dead
            // zone.
            bool wasTimerStopGestureEnabled = this.timerStopGesture.IsEnabled;

            DesactivarTimerStopGesture();
            // No MouseDown since the last MouseUp, so there is no stroke to classify.
            if (this.startTime == DateTime.MinValue)
            {
                return false;
            }
            bool isMoved = this.isVerticalMoved || this.isHorizontalMoved;
            // Measured from the first movement rather than the press, so a press that rests before
            // flicking can still count as fast.
            long milisegundos = HelperDateTime.GetMilliseconds(startTimeMoving, DateTime.Now);
            double incrementoY;
            double incrementoX;
            incrementoY = position.Y - this.startPos.Y;
            incrementoX = position.X - this.startPos.X;

            // Ratio of the minor to the major axis, from 0 for a straight line to 1 for a
            // 45-degree diagonal; e.g. dx 60, dy 25 gives about 0.42. With no displacement it is
            // 0/0, NaN in double arithmetic, which fails every comparison below.
            double rate = Math.Min(Math.Abs(incrementoX), Math.Abs(incrementoY)) / Math.Max(Math.Abs(incrementoX), Math.Abs(incrementoY));
  

            // An axis qualifies for a flick at 20 units or more of total displacement.
            bool moveX = Math.Abs(incrementoX) >= MIN_ESPACIO_FAST_SCROLL;
            bool moveY = Math.Abs(incrementoY) >= MIN_ESPACIO_FAST_SCROLL;

            //Se producen 2 tipos de movimiento. MOVE y CLOSE
            //MOVE: El movimiento se ha hecho con velocidad (MAX_TIEMPO_FAST_SCROLL y con espacio minimo MIN_ESPACIO_FAST_SCROLL)
            if (milisegundos <= GestureControl.MAX_TIEMPO_FAST_SCROLL)
            {
                if ((moveX || moveY))
                { 
                    // A zero vertical displacement counts as Up and a zero horizontal one as
                    // Right; the direction only matters for axes that qualified.
                    Directions direccionVertical = incrementoY > 0 ? Directions.Down : Directions.Up;
                    Directions direccionHorizontal = incrementoX < 0 ? Directions.Left : Directions.Right;

                    // Vertical flick: the same direction as the last vertical flick continues the
                    // counter, any other starts it at 1; the Move carries only dy.
                    if (moveY && !moveX)//Vertical
                    {
                        if (direccionVertical == ultimaDireccionVerticalFast)
                        {
                            if (ultimaDireccionVerticalFast == Directions.None)
                            {
                                contadorVelocidad = 1;
                            }
                            else
                            {
                                contadorVelocidad++;
                            }
                        }
                        else
                        {
                            contadorVelocidad = 1;
                        }
                        ultimaDireccionVerticalFast = direccionVertical;

                        
                        SendGestureCaptured(0, incrementoY, GestureType.Move, contadorVelocidad);
                    }
                    else if (!moveY && moveX)//Horizontal
                    {

                        // Horizontal flick, counted the same way against the last horizontal
                        // direction; the Move carries only dx.
                        if (direccionHorizontal == ultimaDireccionHorizontalFast)
                        {
                            if (ultimaDireccionHorizontalFast == Directions.None)
                            {
                                contadorVelocidad = 1;
                            }
                            else
                            {
                                contadorVelocidad++;
                            }
                        }
                        else
                        {
                            contadorVelocidad = 1;
                        }
                        ultimaDireccionHorizontalFast = direccionHorizontal;

                        SendGestureCaptured(incrementoX, 0, GestureType.Move, contadorVelocidad);
                    }
                    else//Diagonal
                    {
                        // Diagonal: the counter continues only when both directions repeat. A
                        // ratio of at least 0.5 sends both components, otherwise only the dominant
                        // axis; e.g. dx 60, dy 25 (ratio 0.42) sends Move(60, 0), while dx 40, dy
                        // 30 (ratio 0.75) sends Move(40, 30).
                        if (direccionVertical == ultimaDireccionVerticalFast && direccionHorizontal == ultimaDireccionHorizontalFast)
                        {
                            if (ultimaDireccionHorizontalFast == Directions.None && ultimaDireccionVerticalFast == Directions.None)
                            {
                                contadorVelocidad = 1;
                            }
                            else
                            {
                                contadorVelocidad++;
                            }
                        }
                        else
                        {
                            contadorVelocidad = 1;
                        }
                        ultimaDireccionHorizontalFast = direccionHorizontal;
                        ultimaDireccionVerticalFast = direccionVertical;

                        if (rate >= 0.5)
                        {
                            SendGestureCaptured(incrementoX, incrementoY, GestureType.Move, contadorVelocidad);
                        }
                        else
                        {
                            // Equal magnitudes give ratio 1, so in this branch one axis is always
                            // strictly larger.
                            if (Math.Abs(incrementoX) > Math.Abs(incrementoY))
                            {
                                SendGestureCaptured(incrementoX, 0, GestureType.Move, contadorVelocidad);
                            }
                            else if (Math.Abs(incrementoX) < Math.Abs(incrementoY))
                            {
                                SendGestureCaptured(0, incrementoY, GestureType.Move, contadorVelocidad);
                            }
                        }
                    }
                }
                else
                {
                    //El movimiento realizado no es el suficiente largo para ser un MOVE y tiempo para ser CLOSE.  No tiene en cuenta la posición, 
                    //por tanto lo capturamos y lo consideramos un movimiento como si el scroll no se hubiese movido
                    this.ultimaDireccionVerticalFast = Directions.None;
                    this.ultimaDireccionHorizontalFast = Directions.None;
                }
            }
             else
            {
                // Too slow for a flick: forget the last directions so the next fast flick restarts
                // the counter at 1.
                this.ultimaDireccionVerticalFast = Directions.None;
                this.ultimaDireccionHorizontalFast = Directions.None; 
            }

         

            // Tap: released before the stop timer fired and without leaving the dead zone.
            if (wasTimerStopGestureEnabled && !isMoved)
            {
                SendGestureCaptured(0, 0, GestureType.Stop, 0);
            }

            // The Close check runs independently of the Move above, so a fast, nearly straight
            // swipe longer than 30 units raises both; e.g. dx 100, dy 10 within 200 ms gives
            // Move(100, 0) and then Close(100, 0).
            if (rate <= 0.3 && milisegundos < MAX_TIEMPO_CLOSE_GESTURE)
            {
                //CLOSE    
                if (Math.Abs(incrementoX) > Math.Abs(incrementoY) && Math.Abs(incrementoX) > MIN_ESPACIO_CLOSE_GESTURE)
                {
                    SendGestureCaptured(incrementoX, 0, GestureType.Close, 0);
                }
                else if (Math.Abs(incrementoY) > Math.Abs(incrementoX) && Math.Abs(incrementoY) > MIN_ESPACIO_CLOSE_GESTURE)
                {
                    SendGestureCaptured(0, incrementoY, GestureType.Close, 0);
                }
            }
            // The release time feeds the gap check in the next MouseDown; clearing startTime makes
            // later MouseMove and MouseUp calls no-ops until the next press.
            this.lastEndTime = DateTime.Now;
            this.startTime = DateTime.MinValue;
            this.startTimeMoving = DateTime.MinValue;
            this.isVerticalMoved = false;
            this.isHorizontalMoved = false; 
            return isMoved;
         }



		/// <summary>
		/// Reports each step since the previous position as a Move with speed 0 and returns whether
		/// either axis has left the dead zone around the press point; returns false without effect
		/// when no press is active.
		/// </summary>
		public bool MouseMove(Point currentPosition)
        {
            if (this.startTime == DateTime.MinValue)
            {
                return false;
            }

            DateTime currentTime = DateTime.Now;
            double incrementoY=0;
            double incrementoX=0;

            // Each axis is handled on its own: the first change stamps startTimeMoving, the delta
            // is taken from the last seen position, and the axis is marked moved once its distance
            // from the press exceeds 12 units. The flag stays set even if the pointer returns
            // inside the dead zone.
            if (currentPosition.Y != this.currentPos.Y)
            {
                if (startTimeMoving == DateTime.MinValue)
                {
                    startTimeMoving = currentTime;
                }
                incrementoY = currentPosition.Y - this.currentPos.Y;
                this.currentPos.Y = currentPosition.Y;
                if (Math.Abs(this.currentPos.Y - this.startPos.Y) > ERROR_MOVIMIENTO_VERTICAL)
                {
                    isVerticalMoved = true;
                }
            }
            


            if (currentPosition.X != this.currentPos.X)
            {
                if (startTimeMoving == DateTime.MinValue)
                {
                    startTimeMoving = currentTime;
                } 
                incrementoX = currentPosition.X - this.currentPos.X;
                
                this.currentPos.X =currentPosition.X ;  
                if(Math.Abs(this.currentPos.X - this.startPos.X ) > ERROR_MOVIMIENTO_HORIZONTAL)
                {   
                    isHorizontalMoved = true;
                }
            }

            // Leaving the dead zone cancels the pending stop timer, so a drag does not emit Stop.
            if (this.isVerticalMoved || this.isHorizontalMoved)
            {
                DesactivarTimerStopGesture();
            }
            // A call with an unchanged position raises nothing.
            if (incrementoX != 0 || incrementoY != 0)
            {
                SendGestureCaptured(incrementoX, incrementoY, GestureType.Move, 0);
            }
            return isVerticalMoved || isHorizontalMoved;
        }

        /// <summary>
        /// Clears the flick counter and forgets the last release, so the next press also starts
        /// counting from zero.
        /// </summary>
        public void ResetearContadorVelocidad()
        {
            this.contadorVelocidad = 0;
            this.lastEndTime = DateTime.MinValue;
        }

        #region TimerStopGesture
        /// <summary>
        /// Activa el timer control comprobar que si no se produce movimiento se mande el gesto STOP
        /// </summary>
        private void ActivarTimerStopGesture()
        {
            if (this.timerStopGesture != null)
            {
                if (this.timerStopGesture.IsEnabled)
                {
                    DesactivarTimerStopGesture();
                }
                // The interval is reapplied on each arm, and Start after Stop restarts the
                // countdown from zero.
                this.timerStopGesture.Interval = TimeSpan.FromMilliseconds(TIEMPO_STOP_GESTURE);
                this.timerStopGesture.IsEnabled = true;
                this.timerStopGesture.Start();
            }
        }

        /// <summary>
        /// Desactiva el timer que comprueba comprobar que si no se produce movimiento se mande el gesto STOP
        /// </summary>
        private void DesactivarTimerStopGesture()
        {
            if (this.timerStopGesture != null)
            {
                this.timerStopGesture.Stop();
                this.timerStopGesture.IsEnabled = false;
            }
        }

        /// <summary>
        /// Es el método que se ejecuta desde el timer control, el cual tiene como objetivo comprobar que el scroll se para, de forma que cuando no se ha producido mm=ovimiento en TIEMPO_STOP_GESTURE se manda el gesto STOP
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void TimerStopGesture_Tick(object sender, EventArgs e)
        {
            // Runs only when nothing left the dead zone within 150 ms of a press that is still
            // held; the timer is stopped so it fires once, the counter is cleared and a Stop is
            // raised.
            DesactivarTimerStopGesture();
            ResetearContadorVelocidad();
            SendGestureCaptured(0, 0, GestureType.Stop, 0);
        } 
        #endregion

        public event GestureCapturedEventHandler OnGestureCaptured;

        /// <summary>
        /// Raises the event synchronously on the caller's thread; with no subscribers the gesture
        /// is dropped.
        /// </summary>
        private void SendGestureCaptured(double incrementoX, double incrementoY, GestureType gestureType, int velocidad)
        {
            if (this.OnGestureCaptured != null)
                this.OnGestureCaptured(this, new GestureCapturedEventArgs(incrementoX, incrementoY, gestureType, velocidad));
        }
    } 
}
