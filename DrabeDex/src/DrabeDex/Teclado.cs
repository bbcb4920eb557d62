using System;

namespace DrabeDex
{
    /// <summary>
    /// Settings of the on-screen keyboard shared by every keyboard instance.
    /// </summary>
    public static class Teclado
    {
        private static string inicialesMonedaPpal = "";

        /// <summary>
        /// Caption of the keyboard's currency key: the initials of the main currency.
        /// InicialesMonedaPpalChanged is raised on each assignment.
        /// </summary>
        public static string InicialesMonedaPpal
        {
            get { return inicialesMonedaPpal; }
            set
            {
                inicialesMonedaPpal = value;
                if (InicialesMonedaPpalChanged != null)
                    InicialesMonedaPpalChanged(null, EventArgs.Empty);
            }
        }

        public static event EventHandler InicialesMonedaPpalChanged;
    }
}
