namespace Informes
{
    /// <summary>
    /// Integer field. The base constructor already picks the integer header and footer templates
    /// for this type; the body gets the integer template.
    /// </summary>
    public class FormatoCampoEntero : FormatoCampoNumerico
    {
        public FormatoCampoEntero()
        {
            Body.Template = TemplatesCampos.GetTemplateCampoEntero;
        }
    }
}
