/*
 * Two static helper classes for report text. Repeat concatenates a string a given number of times.
 * HelperBinding detects binding-like markup in a string, extracts the text after "Path=", and
 * resolves such a path by binding it onto a throwaway ContentControl.
 */
using System;
using System.Text;
using System.Windows.Controls;
using System.Windows.Data;

namespace Informes
{
    public static class HelperString
    {
        public static string Repeat(string stringARepetir, Int32 numVeces)
        {
            StringBuilder repeat = new StringBuilder();
            // A count of zero or less skips the loop and returns an empty string.
            for (int i = 0; i < numVeces; i++)
            {
                repeat.Append(stringARepetir);
            }

            return repeat.ToString();
        }
    }

    public static class HelperBinding
    {
        public static bool IsBinding(string texto)
        {
            if(!String.IsNullOrEmpty(texto))
            if((texto.IndexOf("{") > -1) && (texto.IndexOf("Binding") > -1) && (texto.IndexOf("}")>-1))
            {
                return true;
            }
            return false;
        }

        public static string GetBindingPath(string trama)
        {
            if ((trama.IndexOf("{") > -1) && (trama.IndexOf("}") > -1))
            {
                string nombreVariable = "Path=";
                // Example: "{Binding Path=Name}" becomes "{Binding Path=Name" and the method
                // returns "Name". Everything after "Path=" is kept, so "Path=A, Mode=OneWay}"
                // gives "A, Mode=OneWay".
                string temp = trama.Replace("}", "").Trim();

                int posicionComienzo = temp.IndexOf(nombreVariable);
                if (posicionComienzo > -1)
                {
                    int posicionFija = posicionComienzo + nombreVariable.Length;
                    return temp.Substring(posicionFija, temp.Length - posicionFija);
                }
                else
                    return trama;

            }
            else
                return trama;
        }

        public static object GetBindingValue(string path, object source)
        {
            ContentControl control = new ContentControl();
            Binding binding = new Binding(path);
            binding.Source = source;

            // The binding has an explicit Source, so reading the property right after SetBinding
            // returns the value the binding produced.
            BindingOperations.SetBinding(control, ContentControl.ContentProperty, binding);
            return control.GetValue(ContentControl.ContentProperty);
        }
    }
}
