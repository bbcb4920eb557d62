/*
 * Describes one report field: width, character count, alignment, value text and style, plus
 * header, body and footer parts built from TemplatesCampos. SetBinding puts the value onto a WPF
 * dependency property, either as a data binding whose path may be renamed through Mappings or as a
 * literal converted to the property's type. SetEstilo applies the body style to a TextBlock, and
 * CalcularExpression turns a value text into a sum or average over ISourceInforme rows or into an
 * evaluated expression. Visibility changes are announced through OnVisibilityChanged.
 */
#region RequiredNamespaces

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Windows.Documents;
using System.Windows;
using System.Windows.Media;
 
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

#endregion

namespace Informes
{
    public class FormatoCampo : ICloneable
    {
        /// <summary>
        /// Grouping prefixes, matched against the lowercased first three characters of an
        /// expression.
        /// </summary>
        private const string FUNCION_SUMATORIO = "sum";
        private const string FUNCION_MEDIA = "avg";
        private bool isVisible; 
        private List<string> funcionesAgrupacion; 


        /// <summary>
        /// Header and footer templates receive this instance. Setting IsVisible here raises no
        /// event, since nothing can have subscribed yet.
        /// </summary>
        public FormatoCampo()
        {
            this.Body = new BodyCampo() {  Template = TemplatesCampos.GetTemplateCampoString };
            this.Header = new HeaderCampo() { Template = TemplatesCampos.GetHeaderTemplate(this) };
            this.Footer = new FooterCampo() { Template = TemplatesCampos.GetFooterTemplate(this) };
            this.IsVisible = true;
            this.funcionesAgrupacion = new List<string>();
            this.funcionesAgrupacion.Add(FUNCION_SUMATORIO);
            this.funcionesAgrupacion.Add(FUNCION_MEDIA);
        }

        /// <summary>
        /// The parameterless constructor runs first, so the parts and grouping functions exist
        /// before these values are set.
        /// </summary>
        public FormatoCampo(double width, int numCaracteres, TextAlignment textAlignment, enumEstiloCampo estilo, string valor)
            : this()
        {
            this.Width = width;
            this.NumCaracteres = numCaracteres;
            this.TextAlignment = textAlignment;
            this.Body.Estilo = estilo;
            this.Valor = valor;
        }

        public event RoutedEventHandler OnVisibilityChanged;
        public HeaderCampo Header { get; private set; }
        public BodyCampo Body { get; set; }
        public FooterCampo Footer { get; private set; }
        public 	double Width { get; set; }
        public int NumCaracteres { get; set; }
        public string Valor { get; set; }
        public TextAlignment TextAlignment { get; set; }
        /// <summary>
        /// Copied onto bound elements, and read as the row or source by CalcularExpression.
        /// </summary>
        public object DataContext { get; set; }


        /// <summary>
        /// When set, renames field names taken from value texts before they are used as binding
        /// paths or value lookups.
        /// </summary>
        internal IMappingCamposInforme Mappings { get; set; } 

        /// <summary>
        /// The event fires only on an actual change, with this field as sender.
        /// </summary>
        public bool IsVisible
        {
            get
            {
                return this.isVisible;
            }
            set
            {
                if (this.isVisible != value)
                {
                    this.isVisible = value;
                    if (this.OnVisibilityChanged != null)
                    {
                        this.OnVisibilityChanged(this,new RoutedEventArgs());
                    }
                }
            }
        }

        /// <summary>
        /// Three cases: a binding expression goes to CrearBinding; on a FrameworkElement a
        /// non-empty literal is bound as a constant source; on any other element the text,
        /// optionally passed through the converter, is set directly. An empty literal on a
        /// FrameworkElement sets nothing.
        /// </summary>
        internal void SetBinding(DependencyObject element, DependencyProperty dp,string pathValue,object converter = null) 
        {
            if (HelperBinding.IsBinding(pathValue))
            {
                CrearBinding(element, dp, pathValue, converter);
                return;
            }
            else if (element is FrameworkElement)
            {
             
       
                if (!String.IsNullOrEmpty(pathValue))
                {
                    Binding myBinding;
                    // String and object properties take the text as is; other types are converted
                    // by their static Parse(string), e.g. "12" for an int property becomes 12, so
                    // the property type must expose such a method.
                    if (dp.PropertyType.Name == "String"|| dp.PropertyType.Name == "Object")
                    {
                        myBinding = new Binding(".");
                        myBinding.Source = pathValue;
                        BindingOperations.SetBinding(element, dp, myBinding); 
                    }
                    else
                    {
                        MethodInfo method = dp.PropertyType.GetMethod("Parse",new Type[] { typeof(string) });
                        myBinding = new Binding(".");
                        myBinding.Source = method.Invoke(null,new object[] { pathValue });
                        BindingOperations.SetBinding(element, dp, myBinding);
                    }

                }
            }
            else
            {
                if (converter!=null )
                {
                    // The converter receives the raw text, target type string, and no parameter or
                    // culture.
                    element.SetValue(dp, (converter as IValueConverter).Convert(pathValue, 
														typeof(string), null, null));
                }
                else
                {
                    element.SetValue(dp, pathValue);
                }
            }
        }

        /// <summary>
        /// Gives the element this field's DataContext when there is one, then binds dp to the path
        /// taken from pathValue, renamed through Mappings if present, with the given converter,
        /// which may be null.
        /// </summary>
        protected virtual void CrearBinding(DependencyObject element, DependencyProperty dp, string pathValue, object converter)
        {
            HelperReflexion reflexion = new HelperReflexion();

            if (this.DataContext != null)
            { 
                reflexion.SetValueByPropertyName(element, "DataContext", this.DataContext); 
            }

            //Si el campo es de formulamatriz %{QTY}.    Esto nos vale al cargar los impresos.  NormalReport.ImportPrintElements()
            string pathValueProcesado = this.Mappings == null ? HelperBinding.GetBindingPath(pathValue) : this.Mappings.GetNombreCampo(HelperBinding.GetBindingPath(pathValue));
             
            Binding myBinding = new Binding(pathValueProcesado);
            myBinding.Converter = (IValueConverter)converter;
            BindingOperations.SetBinding(element, dp, myBinding);
        }

        
        /// <summary>
        /// Returns the text unchanged when it is blank or names no fields. A sum or avg prefix with
        /// an ISourceInforme DataContext aggregates the first field over all rows; otherwise each
        /// field reference is replaced by its value and the result is evaluated if it forms an
        /// expression. Errors come back as the exception message in place of a value.
        /// </summary>
        private string CalcularExpression(string cadena)
        {
            ExpressionParser expr = new ExpressionParser(); 
            if (!String.IsNullOrEmpty(cadena.Trim()))
            {

                List<string> campos = expr.GetDefinicionCampos(cadena);

                if(campos.Count>0)
                {
                    //Calcula función de agrupación
                    string funcion = this.funcionesAgrupacion.FirstOrDefault(f => f == (cadena.Substring(0, 3).ToLower()));


                    if (!String.IsNullOrEmpty(funcion) && this.DataContext is ISourceInforme && campos.Count > 0)
                    {
                        decimal totalSum = new decimal(0);

                        // Each row value must unbox as a decimal; a null or any other type throws,
                        // and the exception message becomes the result.
                        foreach (object o in (this.DataContext as ISourceInforme).Data)
                        {
                            try
                            {
                                totalSum = totalSum + (decimal)HelperBinding.GetBindingValue(this.Mappings == null ? campos[0] : this.Mappings.GetNombreCampo(campos[0]), o);
                            }
                            catch (Exception ex)
                            {
                                return ex.Message;
                            }
                        }

                        if (funcion == FUNCION_SUMATORIO)
                        {
                            // E.g. row values 10 and 2.5 give "12.50", with the current culture's
                            // decimal separator.
                            return totalSum.ToString("0.00");
                        }
                        else if (funcion== FUNCION_MEDIA)
                        {
                            // With no rows the sum is 0, and so is the average.
                            return (totalSum / Math.Max(1, (decimal)((this.DataContext as ISourceInforme).Data.Count()))).ToString("0.00");
                        } 
                    }
                    else//Calcula la expresión
                    {
                        // Replacement is plain text on every occurrence of the reference; a null
                        // value leaves the reference in place.
                        foreach (string c in campos)
                        {
                            object valor= HelperBinding.GetBindingValue(this.Mappings == null ? c : this.Mappings.GetNombreCampo(c), this.DataContext);
                           
                                if (valor != null)
                                {
                                    cadena = cadena.Replace(c, valor.ToString());
                                }
                        }

                        // Text that is not an expression after substitution is returned as it
                        // stands.
                        if (expr.IsExpression(cadena))
                        {
                            try
                            { 
                                return (expr.Parse(cadena, null)).ToString();
                            }
                            catch (Exception ex)
                            {
                                return ex.Message;
                            }
                        }
                        else
                        {
                            return cadena;
                        }
                    } 
                }
            }

            return cadena;
        }

        /// <summary>
        /// Font family, weight, size and height come from EstiloCampo for the body style and the
        /// print flag; width is left automatic, and text wraps and sits at the bottom.
        /// </summary>
        internal virtual void SetEstilo(TextBlock textBlock, bool isParaImpresion)
        { 
            EstiloCampo estilo = new EstiloCampo(this.Body.Estilo, isParaImpresion);

            textBlock.FontFamily = estilo.FontFamily;
            textBlock.FontWeight = estilo.FontWeight;
            textBlock.FontSize = estilo.FontSize;
            textBlock.Height = estilo.Height;

            textBlock.TextAlignment = this.TextAlignment;

            textBlock.TextWrapping = TextWrapping.Wrap;
            textBlock.VerticalAlignment = VerticalAlignment.Bottom;
            textBlock.Width = double.NaN;
            
            // Subrayado adds a black underline drawn with a 0.5-thick pen.
            if (this.Body.Estilo == enumEstiloCampo.Subrayado)
            {
                textBlock.TextDecorations.Add(new TextDecoration(TextDecorationLocation.Underline,new Pen(Brushes.Black, 0.5),2,TextDecorationUnit.FontRecommended, TextDecorationUnit.FontRecommended));
            }
        }

        #region ICloneable Members

        /// <summary>
        /// Copies only the constructor values, so DataContext, Mappings, IsVisible and event
        /// subscribers are not carried over, and header, body and footer are rebuilt.
        /// </summary>
        public virtual object Clone()
        {
            return new FormatoCampo(this.Width, this.NumCaracteres, this.TextAlignment, this.Body.Estilo, this.Valor);
        }

        #endregion
    }
}
