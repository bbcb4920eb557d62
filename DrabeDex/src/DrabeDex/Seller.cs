/*
 * Holds a seller's id, name and image as a bindable object. Name and Image raise change
 * notification through the base class's SendPropertyChanged, while IdSeller does not.
 */
using EPELSA;
using System.Windows.Media.Imaging;
using System.Windows;

namespace DrabeDex
{
    public class Seller : NotifyPropertyClass
    {
        int idSeller;
        private string name;
        private BitmapImage image;

        public int IdSeller
        {
            get { return idSeller; }
            set { idSeller = value; }
        }

        public string Name
        {
            get { return name; }
            set 
            {
                name = value;
                // The string must match the property name exactly for bindings to refresh.
                this.SendPropertyChanged("Name");
            }
        }

        public BitmapImage Image
        {
            get { return image; }
            set
            {
                image = value;
                this.SendPropertyChanged("Image");
            }
        }
    }
}
