using System.Collections;
using System.Collections.Generic;

namespace Informes
{
    /// <summary>
    /// Expands a band's detail row: one row per item of the detail's data, each with copies of
    /// the detail's fields bound to that item.
    /// </summary>
    public class FilasBuilder
    {
        /// <summary>
        /// Rows built before are removed first, so building again with new data replaces them.
        /// </summary>
        public void Build(BandaInforme banda, FormatoFila detalle)
        {
            banda.RemoveFilasDetalle();

            ISourceInforme source = banda.DataContext as ISourceInforme;
            foreach (object item in (IEnumerable)detalle.DataContext)
            {
                List<FormatoCampo> campos = new List<FormatoCampo>();
                foreach (FormatoCampo campo in detalle.Campos)
                {
                    campos.Add((FormatoCampo)campo.Clone());
                }

                FormatoFila fila = new FormatoFila(campos, item);
                fila.Tipo = detalle.Tipo;
                fila.IsAutoGenerada = true;
                if (source != null)
                    fila.Mappings = source.Mappings;
                banda.AddFila(fila);
            }
        }
    }
}
