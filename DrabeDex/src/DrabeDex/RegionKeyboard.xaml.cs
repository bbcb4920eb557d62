/*
 * The on-screen keyboard edits the focused text box directly and also reports every key through
 * OnKeyboardEvent. Character keys go through SendText and tagged keys through SendCommand. Outside
 * passthrough mode, the control keeps a buffer that Delete and Clear edit, and it reports the
 * whole buffer. Callers empty that buffer with Clear between entries. The price key's caption
 * follows Teclado's currency initials.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DrabeDex
{
    /// <summary>
    /// On-screen keyboard. In passthrough mode each character key is sent alone; otherwise the
    /// keys build a text that is sent whole. The keys never take the focus, so a focused text box
    /// also receives them.
    /// </summary>
    public partial class RegionKeyboard : UserControl, IRegionKeyboard
    {
        /// <summary>
        /// Text built up outside passthrough mode. Clear(), the Clear key and Delete change it, and
        /// switching PassthrowMode leaves it as it is.
        /// </summary>
        string buffer = "";

        public RegionKeyboard()
        {
            InitializeComponent();

            SetCurrencyCaption();
            // Keeps the price key caption in step when the initials change after construction.
            Teclado.InicialesMonedaPpalChanged += (sender, e) => SetCurrencyCaption();
        }

        void SetCurrencyCaption()
        {
            // Null or empty initials fall back to the word Price.
            btPrice.Content = String.IsNullOrEmpty(Teclado.InicialesMonedaPpal) ? "Price" : Teclado.InicialesMonedaPpal;
        }

        #region IRegionKeyboard Members

        public bool PassthrowMode { get; set; }

        public void ShowAlfabetic(bool value)
        {
            PanelAlfabetico.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            PanelNumerico.Visibility = value ? Visibility.Collapsed : Visibility.Visible;
        }

        public void Clear()
        {
            buffer = "";
        }

        public event KeyboardInputEventHandler OnKeyboardEvent;

        #endregion

        /// <summary>
        /// Character keys have no Tag; the other keys name their input type in it.
        /// </summary>
        void Key_Click(object sender, RoutedEventArgs e)
        {
            Button key = e.OriginalSource as Button;
            if (key == null)
                return;
            // Marking the click handled stops it from bubbling to outer handlers once a key button
            // has been found.
            e.Handled = true;

            // Tag "Space" sends a blank. Any other tag must be a KeyboardInputType name, or
            // Enum.Parse throws.
            string tag = key.Tag as string;
            if (tag == null)
                SendText(key.Content as string);
            else if (tag == "Space")
                SendText(" ");
            else
                SendCommand((KeyboardInputType)Enum.Parse(typeof(KeyboardInputType), tag));
        }

        void SendText(string text)
        {
            TextBox textBox = FocusedTextBox();
            if (textBox != null)
            {
                // Setting SelectedText replaces the selection with the new text and leaves that
                // text selected. Select then puts the caret right after it with nothing selected,
                // ready for the next key.
                textBox.SelectedText = text;
                textBox.Select(textBox.SelectionStart + textBox.SelectionLength, 0);
            }

            if (PassthrowMode)
            {
                Send(KeyboardInputType.TextChanged, text);
            }
            else
            {
                buffer += text;
                // Example: keys 1 then 2 send "1" and then "12".
                Send(KeyboardInputType.TextChanged, buffer);
            }
        }

        void SendCommand(KeyboardInputType inputType)
        {
            TextBox textBox = FocusedTextBox();
            if (textBox != null)
            {
                switch (inputType)
                {
                    case KeyboardInputType.Delete:
                        // Works like Backspace: it removes the selection, or else the character
                        // before the caret. At caret 0 it does nothing.
                        if (textBox.SelectionLength > 0)
                        {
                            textBox.SelectedText = "";
                        }
                        else if (textBox.CaretIndex > 0)
                        {
                            int caret = textBox.CaretIndex;
                            textBox.Text = textBox.Text.Remove(caret - 1, 1);
                            textBox.CaretIndex = caret - 1;
                        }
                        break;
                    case KeyboardInputType.Clear:
                        textBox.Clear();
                        break;
                    // Only a LabeledTextBox gets the Enter exit. Other text boxes are left as they
                    // are.
                    case KeyboardInputType.Intro:
                        if (textBox is LabeledTextBox)
                            (textBox as LabeledTextBox).SendExitPorTeclado(Key.Enter);
                        break;
                }
            }

            if (PassthrowMode)
            {
                // In passthrough mode, every command, including Intro and Price, is reported with
                // empty text and the buffer is not touched.
                Send(inputType, "");
                return;
            }

            // Without passthrough, Delete and Clear edit the text, and the receiver gets it whole.
            switch (inputType)
            {
                case KeyboardInputType.Delete:
                    if (buffer.Length > 0)
                        buffer = buffer.Remove(buffer.Length - 1);
                    // Delete is reported as TextChanged with the shortened buffer, so "123" sends
                    // "12". An empty buffer sends "".
                    Send(KeyboardInputType.TextChanged, buffer);
                    break;
                case KeyboardInputType.Clear:
                    buffer = "";
                    Send(inputType, buffer);
                    break;
                default:
                    // Other commands carry the current buffer without emptying it.
                    Send(inputType, buffer);
                    break;
            }
        }

        TextBox FocusedTextBox()
        {
            TextBox textBox = Keyboard.FocusedElement as TextBox;
            // A hidden or disabled focused box gets no edit, but the key is still reported through
            // the event.
            return (textBox != null && textBox.IsVisible && textBox.IsEnabled) ? textBox : null;
        }

        void Send(KeyboardInputType inputType, string text)
        {
            if (OnKeyboardEvent != null)
            {
                OnKeyboardEvent(this, new KeyboardInputEventArgs(inputType, text));
            }
        }
    }
}
