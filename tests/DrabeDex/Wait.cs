using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Threading;

namespace Tests.DrabeDex
{
    /// <summary>
    /// The scale and the models post their results to the dispatcher of the thread that built
    /// them, as the program's UI thread does; the tests run that dispatcher until the result is in.
    /// </summary>
    internal static class Wait
    {
        public static bool Until(Func<bool> done, int milliseconds = 15000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!done() && watch.ElapsedMilliseconds < milliseconds)
            {
                DispatcherFrame frame = new DispatcherFrame();
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.SystemIdle,
                    new DispatcherOperationCallback(f => { ((DispatcherFrame)f).Continue = false; return null; }), frame);
                Dispatcher.PushFrame(frame);
                Thread.Sleep(20);
            }
            return done();
        }
    }
}
