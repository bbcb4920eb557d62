/*
 * Holds one sale line and turns its numbers into printable text: amounts with a currency code on
 * either side, a units-times-price caption and a 13-character barcode. All formatting uses
 * GetMask(decimalPoints), and GetBarCode works from LabelImport's text, so the currency settings
 * also shape the barcode. No value is cached; every label is computed on each read.
 */
using System;
using System.Linq;
using System.Text;
using System.Globalization;

namespace DrabeDex
{
    public class DocumentLine
    {
        public int IdDocumentLine { get; set; }
        public int IdDocument { get; set; }
        public int IdItem { get; set; }
        public string Description { get; set; }
        public decimal Units { get; set; }
        public bool IsWeight { get; set; }
        public decimal Price { get; set; }
        public decimal Import { get; set; }

        public string Terminal { get; set; }
        public long IdTransaction { get; set; }

        /// <summary>
        /// A null Terminal prints as empty, giving " - 42".
        /// </summary>
        public string Transaction { get { return string.Format("{0} - {1}", Terminal, IdTransaction); } }

        public string currencyInitials { get; set; }

        public int decimalPoints { get; set; }

        /// <summary>
        /// 2 gives "#0.00"; 0 or a negative value gives "#0", with no thousands grouping.
        /// </summary>
        private string GetMask(int decimals)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("#0");
            if (decimals > 0)
            {
                sb.Append(".");
                for (int i = 0; i < decimals; i++)
					sb.Append("0");
            }
            return sb.ToString();
        }
        /// <summary>
        /// Puts currencyInitials before or after the masked value, with a space between.
        /// </summary>
        private string ImportToString(decimal value)
        {
            string mask = GetMask(decimalPoints);
            if (currencyInitialsBefore)
                return string.Format("{0} {1}", currencyInitials, value.ToString(mask));
            else
                return string.Format("{0} {1}", value.ToString(mask), currencyInitials);
        }

        /// <summary>
        /// Indica si el iniciales de la moneda se muestran antes del importe
        /// </summary>
        public bool currencyInitialsBefore { get; set; }

        /// <summary>
        /// Builds a 13-character code: the "22" prefix, the item id as five digits, five digits of
        /// the amount and a check digit. An amount below 0 or with more than five digits (above
        /// 999.99 with two decimals) gives an empty string.
        /// </summary>
        public string GetBarCode()
        {
            // Import, scaled to the smallest unit, must fit in five digits: 12.50 with 2 decimals
            // is 1250.
            if (Import < 0 || Import * (decimal)Math.Pow(10, decimalPoints) > 99999)
            {
                return "";
            }

            string barcode = "22";

            barcode += IdItem.ToString("00000");

            // Example: IdItem 42, Import 12.50, 2 decimals, "EUR" after: "12.50 EUR" becomes
            // "1250", padded to "01250", giving "220004201250" before the check digit.
            string importe = LabelImport.Replace(",", "");
            importe = importe.Replace(".", "");
            // The mask formats with the current culture, whose separator may be neither '.' nor
            // ','.
            importe = importe.Replace(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator, "");
            if (!string.IsNullOrEmpty(currencyInitials))
                importe = importe.Replace(currencyInitials, "");
            importe = importe.Trim();

            if (importe.Length < 5)
            {
                int veces = 5 - importe.Length;
                for (int i = 0; i < veces; i++)
                {
                    importe = importe.Insert(0, "0");
                }
                barcode += importe;
            }
            else
            {
                barcode += importe.Substring(0, 5);
            }

            // HelperString computes the check digit from the 12 characters built so far.
            barcode += HelperString.GetEAN13DigitControl(barcode);
            return barcode;
        }


        /// <summary>
        /// Weighed items show kg with three decimals; others show "NW" and whole units. The code
        /// always trails here, ignoring currencyInitialsBefore.
        /// </summary>
        public string LabelUnitsXPrice
        {
            get 
            {
                string mask = GetMask(decimalPoints);
                if (IsWeight)
                {
                    return string.Format("{0} kg x {1} {2}", Units.ToString("#0.000"), Price.ToString(mask), currencyInitials);
                }
                else
                {
                    return string.Format("NW {0} x {1} {2} ", Units.ToString("#0"), Price.ToString(mask), currencyInitials);
                }
            }
        }

        public string LabelImport
        {
            get
            {
                return ImportToString(Import);
            }
        }

        public string LabelPrice
        {
            get
            {
                return ImportToString(Price);
            }
        }

        public string LabelImportWithoutInitials
        {
            get
            {
                string mask = GetMask(decimalPoints);
                return Import.ToString(mask);                                
            }
        }

        /// <summary>
        /// Today plus 15 days, recomputed on each read.
        /// </summary>
        public DateTime CaducityDate
        {
            get
            {
                return DateTime.Today.AddDays(15);
            }
        }
    }
}
