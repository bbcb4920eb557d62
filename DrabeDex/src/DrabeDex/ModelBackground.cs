/*
 * Stores Dispatcher.CurrentDispatcher from the thread that constructs the model and exposes it
 * read-only.
 */
using System.Windows.Threading;

namespace DrabeDex
{
  public class ModelBackground: NotifyPropertyClass
  {
    private Dispatcher dispatcher;

    public ModelBackground()
    {
      this.dispatcher = Dispatcher.CurrentDispatcher;
    }

    public Dispatcher Dispatcher
    {
      get { return this.dispatcher; }
    }
  }
}
