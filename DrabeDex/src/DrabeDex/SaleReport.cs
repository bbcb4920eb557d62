/*
 * Builds the layout of a sale receipt for one Document entirely in the constructor. A header band
 * holds the shop name, document number, terminal, date and seller, followed by a title band for
 * the product columns. A detail band has fields bound to each line, and a summary band shows the
 * total and a barcode. The nested SourceSale is set as the DataContext and supplies the document's
 * lines as detail rows.
 */
using Informes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace DrabeDex
{
  public class SaleReport: Informe
  {
    public SaleReport(Document document)
      : base(350)
    {
      var banda = this.AddBanda();
      // Serie and Number are joined by a spaced dash, so Serie "A" and Number 12 give "A - 12".
      var documentNumber = document.Serie + " - " + document.Number;

      banda.AddFila("TEST SHOP", TextAlignment.Center, enumEstiloCampo.Titulo);
      banda.AddFilaEnBlanco();

      banda.AddFila(string.Format("Document {0}", documentNumber), TextAlignment.Left, enumEstiloCampo.Resaltado);
      banda.AddFilaEnBlanco();

      banda.AddFila(string.Format("Terminal {0}", Environment.MachineName), TextAlignment.Left, enumEstiloCampo.Normal);
      // Prints the day, abbreviated month name and four-digit year, then three spaces and the
      // 24-hour time; the month name follows the current culture.
      banda.AddFila(document.Date.ToString("dd MMM yyyy   HH:mm"), TextAlignment.Left, enumEstiloCampo.Normal);
      banda.AddFila(document.SellerName, TextAlignment.Left, enumEstiloCampo.Normal);
      banda.AddFilaEnBlanco();

      var bandaProductsTitle = this.AddBanda();

      FormatoFila filaTitleProducts = new FormatoFila();
      filaTitleProducts.AddCampo(new FormatoCampo(180, 0, TextAlignment.Left, Informes.enumEstiloCampo.Resaltado, "Description"));
      // The two title columns are 180 and 170 wide, which adds up to the 350 passed to the base
      // constructor.
      filaTitleProducts.AddCampo(new FormatoCampo(170, 0, TextAlignment.Right, Informes.enumEstiloCampo.Resaltado, String.Format("Amount ({0})", document.CurrencyInitials)));
      bandaProductsTitle.AddFila(filaTitleProducts);
      bandaProductsTitle.AddFilaSeparacion();

      var bandaProductDetail = AddBanda();

      var filaDetalle = bandaProductDetail.AddFilaDetalle();
      // These binding paths name properties that each line object supplied through SourceSale.Data
      // must expose: Description, LabelUnitsXPrice and LabelImportWithoutInitials.
      filaDetalle.AddCampo(new FormatoCampo(350, 0, TextAlignment.Left, enumEstiloCampo.Normal, "{Binding Path=Description}"));//350
      filaDetalle.AddCampo(new FormatoCampo(215, 0, TextAlignment.Left, enumEstiloCampo.Normal, "{Binding Path=LabelUnitsXPrice}"));//215      
      filaDetalle.AddCampo(new FormatoCampo(135, 0, TextAlignment.Right, enumEstiloCampo.Normal, "{Binding Path=LabelImportWithoutInitials}"));//135 

      var resumenBanda = this.AddBanda();
      resumenBanda.AddFilaEnBlanco();
      resumenBanda.AddFila("Total:    " + document.LabelTotal, TextAlignment.Right, enumEstiloCampo.Titulo);
      resumenBanda.AddFilaEnBlanco();

      filaDetalle = resumenBanda.AddFila();
      filaDetalle.AddCampo(new FormatoCampoSeparacion(90, 0));
      // The barcode is drawn as EAN-13 from document.GetBarCode(), and the 90-wide blank field
      // before it indents it.
      filaDetalle.AddCampo(new FormatoCampoCodigoBarras(200, TextAlignment.Left, Informes.enumEstiloCampo.Titulo, Informes.TipoCodigoBarras.EAN13, document.GetBarCode()));

      resumenBanda.AddFilaEnBlanco();
      resumenBanda.AddFilaEnBlanco();
      resumenBanda.AddFilaEnBlanco();
      resumenBanda.AddFila(".", TextAlignment.Left, enumEstiloCampo.Normal);

      this.DataContext = new SourceSale(document);
    }

    public override void Generar()
    {

    }

    public class SourceSale : Informes.ISourceInforme
    {
      private Document document;
      public SourceSale(Document document)
      {
        this.document = document;
      }

      /// <summary>
      /// Data can only be read; assigning to it throws NotSupportedException.
      /// </summary>
      public IEnumerable<object> Data
      {
        get
        {
          return GetData();
        }
        set
        {
          throw new NotSupportedException();
        }
      }

      public IFiltroInforme Filtro
      {
        get
        {
          throw new NotSupportedException();
        }
        set
        {
          throw new NotSupportedException();
        }
      }

      public IMappingCamposInforme Mappings
      {
        get
        {
          return null;
        }
        set { }
      }

      private IEnumerable<object> GetData()
      {
        // Each read of Data copies the document's lines into a new list, so the report sees the
        // lines as they are at that moment.
        return document.Lines.Cast<Object>().ToList();
      }
    }
  }
}
