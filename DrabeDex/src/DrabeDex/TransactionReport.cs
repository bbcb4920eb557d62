/*
 * Builds a printable report of one transaction on the Informes base class. The constructor lays
 * out three bands: a centred title with the transaction id plus a blank row, a detail band with
 * two bound fields, and a footer of two blank rows. The nested DataSource is set as DataContext.
 * It supplies label/value row objects whose Titulo and Valor properties the two detail fields bind
 * to by name.
 */
using System;
using System.Collections.Generic;

using Entities = EPELSA;
using Informes;
using System.Windows.Documents;
using System.Windows;

namespace DrabeDex
{
   public class TransactionReport: Informe
   {
      /// <summary>
      /// The detail fields bind to these property names, so renaming Titulo or Valor breaks the
      /// binding paths in the constructor.
      /// </summary>
      private class Data
      {
         public Data(string titulo, string valor)
         {
            Titulo = titulo;
            Valor = valor;
         }

         public string Titulo { get; set; }
         public string Valor { get; set; }
      }

      /// <summary>
      /// Captures the transaction, the decimal count and the currency initials; a new row list is
      /// built each time Data is read.
      /// </summary>
      public class DataSource: ISourceInforme
      {
         private Entities.Transaction transaction;
         private int decimales;
         private string currencyInitials;

         public DataSource(Entities.Transaction transaction, int decimales, string currencyInitials)
         {
            this.transaction = transaction;
            this.decimales = decimales;
            this.currencyInitials = currencyInitials;
         }

         public IEnumerable<object> Data
         {
            get
            {
               return GetData();
            }
            set
            {
               throw new NotImplementedException();
            }
         }

         public IFiltroInforme Filtro
         {
            get
            {
               throw new NotImplementedException();
            }
            set
            {
               throw new NotImplementedException();
            }
         }

         public IMappingCamposInforme Mappings
         {
            get
            {
               return null;
            }
            set
            {
            }
         }

         /// <summary>
         /// Rows come in a fixed order: Date, Units or Weight, Price, Import, Item, Is Return.
         /// Units above zero are shown as whole units; otherwise the weight is shown with three
         /// decimals, so 1.25 becomes "1.250 kg". Price and Import share the mask derived from
         /// decimales, and Price adds "/kg" after the currency initials.
         /// </summary>
         private IEnumerable<object> GetData()
         {
            string mascaraNumerica = HelperString.GetMascaraNumerica(decimales);
            IList<object> rows = new List<object>();
            rows.Add(new Data("Date", transaction.Date.ToString("dd, MMM yyyy  HH:mm")));
            if (transaction.Units > 0)
            {
               rows.Add(new Data("Units", transaction.Units.ToString("#0")));
            }
            else
            {
               rows.Add(new Data("Weight", transaction.Weight.ToString("#0.000") + " kg"));
            }
            rows.Add(new Data("Price", transaction.Price.ToString(mascaraNumerica) + string.Format(" {0}/kg", currencyInitials)));
            rows.Add(new Data("Import", transaction.Import.ToString(mascaraNumerica) + " " + currencyInitials));
            rows.Add(new Data("Item", transaction.IdItem.ToString()));
            rows.Add(new Data("Is Return", transaction.IsReturn ? "Yes" : "No"));
            return rows;
         }
      }

      public TransactionReport(Entities.Transaction transaction, int decimales, string currencyInitials):
         base(350)
      {
         Informes.BandaInforme bandaCabecera = AddBanda();         

         bandaCabecera.AddFila("Transaction: " + transaction.IdTransaction.ToString(), System.Windows.TextAlignment.Center, Informes.enumEstiloCampo.Titulo);
         bandaCabecera.AddFilaEnBlanco();

         Informes.BandaInforme bandaDetalle = AddBanda();
         Informes.FormatoFila formatoFila = bandaDetalle.AddFilaDetalle();
         // The two field widths, 170 and 180, add up to the 350 passed to the base constructor.
         formatoFila.AddCampo(new Informes.FormatoCampo(170, 20, System.Windows.TextAlignment.Left, Informes.enumEstiloCampo.Normal, "{Binding Path=Titulo}"));
         formatoFila.AddCampo(new Informes.FormatoCampo(180, 50, System.Windows.TextAlignment.Right, Informes.enumEstiloCampo.Resaltado, "{Binding Path=Valor}"));

         this.DataContext = new TransactionReport.DataSource(transaction, decimales, currencyInitials);

         Informes.BandaInforme bandaPie = AddBanda();
         bandaPie.AddFilaEnBlanco();
         bandaPie.AddFilaEnBlanco();
      }

      public override void Generar()
      {
      }
   }
}
