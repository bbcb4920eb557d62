/*
 * Observable product record for WPF binding. Description, Image, Price and SaleType raise change
 * notification through SendPropertyChanged from the NotifyPropertyClass base, while IdItem and
 * BarCode are plain auto-properties.
 */
using System;
using System.Windows.Media.Imaging;
using EPELSA;
namespace DrabeDex
{
    public class Item : NotifyPropertyClass
    {
        #region Variables
        private string description;
        private BitmapImage image;
        private decimal price;
        private SaleType saleType;
        #endregion

        #region Propiedades
        public int IdItem { get; set; }
        public String Description
        {
            get
            {
                return this.description;
            }
            set
            {
                this.description = value;
                // The string passed must match the property name exactly, or bound views will not
                // refresh.
                SendPropertyChanged("Description");
            }
        }
        public BitmapImage Image
        {
            get
            {
                return image;
            }
            set
            {
                this.image = value;
                SendPropertyChanged("Image");
            }
        }
        public decimal Price
        {
            get
            {
                return this.price;
            }
            set
            {
                this.price = value;
                // Any decimal is accepted, including zero or negative values; no range is enforced
                // here.
                SendPropertyChanged("Price");
            }
        }
        /// <summary>
        /// Setting BarCode raises no notification, so a view bound to it will not update after a
        /// later change.
        /// </summary>
        public string BarCode { get; set; }
        public SaleType SaleType
        {
            get
            {
                return this.saleType;
            }
            set
            {
                this.saleType = value;
                SendPropertyChanged("SaleType");
            }
        }
        #endregion
    }
}
