using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DrabeDex
{
    /// <summary>
    /// A seller's ticket or a label: a header and its lines. The total becomes display text using
    /// the currency initials and decimal count set through SetCurrency.
    /// </summary>
    public class Document
    {
        public Document()
        {
            Lines = new List<DocumentLine>();
        }

        public int IdDocument { get; set; }
        public int IdSeller { get; set; }
        public string SellerName { get; set; }
        public string Serie { get; set; }
        public int Number { get; set; }
        public decimal Total { get; set; }
        public DateTime Date { get; set; }
        public bool IsClosed { get; set; }

        /// <summary>
        /// True when the document lives in the local database, false when it lives on the server.
        /// </summary>
        public bool IsLocal { get; set; }
        /// <summary>
        /// True until the document has been inserted with its first line.
        /// </summary>
        public bool IsNew { get; set; }
        /// <summary>
        /// Numbers the document in the server series ("S001", "SLab01") even when stored locally.
        /// </summary>
        public bool IsInServer { get; set; }

        public List<DocumentLine> Lines { get; set; }

        private string currencyInitials;
        private bool currencyInitialsBefore;
        private int decimalPoints;

        public string CurrencyInitials { get { return currencyInitials; } }

        /// <summary>
        /// Total = sum of the lines' Import.
        /// </summary>
        public void CalcTotal()
        {
            Total = Lines.Sum(line => line.Import);
        }

        /// <summary>
        /// Sets the currency on the document and on every line it holds now.
        /// </summary>
        public void SetCurrency(string initials, bool initialsBefore, int decimals)
        {
            currencyInitials = initials;
            currencyInitialsBefore = initialsBefore;
            decimalPoints = decimals;
            foreach (DocumentLine line in Lines)
            {
                line.currencyInitials = initials;
                line.currencyInitialsBefore = initialsBefore;
                line.decimalPoints = decimals;
            }
        }

        /// <summary>
        /// For example, 2 gives "#0.00" and 0 or less gives "#0".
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
        /// A single space goes between the amount and the initials, for example "€ 12.50" or "12.50
        /// €".
        /// </summary>
        public string LabelTotal
        {
            get
            {
                string mask = GetMask(decimalPoints);
                if (currencyInitialsBefore)
                    return string.Format("{0} {1}", currencyInitials, Total.ToString(mask));
                else
                    return string.Format("{0} {1}", Total.ToString(mask), currencyInitials);
            }
        }

        /// <summary>
        /// Builds a 13-character code as DocumentLine.GetBarCode does for a line: the "22" prefix,
        /// the document number as five digits, five digits of the total and a check digit. A total
        /// below 0 or with more than five digits (above 999.99 with two decimals) gives an empty
        /// string.
        /// </summary>
        public string GetBarCode()
        {
            if (Total < 0 || Total * (decimal)Math.Pow(10, decimalPoints) > 99999)
            {
                return "";
            }

            string barcode = "22";
            barcode += (Number % 100000).ToString("00000");

            // The digits are taken from the display text, without separators or initials.
            string importe = LabelTotal.Replace(",", "").Replace(".", "");
            importe = importe.Replace(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator, "");
            if (!string.IsNullOrEmpty(currencyInitials))
                importe = importe.Replace(currencyInitials, "");
            importe = importe.Trim();

            // Shorter results are left-padded with zeros. Longer ones keep their first five
            // characters.
            if (importe.Length < 5)
                barcode += importe.PadLeft(5, '0');
            else
                barcode += importe.Substring(0, 5);

            barcode += HelperString.GetEAN13DigitControl(barcode);
            return barcode;
        }
    }
}
