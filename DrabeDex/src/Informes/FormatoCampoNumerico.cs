using System;
using System.Windows;
using System.Windows.Data;

namespace Informes
{
   /// <summary>
   /// Number field format. Its binding converter receives the format itself as the parameter.
   /// </summary>
   public abstract class FormatoCampoNumerico : FormatoCampo
   {
      // constructor sin parametros, usado cuando se crea en Xaml para el tipo FormatoCampoCurrency
      public FormatoCampoNumerico() : base()
      {
      }
      
      // CONSTRUCTOR 
      public FormatoCampoNumerico(enumTipoFormatoCampo tipo, double width, int numCaracteres, 
         TextAlignment textAlignment, enumEstiloCampo estilo, string valor) : 
         base(width, numCaracteres, textAlignment, estilo, valor)
      {
      }

      public enumTipoFormateo TipoFormateo { get; set; }
      public bool NoImprimirSiEsCero { get; set; }
      public string TextoAImprimirSiEsCero { get; set; }

      /// <summary>
      /// The converter falls back to ConverterFormatoCampoNumerico. When Mappings is present, the
      /// binding path is translated to the mapped field name.
      /// </summary>
      protected override void CrearBinding(DependencyObject element, DependencyProperty dp, string pathValue, object converter)
      {
         // asignaremos por defecto el convertidor si no viene informado....
         HelperReflexion helperRefleccion = new HelperReflexion();

         if (converter == null)
            converter = new ConverterFormatoCampoNumerico();

         if (this.DataContext != null) // si tiene asignado un datacontext debemos asignarle el mismo al elemento para que pueda ligar el campo del registro...
         {
            helperRefleccion.SetValueByPropertyName(element, "DataContext", this.DataContext);
         }

         // Create the binding            
         string nombreCampo = this.Mappings == null ? HelperBinding.GetBindingPath(pathValue) : this.Mappings.GetNombreCampo(HelperBinding.GetBindingPath(pathValue));// convertimos el nombre del campo al mapeado en el mappings..

         Binding binding = new Binding(nombreCampo);
         binding.Converter = (IValueConverter)converter;
         binding.ConverterParameter = this; // le pasamos un formato..

         BindingOperations.SetBinding(element, dp, binding);
      }

      /// <summary>
      /// Funcion que en base a un formato de campo, aplica el formato al valor pasado y devuelve la cadena formateada..
      /// </summary>
      /// <param name="formato">Formato del campo</param>
      /// <param name="valor">Valor a formatear</param>
      /// <returns></returns>
      public static string FormatearValor(FormatoCampoNumerico formato, object valor)
      {
         string cadenaRes = "";

         // A null value prints as an empty string for every format type.
         if (valor == null)
            return cadenaRes;

         switch(formato.TipoFormateo)
         {
            case enumTipoFormateo.Importe:
               // Importe requires the format to be a FormatoCampoCurrency and the value a decimal;
               // otherwise the casts throw.
               FormatoCampoCurrency formatoCampoCurrency = (FormatoCampoCurrency)formato;
               // Zero is suppressed only when the value is a boxed decimal and NoImprimirSiEsCero
               // is set.
               if (valor is decimal && (decimal)valor == 0 && formato.NoImprimirSiEsCero)
                  cadenaRes = "";
               else if (formatoCampoCurrency.Moneda != null)
               {
                  cadenaRes = formatoCampoCurrency.Moneda.FormatearImporte((decimal)valor, false, formatoCampoCurrency.MostrarInicialesMoneda);
               }
               else
               {
                  decimal importe = (decimal)valor;
                  // Uses the current culture's separator; for example, 12.5 prints "12.50".
                  cadenaRes = importe.ToString("0.00");
               }
               break;
            case enumTipoFormateo.Unidades:
               if (valor is decimal)
               {
                  decimal unidades = (decimal)valor;
                  // Trailing zeros are dropped: 2.500 gives "2.5", 3 gives "3" and 1.237 gives
                  // "1.24".
                  cadenaRes = unidades.ToString("0.##");
               }
               else
                  cadenaRes = valor.ToString();
               break;
            case enumTipoFormateo.Porcentaje:
               if (valor is decimal)
               {
                  // A zero percentage prints empty whatever NoImprimirSiEsCero says; for example,
                  // 15 prints "15.00%".
                  if ((decimal)valor == 0)
                     cadenaRes = "";
                  else
                     cadenaRes = ((decimal)valor).ToString("0.00") + "%";
               }
               else
                  cadenaRes = valor.ToString() + "%";
               break;
            case enumTipoFormateo.None:
               cadenaRes = valor.ToString();
               break;
         }
         return cadenaRes;
      }
      
   }
}
