/*
 * A right-aligned numeric field format whose body template depends on the formatting type.
 * Importe, Unidades and None use the decimal template, and Porcentaje uses the percentage-bar
 * template. The full constructor sets the header and footer templates and then the body template.
 * Setting TipoFormateo through this class also replaces the body template.
 */
using System.Windows;

namespace Informes
{
    public class FormatoCampoDecimal : FormatoCampoNumerico
    {
        /// <summary>
        /// This constructor sets no templates itself, so Body.Template is only chosen once
        /// TipoFormateo is assigned.
        /// </summary>
        public FormatoCampoDecimal()
        {

        }

        #region Constructor

        public FormatoCampoDecimal(double width,
                                   int numCaracteres,
                                   enumEstiloCampo estilo,
                                   string valor,
                                   enumTipoFormateo tipoFormateo,
                                   int numDecimales
            ) :
            base(enumTipoFormatoCampo.Campo,
                 width,
                 numCaracteres,
                 System.Windows.TextAlignment.Right,
                 estilo,
                 valor)
        {

            Header.Template = TemplatesCampos.GetHeaderTemplate(this);
            Footer.Template = TemplatesCampos.GetFooterTemplate(this);

            SetTemplate(tipoFormateo);
            // The base property is written directly, so the template is not set a second time as
            // it would be through this class's setter.
            base.TipoFormateo = tipoFormateo;
            NumDecimales = numDecimales;
        }

        #endregion

        /// <summary>
        /// This property hides the base one, so an assignment made through a base-typed reference
        /// does not change the template.
        /// </summary>
        public enumTipoFormateo TipoFormateo
        {
            get { return base.TipoFormateo; }

            set
            {
                base.TipoFormateo = value;
                SetTemplate(TipoFormateo);
            }
        }

        public int NumDecimales { get; set; }

        public override object Clone()
        {
            return MemberwiseClone();
        }
        private void SetTemplate(enumTipoFormateo tipo)
        {
            // Any other enum value leaves Body.Template unchanged.
            switch (tipo)
            {
                case enumTipoFormateo.Importe:
                case enumTipoFormateo.Unidades:
                case enumTipoFormateo.None:
                    Body.Template = TemplatesCampos.GetTemplateCampoDecimal;
                    break;

                case enumTipoFormateo.Porcentaje:
                    Body.Template = TemplatesCampos.GetTemplateCampoBarraPorcentaje;
                    break;
            }
        }
    }
}
