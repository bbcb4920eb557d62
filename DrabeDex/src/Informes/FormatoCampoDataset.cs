/*
 * A field format that binds an element to a single column of a DataRow. The row's value at
 * IndicePropiedadIndexada becomes the element's DataContext, and the path is then bound relative
 * to that value. When DataContext is not a DataRow, no binding is made.
 */
using System.Windows;

namespace Informes
{
    public class FormatoCampoDataset : FormatoCampo
    {
        #region Constructor

        public FormatoCampoDataset(double width,
                                   int numCaracteres,
                                   enumEstiloCampo estilo,
                                   System.Windows.TextAlignment textAlignment,
                                   string valor,
                                   int indicePropiedadIndexada) :
            base(width, numCaracteres, textAlignment, estilo, valor)
        {
            IndicePropiedadIndexada = indicePropiedadIndexada;
        }

        #endregion

        public int IndicePropiedadIndexada { get; set; }

        protected override void CrearBinding(DependencyObject element, DependencyProperty dp, string pathValue, object converter)
        {
            HelperReflexion r = new HelperReflexion();

            if (DataContext is System.Data.DataRow)
            {
                // The Binding created next has no Source of its own, so WPF resolves pathValue
                // against this column value.
                r.SetValueByPropertyName(element, "DataContext", (DataContext as System.Data.DataRow)[IndicePropiedadIndexada]);

                System.Windows.Data.Binding b = new System.Windows.Data.Binding(pathValue);

                System.Windows.Data.BindingOperations.SetBinding(element, dp, b);
            }
        }

        public override object Clone()
        {
            // MemberwiseClone is shallow, so reference-type members are shared with the original.
            return MemberwiseClone();
        }
    }
}
