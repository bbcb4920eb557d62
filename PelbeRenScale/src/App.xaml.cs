/*
 * Allows only one running instance: the constructor opens a named system-wide mutex and shuts the
 * application down when a mutex with that name already existed.
 */
using System;
using System.Threading;
using System.Windows;

namespace PelbeRenScale
{
    public partial class App : Application
    {
        private Mutex mutex;

        public App()
        {
            Boolean createdNew;

            mutex = new Mutex(false, "ScalePos", out createdNew);

            if (createdNew == false)
            {
                Application.Current.Shutdown();
            }
        }
    }
}
