/*
 * Holds one command entry for a bindable list: an id, title, subtitle, image, and flags for
 * default, right alignment, selection, selection group, visibility, enabled state and whether it
 * may be selected. Each setter stores its field and calls SendPropertyChanged with the property
 * name, but Id and SelectionGroup do so only when the value really changes. The image is either
 * given directly or looked up by resource key through NombreImagen, which then sets Imagen.
 * CanSelectItem also clears IsSelected when selection is turned off.
 */
using System.ComponentModel;
using System.Windows.Media.Imaging;
using System.Windows;

namespace DrabeDex
{
    public class Comando : NotifyPropertyClass, IComando, INotifyPropertyChanged
    {
        private int id;
        private string titulo;
        private string subTitulo;
        private BitmapImage imagen;
        private string nombreImagen;
        private bool porDefecto;
        private bool alineacionDerecha;
        private bool isSelected;
        private int selectionGroup;
        /// <summary>
        /// Visible, enabled and selectable start true; every other field starts at its default of
        /// null, false or 0, which is all the parameterless constructor leaves.
        /// </summary>
        private bool isVisible = true;
        private bool isEnabled = true;
        private bool canSelectItem = true;

        public Comando()
        {
        }

        /// <summary>
        /// Title, subtitle and image key are empty strings here; see NombreImagen for what an empty
        /// key does.
        /// </summary>
        public Comando(int id)
            : this(id, "", "", "", false) {   
        }

        public Comando(int id, string titulo)
            : this(id, titulo, "", "", false)
        {   
        }

        /// <summary>
        /// Imagen is set through the property, so a change notification is raised, but nombreImagen
        /// stays null, so this entry has no resource key.
        /// </summary>
        public Comando(int id, string titulo, BitmapImage imagen)
        {
            this.id = id;
            this.titulo = titulo;
            this.Imagen = imagen;
        }

        // Constructor para crear comando a partir de la ruta de la imagen
        public Comando(int id, string titulo, string imagePath)
            : this(id, titulo, "", imagePath, false)
        {
        }

        // Constructor para crear comando a partir de la ruta de la imagen
        public Comando(int id, string titulo, string imagePath, bool alineacionDcha)
            : this(id, titulo, "", imagePath, alineacionDcha)
        {
        }

        // Constructor para crear comando a partir de la ruta de la imagen
        public Comando(int id, string titulo, string subtitulo, string imagePath, bool alineacionDcha)
        {
            // Fields are written directly, so no notifications are raised; only the image goes
            // through a setter, and for an empty path NombreImagen sets Imagen to null.
            this.id = id;
            this.titulo = titulo;
            this.subTitulo = subtitulo;
            this.NombreImagen = imagePath;
            this.alineacionDerecha = alineacionDcha;
        }

        #region Sellers

        public int Id
        {
            get { return id; }
            set
            {
                // Notifies only on a real change, unlike Titulo, SubTitulo and the bool setters,
                // which notify even when the same value is written again.
                if (id != value)
                {
                    id = value;
                    this.SendPropertyChanged("Id");
                }
            }
        }

        public string Titulo
        {
            get { return titulo; }
            set 
            { 
                titulo = value;
                this.SendPropertyChanged("Titulo");
            }
        }

        public string SubTitulo
        {
            get { return subTitulo; }
            set
            {
                subTitulo = value;
                this.SendPropertyChanged("SubTitulo");
            }
        }

        public BitmapImage Imagen
        {
            get { return imagen; }
            set 
            {               
                imagen = value;              
                this.SendPropertyChanged("Imagen");
            }
        }

        public string NombreImagen
        {
            get { return nombreImagen; }
            set 
            {
                // The key is stored only when it differs and an Application exists; without
                // Application.Current, as outside a running WPF app, the call is ignored and both
                // key and image stay as they were.
                if (nombreImagen != value && Application.Current != null)
                {
                    nombreImagen = value;
                    // A non-empty key indexes the application's resources: a missing key gives a
                    // null image, and a resource that is not a BitmapImage makes the cast throw.
                    // Example: "Img_OnLine" loads that resource, while "" or null clears Imagen.
                    if (!string.IsNullOrEmpty(nombreImagen))
                        Imagen = (BitmapImage)Application.Current.Resources[nombreImagen];
                    else Imagen = null;
                }
            }
        }

        public bool IsVisible
        {
            get { return isVisible; }
            set
            {
                isVisible = value;
                this.SendPropertyChanged("IsVisible");
            }
        }

        public bool IsEnabled
        {
            get { return isEnabled; }
            set
            {
                isEnabled = value;
                this.SendPropertyChanged("IsEnabled");
            }
        }


        public bool PorDefecto
        {
            get { return porDefecto; }
            set 
            { 
                porDefecto = value;
                this.SendPropertyChanged("PorDefecto");
            }
        }

        public bool IsSelected
        {

            get { return isSelected; }
            set 
            { 
                isSelected = value;
                this.SendPropertyChanged("IsSelected");
            }
        }

        public bool AlineacionDerecha
        {
            get { return alineacionDerecha; }
            set
            {
                alineacionDerecha = value;
                this.SendPropertyChanged("AlineacionDerecha");
            }
        }

        public int SelectionGroup
        {
            get { return selectionGroup; }
            set
            {
                if (selectionGroup != value)
                {
                    selectionGroup = value;
                    this.SendPropertyChanged("SelectionGroup");
                }
            }
        }

        public bool CanSelectItem
        {
            get { return canSelectItem; }
            set
            {
                if (canSelectItem != value)
                {
                    canSelectItem = value;
                    // Selection is cleared before CanSelectItem is announced, so listeners see
                    // IsSelected go false first; turning selection back on does not restore it.
                    if (this.IsSelected && !canSelectItem)
                    {
                        IsSelected = false;
                    }
                    this.SendPropertyChanged("CanSelectItem");
                }
            }
        }

        #endregion Sellers
    }
}
