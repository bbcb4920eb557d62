/*
 * Byte-array and character-class helpers that work on ASCII codes.
 */
using System;

namespace Informes
{
   public static class HelperNumerico
   {
      /// <summary>
      /// Array.Resize allocates a larger array and updates the caller's reference; the old bytes
      /// stay in place and the new ones are copied after them, so {1,2} plus {3} gives {1,2,3}.
      /// </summary>
      public static void AddBytesToArray(ref byte[] array, byte[] bytesToAdd)
      {
         int posicion = array.Length;
         Array.Resize(ref array, array.Length + bytesToAdd.Length);
         int indice = 0;

         // ahora añadimos los valores del parametro al array...
         for (int i = posicion; i < array.Length; i++)
         {
            array[i] = bytesToAdd[indice];
            indice++;
         }
      }

      /// <summary>
      /// ASCII encoding turns every non-ASCII character into '?'.
      /// </summary>
      public static void AddBytesToArray(ref byte[] array, string cadena)
      {
         AddBytesToArray(ref array, System.Text.Encoding.ASCII.GetBytes(cadena));
      }

      /// <summary>
      /// Each character is checked by its code against 48 to 57, the ASCII digits. An empty string
      /// returns true, and a non-ASCII character encodes as '?' (63) and fails.
      /// </summary>
      public static bool IsNumeric(string cadena)
      {
         bool isNumber = true;

         for (int i = 0; i < cadena.Length; i++)
         {
            byte[] bytes = System.Text.Encoding.ASCII.GetBytes(new char[] { cadena[i] });
            if (bytes[0] < 48 || bytes[0] > 57)
            {
               isNumber = false;
               break;
            }
         }
         return isNumber;
      }

      public static bool IsAlfaNumeric(string cadena)
      {
         byte[] bytes = System.Text.Encoding.ASCII.GetBytes(cadena);

         for (int i = 0; i < bytes.Length; i++)
         {
            // Only ASCII digits and letters pass (codes 48–57, 65–90 and 97–122). So "A1b" returns
            // true, "a-b" returns false because '-' is 45, and an empty string returns true.
            if (bytes[i] < 48 || (bytes[i] > 57 && bytes[i] < 65) || (bytes[i] > 90 && bytes[i] < 97) || bytes[i] > 122)
            {
               return false;
            }
         }
         return true;
      }
   }
}
