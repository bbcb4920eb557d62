using System;

namespace DrabeDex
{
    /// <summary>
    /// Explicit values keep each member's number fixed if members are reordered.
    /// </summary>
    public enum KeyboardInputType
    {
        Text = 0,
        NumericKeypad = 1,
        Calculator = 2,
        Percentage = 3,
        Time = 4,
        DateTime = 5, 
        Keypad = 6,
        NumericWithouDecimalPoint = 7
    }

    /// <summary>
    /// Values are set only by the constructor, because the setters are private.
    /// </summary>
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
