/*
 * Immutable event data that holds a pressed WPF Key together with the text recorded for that
 * press, both set only through the constructor.
 */
using System;
using System.Windows.Input;

namespace DrabeDex
{
  public class TeclaPulsadaEventArgs: EventArgs
  {
    private Key FKey;
    private String FTextoPulsado;

    public TeclaPulsadaEventArgs(Key key, string textoPulsado)
    {
      this.FKey = key;
      this.FTextoPulsado = textoPulsado;
    }

    public Key Key
    {
      get { return FKey; }      
    }

    public string TextoPulsado
    {
      get { return FTextoPulsado; }
    }
  }
}
