using System;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Data;

namespace Informes
{
    /// <summary>
    /// Formato especial para el campo que guarda los importes de venta
    /// </summary>
    public class FormatoCampoCurrency : FormatoCampoDecimal
    {
        /// <summary>
        /// Inicializa una nueva instancia de la clase <see cref="FormatoCampoCurrency"/>.
        /// </summary>
        /// <param name="width">Anchura mínimia deseada para el campo</param>
        /// <param name="numCaracteres">Núnero de caracteres ocupados por el campo de texto</param>
        /// <param name="estilo">Estilo del campo</param>
        /// <param name="valor">Valor por defecto que contiene el campo</param>
        /// <param name="moneda">Moneda utilizada para formatear el contenido del campo</param>
        /// <param name="mostrarInicialesMoneda">Indica si hay que mostrar las iniciales de la moneda en el campo</param>
        /// <param name="noImprimirSiEsCero">
        /// Indica si hay que poner a empty el contenido del campo en vez de mostrar 0
        /// cuando el campo contenga un decimal igual a cero.
        /// Esta propiedad desplazará a PredeterminarBlancoSiEsCero
        /// cuando el campo se inicialize. Es decir, tendra prioridad sobre PredeterminarBlancoSiEsCero y por
        /// tanto si tiene valor true ignorará el valor FormatearComoPorcentaje.
        /// </param>
        public FormatoCampoCurrency(double width, int numCaracteres, enumEstiloCampo estilo, string valor, IMoneda moneda, bool mostrarInicialesMoneda, bool noImprimirSiEsCero)
            : base(width, numCaracteres, estilo, valor, enumTipoFormateo.Importe,moneda.Decimales)
        {
            // The base initializer already read moneda.Decimales as the precision, so a null
            // moneda fails there, before any of these lines run.
            this.Header.Template = TemplatesCampos.GetHeaderTemplate(this);
            this.Footer.Template = TemplatesCampos.GetFooterTemplate(this);
            this.Body.Template = TemplatesCampos.GetTemplateCampoCurrency;

            this.Moneda = moneda;
            this.MostrarInicialesMoneda = mostrarInicialesMoneda;
            this.NoImprimirSiEsCero = noImprimirSiEsCero;
        }

        /// <summary>
        /// Moneda que se utiliza para formatear los datos que contiene el campo
        /// </summary>
        public IMoneda Moneda { get; set; }

        /// <summary>
        /// Indica si hay que mostrar las iniciales de la moneda en el campo
        /// </summary>
        public bool MostrarInicialesMoneda { get; set; }

        /// <summary>
        /// Se utiliza para establecer los datos del binding sobre 2 fuentes de datos:
        /// Una el valor en cuestión:decimal, y 2 la moneda.
        /// </summary>
        /// <param name="element">Elemento sobre el que establecer el binding</param>
        /// <param name="dp">Propiedad de dependencia sobre la que establecer el binding</param>
        /// <param name="pathValue">Contiene la informacion del campo relacionado : {Binding Path=<campo>} </param>
        /// <param name="converter">Convertidor del binding</param>
        protected override void CrearBinding(DependencyObject element, DependencyProperty dp, string pathValue, object converter)
        {
            // Sets DataContext by property name, so this works on any element type that exposes
            // that property.
            HelperReflexion helperReflexion = new HelperReflexion();

            // Si el converter no se ha especificado explícitamente, se utilizará el Importe Converter
            if (converter == null)
            {
                // Any converter passed in must implement IMultiValueConverter, because the
                // MultiBinding below casts it; another type throws InvalidCastException.
                converter = new ImporteMonedaToStringConverter();
            }

            Binding binding1 = null;
            Binding binding2 = null;

            // Gives the element this field's DataContext so that binding1's path resolves against
            // the same data; when it is null, the element keeps the context it inherits.
            if (this.DataContext != null)
            {
                helperReflexion.SetValueByPropertyName(element, "DataContext", this.DataContext);
            }

            // The path is taken from the "{Binding Path=...}" text; when Mappings exists, the
            // field name is translated through it first.
            string campoBinding = (Mappings == null) ?
                HelperBinding.GetBindingPath(pathValue) : Mappings.GetNombreCampo(HelperBinding.GetBindingPath(pathValue));

            binding1 = new Binding(campoBinding);

            MultiBinding multiBinding = new MultiBinding();

            // Y binding2 la fuente de datos
            binding2 = new Binding("Moneda");
            // The source is this field, not the data context, so the converter always receives
            // this field's Moneda.
            binding2.Source = this;

            // Order matters: the converter gets the amount as values[0] and the currency as
            // values[1].
            multiBinding.Bindings.Add(binding1);
            multiBinding.Bindings.Add(binding2);
            multiBinding.Converter = (IMultiValueConverter)converter;

            // Ahora, compruebo si con este campo se activan las propidades que indican
            // como expresar en el campo los valores nulos
            if (this.NoImprimirSiEsCero)
            {
                // Takes priority over TextoAImprimirSiEsCero; the converter receives the fixed
                // token "CeroEnBlanco" instead of replacement text.
                multiBinding.ConverterParameter = "CeroEnBlanco";
            }
            else if (!string.IsNullOrEmpty(this.TextoAImprimirSiEsCero))
            {
                // If neither option is set, ConverterParameter stays null.
                multiBinding.ConverterParameter = this.TextoAImprimirSiEsCero;
            }

            // Creo el enlace que se utilizará para imprimir el valor en formato cadena
            BindingOperations.SetBinding(element, dp, multiBinding);
        }

        /// <summary>
        /// Crea una nueva instancia de <see cref="FormatoCampoCurrency"/> que es copia de esta instancia.
        /// </summary>
        /// <returns>
        /// Nuevo objeto que es una copia de esta instancia.
        /// </returns>
        public override object Clone()
        {
            // Shallow copy: the clone shares the same Moneda instance and every other reference
            // member with the original.
            return this.MemberwiseClone();
        }
    }
}
