/*
 * Builds a fixed in-memory catalogue of eight Items when constructed, with ids 1 to 8. Each has a
 * description, a price, a SaleType, an image taken from the application's resources and, for all
 * but one, a barcode. Because the class derives from List<Item>, callers use it directly as the
 * item collection.
 */
using System.Collections.Generic;
using EPELSA;
using System.Windows.Media.Imaging;
using System.Windows;

namespace DrabeDex
{
    public class ItemsList : List<Item>
    {
        /// <summary>
        /// This must run inside a WPF application, because every image lookup goes through
        /// Application.Current. The (BitmapImage) cast throws if a resource key maps to an object
        /// of another type.
        /// </summary>
        public ItemsList()
        {
            Item item;

            // A new Item is created before each entry; reusing one object would add the same
            // reference eight times, and every entry would show the last values set.
            item = new Item();
            item.IdItem = 1;
            item.Description = "Banana";
            item.Image = (BitmapImage)Application.Current.Resources["Item_Banana"];
            // Prices are decimal literals (M suffix), so amounts like 2.30 stay exact; items 1 to
            // 4 use SaleType.PesoFijo and items 5 to 8 use SaleType.Unidad.
            item.Price = 2.30M;
            item.SaleType = SaleType.PesoFijo;
            item.BarCode = "842268804332";
            this.Add(item);

            // Avocado gets no BarCode assignment, so it keeps whatever default Item gives that
            // property.
            item = new Item();
            item.IdItem = 2;
            item.Description = "Avocado";
            item.Image = (BitmapImage)Application.Current.Resources["Item_Aguacate"];
            item.Price = 3.85M;
            item.SaleType = SaleType.PesoFijo;
            this.Add(item);

            item = new Item();
            item.IdItem = 3;
            item.Description = "Orange";
            item.Image = (BitmapImage)Application.Current.Resources["Item_Orange"];
            item.Price = 2.40M;
            item.SaleType = SaleType.PesoFijo;
            item.BarCode = "231268800999";
            this.Add(item);

            item = new Item();
            item.IdItem = 4;
            item.Description = "Lemon";
            item.Image = (BitmapImage)Application.Current.Resources["Item_Lemon"];
            item.Price = 1.85M;
            item.SaleType = SaleType.PesoFijo;
            item.BarCode = "231268801234";
            this.Add(item);

            item = new Item();
            item.IdItem = 5;
            item.Description = "Coffee";
            item.Image = (BitmapImage)Application.Current.Resources["Item_Coffee"];
            item.Price = 2.00M;
            item.SaleType = SaleType.Unidad;
            item.BarCode = "842268802378";
            this.Add(item);

            item = new Item();
            item.IdItem = 6;
            item.Description = "Black Tea";
            item.Image = (BitmapImage)Application.Current.Resources["Item_BlackTea"];
            item.Price = 1.75M;
            item.SaleType = SaleType.Unidad;
            item.BarCode = "842268802332";
            this.Add(item);

            item = new Item();
            item.IdItem = 7;
            item.Description = "Baguette";
            item.Image = (BitmapImage)Application.Current.Resources["Item_Baguette"];
            item.Price = 1.10M;
            item.SaleType = SaleType.Unidad;
            item.BarCode = "842268807654";
            this.Add(item);

            item = new Item();
            item.IdItem = 8;
            item.Description = "Croissant";
            item.Image = (BitmapImage)Application.Current.Resources["Item_Croissant"];
            item.Price = 0.75M;
            item.SaleType = SaleType.Unidad;
            item.BarCode = "842268801111";
            this.Add(item);
        }
    }
}
