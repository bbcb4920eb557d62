/*
 * Lets only one copy run: a later launch finds the named mutex already exists, warns, and shuts
 * down.
 */
using System.Threading;
using System.Windows;

namespace DrabeDex
{
    public partial class App : Application
    {
        /// <summary>
        /// Kept in a field so the named mutex stays referenced while the app runs.
        /// </summary>
        Mutex mutex;

        public App()
        {
            bool isCreated = false;

            mutex = new Mutex(false, "DrabeDex", out isCreated);

            if (!isCreated)
            {
                MessageBox.Show("DrabeDex is already running");

                Application.Current.Shutdown();
            }
        }
    }
}
