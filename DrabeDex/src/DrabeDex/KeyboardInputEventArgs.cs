/*
 * Event data that pairs a KeyboardInputType with its text; both values are fixed once constructed.
 */
using System;

namespace DrabeDex
{
    public class KeyboardInputEventArgs : EventArgs
    {
        public KeyboardInputEventArgs(KeyboardInputType inputType, string text)
        {
            InputType = inputType;
            Text = text;
        }

        public KeyboardInputType InputType { get; private set; }
        public string Text { get; private set; }
    }
}
