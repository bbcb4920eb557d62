/*
 * Looks up report field ControlTemplates by key in the application resources. The header and
 * footer templates are chosen by the FormatoCampo subtype, and a footer without background takes
 * precedence.
 */
namespace Informes
{
    using System.Windows;
    using System.Windows.Controls;
    public static class TemplatesCampos
    {
        public static ControlTemplate GetHeaderTemplate(FormatoCampo formatoCampo)
        {
            // The first matching type check wins. Any other format, including null, gets the
            // string template.
            if(formatoCampo is FormatoCampoEntero)
                return (ControlTemplate)Application.Current.Resources["HeaderTemplateEntero"];
            if (formatoCampo is FormatoCampoDecimal)
                return (ControlTemplate)Application.Current.Resources["HeaderTemplateDecimal"];
            return (ControlTemplate)Application.Current.Resources["HeaderTemplateString"]; ;
        }

        public static ControlTemplate GetFooterTemplate(FormatoCampo formatoCampo)
        {
            // A footer label without background overrides the field's type. formatoCampo must not
            // be null, because Footer is read first.
            if (formatoCampo.Footer!=null && formatoCampo.Footer.Tipo == enumTipoPieCampo.EtiquetaSinFondo)
                return (ControlTemplate)Application.Current.Resources["FooterTemplateSinFondo"];
            if (formatoCampo is FormatoCampoEntero)
                return (ControlTemplate)Application.Current.Resources["FooterTemplateEntero"];
            if (formatoCampo is FormatoCampoDecimal)
                return (ControlTemplate)Application.Current.Resources["FooterTemplateDecimal"];
            return (ControlTemplate)Application.Current.Resources["FooterTemplateString"]; ;
        }

        /// <summary>
        /// Each property reads the application resources on every access, with no caching, so a
        /// replaced resource is seen on the next read.
        /// </summary>
        public static ControlTemplate GetTemplateCampoString { get { return (ControlTemplate)Application.Current.Resources["TemplateCampoString"]; } }

        public static ControlTemplate GetTemplateCampoFecha {get { return (ControlTemplate)Application.Current.Resources["TemplateCampoFecha"]; }}

        public static ControlTemplate GetTemplateCampoEntero {get {return (ControlTemplate)Application.Current.Resources["TemplateCampoEntero"];}}

        public static ControlTemplate GetTemplateCampoCurrency{get {return (ControlTemplate)Application.Current.Resources["TemplateCampoCurrency"]; }}

        public static ControlTemplate GetTemplateCampoDecimal {get { return (ControlTemplate)Application.Current.Resources["TemplateCampoDecimal"]; }}

        public static ControlTemplate GetTemplateCampoBarraPorcentaje{get {return (ControlTemplate)Application.Current.Resources["TemplateCampoBarraPorcentaje"];}}


        /// <summary>
        /// The resource key is "TemplateCampoBarraAcumulado", so renaming the property does not
        /// change which resource it reads.
        /// </summary>
        public static ControlTemplate GetTemplateCampoAcumulado { get { return (ControlTemplate)Application.Current.Resources["TemplateCampoBarraAcumulado"]; ; } }
    }
    
    
}
