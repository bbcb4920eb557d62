/*
 * One-way converters that turn bool or int binding values into Visibility. Three of them collapse
 * the element for null input; the last hides it instead, so it keeps its layout space. Every
 * ConvertBack returns null.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace DrabeDex
{
   public class BoolToVisibilityConverter : IValueConverter
   {
      #region IValueConverter Members

      public object Convert(object o, Type type, object parameter, System.Globalization.CultureInfo culture)
      {
         if (o == null)
            return Visibility.Collapsed;

         // A value that is not a boxed bool throws InvalidCastException when unboxed here.
         bool mostrar = (bool)o;

         if (mostrar)
            return Visibility.Visible;
         else
            return Visibility.Collapsed;
      }

      public object ConvertBack(object o, Type type, object parameter, System.Globalization.CultureInfo culture)
      {
         return null;
      }

      #endregion
   }

   /// <summary>
   /// This is the inverse of BoolToVisibilityConverter, except that null still collapses, the same
   /// result as true.
   /// </summary>
   public class BoolToNoVisibilityConverter : IValueConverter
   {
      #region IValueConverter Members

      public object Convert(object o, Type type, object parameter, System.Globalization.CultureInfo culture)
      {
         if (o == null)
            return Visibility.Collapsed;

         bool mostrar = (bool)o;

         if (mostrar)
            return Visibility.Collapsed;
         else
            return Visibility.Visible;
      }

      public object ConvertBack(object o, Type type, object parameter, System.Globalization.CultureInfo culture)
      {
         return null;
      }

      #endregion
   }

   public class IntToVisibilityConverter : IValueConverter
   {
      #region IValueConverter Members

      public object Convert(object o, Type type, object parameter, System.Globalization.CultureInfo culture)
      {
         // The test is strictly greater than zero, so 0 and negative values collapse while 1 or
         // more shows. The value must be a boxed int; a long or short throws on unboxing.
         int limiteSuperior = 0;
         if (o == null)
            return Visibility.Collapsed;

         bool mostrar = (int)o > limiteSuperior;

         if (mostrar)
            return Visibility.Visible;
         else
            return Visibility.Collapsed;
      }

      public object ConvertBack(object o, Type type, object parameter, System.Globalization.CultureInfo culture)
      {
         return null;
      }

      #endregion
   }
   
   /// <summary>
   /// Hidden keeps the element's space in layout, unlike Collapsed.
   /// </summary>
   public class BoolToHiddenVisibilityConverter : IValueConverter
   {
      #region IValueConverter Members

      public object Convert(object o, Type type, object parameter, System.Globalization.CultureInfo culture)
      {
         if (o == null)
         {
            return Visibility.Hidden;
         }

         bool mostrar = (bool)o;

         if (mostrar)
            return Visibility.Visible;
         else
            return Visibility.Hidden;
      }

      public object ConvertBack(object o, Type type, object parameter, System.Globalization.CultureInfo culture)
      {
         return null;
      }

      #endregion
   }
}
