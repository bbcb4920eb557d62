
/*
 * Carries the data of one captured gesture: the X and Y increments, the gesture type and a speed
 * value. All four are fixed in the constructor and exposed only through getters, so a handler
 * cannot change what it received.
 */
namespace DrabeDex
{
    public class GestureCapturedEventArgs
    {
        /// <summary>
        /// The three-argument form chains to the full constructor with velocidad 0, so Velocidad
        /// reads 0 whenever no speed is given.
        /// </summary>
        public GestureCapturedEventArgs(double incrementoX, double incrementoY, GestureControl.GestureType gestureType)
            :this(incrementoX,incrementoY,gestureType,0)
        {
        }

        public GestureCapturedEventArgs(double incrementoX, double incrementoY, GestureControl.GestureType gestureType, int velocidad)
        {
            this.incrementoX = incrementoX;
            this.incrementoY = incrementoY;
            this.gestureType = gestureType;
            this.velocidad = velocidad;
        }

        double incrementoX;
        double incrementoY;
        GestureControl.GestureType gestureType;
        int velocidad;

        /// <summary>
        /// Incremento del movimiento en el eje X
        /// </summary>
        public double IncrementoX
        {
            get { return incrementoX; }
        }

        /// <summary>
        /// Incremento del movimiento en el eje Y
        /// </summary>
        public double IncrementoY
        {
            get { return incrementoY; }
        }

        /// <summary>
        /// Tipo de Gesto
        /// </summary>
        public GestureControl.GestureType GestureType
        {
            get { return gestureType; }
        }

        public int Velocidad
        {
            get { return velocidad; }
        }
    }
}
