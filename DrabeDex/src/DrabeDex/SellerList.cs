using System.Collections.Generic;
using System.Windows.Media.Imaging;
using System.Windows;

namespace DrabeDex
{
    /// <summary>
    /// The fixed sellers of the sale region, built entirely in the constructor. Sibling of
    /// ItemsList, with the same need for the application's resources.
    /// </summary>
    public class SellerList : List<Seller>
    {
        public SellerList()
        {
            Seller seller;

            // IdSeller values run 1 to 3 with no repeats; each seller has its own open document.
            seller = new Seller();
            seller.IdSeller = 1;
            seller.Name = "Seller 1";
            seller.Image = (BitmapImage)Application.Current.Resources["Img_Seller1"];
            this.Add(seller);

            seller = new Seller();
            seller.IdSeller = 2;
            seller.Name = "Seller 2";
            seller.Image = (BitmapImage)Application.Current.Resources["Img_Seller2"];
            this.Add(seller);

            seller = new Seller();
            seller.IdSeller = 3;
            seller.Name = "Seller 3";
            seller.Image = (BitmapImage)Application.Current.Resources["Img_Seller3"];
            this.Add(seller);
        }
    }
}
