/*
 * Describes one report row as a list of field formats and turns it into WPF elements inside a
 * StackPanel. The row's Tipo picks the layout: a fixed-height blank, a scaled image, a separator
 * line, or text fields that wrap across several Grids when their widths exceed the panel width.
 * Setting DataContext hands the context to fields that have none, and setting Mappings hands the
 * mappings to the fields present at that moment. CrearFrameworkElements records each element it
 * adds, so EliminarFrameworkElements can later take exactly those out of the same panel, and it
 * returns an estimated height for the row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Linq.Expressions;
using System.Windows.Shapes;
using System.Windows.Media.Imaging;



namespace Informes
{
    public class FormatoFila : INotifyPropertyChanged, IDisposable, ICloneable
    {
        /// <summary>
        /// Height of a blank row; blank and separator rows report this plus 4, giving 19.
        /// </summary>
        private const double HEIGHT_FILA_EN_BLANCO = 15;
        private const double WIDTH_FILA_SEPARACION=420;

        /// <summary>
        /// The constructors copy the given sequence into a new list, so later changes to the
        /// caller's collection do not reach the row.
        /// </summary>
        private IList<FormatoCampo> campos;
        /// <summary>
        /// Elements this row has put into a panel, kept so EliminarFrameworkElements can remove
        /// exactly them.
        /// </summary>
        private List<FrameworkElement> Elementos;

        private object dataContext;
        private IMappingCamposInforme mappings;

        public FormatoFila()
        {
            Inicializar(new List<FormatoCampo>());
        }

        public FormatoFila(IEnumerable<FormatoCampo> campos, object dataContext = null)
        {
            Inicializar(campos);
            this.DataContext = dataContext;
        }

        /// <summary>
        /// Shared by both constructors: rows start visible, with no fields added by hand, no
        /// recorded elements and an empty SubNiveles list.
        /// </summary>
        private void Inicializar(IEnumerable<FormatoCampo> campos)
        {
            IsVisible = true;
            this.campos = new List<FormatoCampo>(campos);
            Elementos = new List<FrameworkElement>();
            SubNiveles = new List<FormatoFila>();
        }

        /// <summary>
        /// Set to true by CrearFrameworkElements and not reset anywhere here, not even by
        /// EliminarFrameworkElements.
        /// </summary>
        public bool IsElementosGenerados { get; private set; }

        public IEnumerable<FormatoCampo> Campos
        {
            get { return campos; }
        }

        public enumTipoFormatoFila Tipo { get; set; }
        public BitmapImage Imagen { get; set; }
        
        public object DataContext
        {
            get
            {
                return dataContext;
            }
            set
            {
                // Stored before SetDataContext runs, because SetDataContext reads the field and
                // the property rather than a parameter.
                dataContext = value;

                SetDataContext(campos);
                
                SendPropertyChanged("DataContext");
            }
        }

        public List<FormatoFila> SubNiveles { get; set; }
        public bool IsVisible { get; set; }

        public bool IsAutoGenerada { get; set; }
        public object Tag { get; set; }
        /// <summary>
        /// Only fields in the row when this is set receive the mappings; fields added afterwards
        /// through AddCampo keep their own.
        /// </summary>
        internal IMappingCamposInforme Mappings
        {
            get
            {
                return mappings;
            }
            set
            {
                mappings = value;

                foreach (FormatoCampo c in campos)
                {
                    c.Mappings = mappings;
                }
            }
        }

        /// <summary>
        /// Gives the row's context to each field in lista whose own DataContext is null, so a field
        /// with its own context keeps it. Nothing is assigned when the row has no context, when the
        /// context is a list, or when it is a string that HelperBinding.IsBinding accepts.
        /// </summary>
        private void SetDataContext(IEnumerable lista)
        {
            if (dataContext == null 
                || dataContext is IList
                || lista == null 
                || DataContext is string && HelperBinding.IsBinding((string) DataContext))
                return;

            foreach (FormatoCampo c in lista)
            {
                if (c.DataContext == null)
                {
                    c.DataContext = DataContext;
                }
            }
        }

        private void UnsetDataContext(IEnumerable lista)
        {
            if (lista == null)
                return;

            foreach (FormatoCampo c in lista)
            {
                c.DataContext = null;
            }
        }

        public FormatoCampo AddCampo()
        {
            FormatoCampo c = new FormatoCampo();
            campos.Add(c);
            return c;
        }

        public FormatoCampo AddCampo(FormatoCampo campo)
        {
            campos.Add(campo);
            return campo;
        }

        /// <summary>
        /// Adds a text field with a NaN width, which later becomes an Auto grid column, and a
        /// character count of 0.
        /// </summary>
        public FormatoCampo AddCampo(string valor, TextAlignment alignment, enumEstiloCampo estilo)
        {
            FormatoCampo campo = AddCampo();
            campo.Width = Double.NaN;
            campo.NumCaracteres = 0;
            campo.TextAlignment = alignment;
            campo.Body = new BodyCampo(){Estilo = estilo};

            campo.Valor = valor;

            return campo;
        }

        /// <summary>
        /// Builds this row's elements, appends them to stackPanel, records them in Elementos and
        /// returns the height it estimates for them. Calling it again without
        /// EliminarFrameworkElements in between adds a second set.
        /// </summary>
        public double CrearFrameworkElements(StackPanel stackPanel, bool isParaImpresion)
        {
            double height = 0;
            TextBlock txtBlock;
            switch (Tipo)
            {
                case enumTipoFormatoFila.EnBlanco:
                    txtBlock = new TextBlock();
                    txtBlock.Height = HEIGHT_FILA_EN_BLANCO;
                    
                    Elementos.Add(txtBlock);
                    stackPanel.Children.Add(txtBlock);

                    height += HEIGHT_FILA_EN_BLANCO + 4;
                    break;
                case enumTipoFormatoFila.Imagen:
                    // With no image nothing is added and the reported height stays 0.
                    if (Imagen != null)
                    {
                        System.Windows.Controls.Image img = new System.Windows.Controls.Image();
                        img.Source = Imagen;
                        // Shown at three quarters of its pixel size: a 200 by 100 bitmap becomes
                        // 150 by 75, and 75 is added to the height.
                        img.Width = Imagen.PixelWidth * 0.75;
                        img.Height = Imagen.PixelHeight * 0.75;
                        img.HorizontalAlignment = HorizontalAlignment.Center;

                        Elementos.Add(img);
                        stackPanel.Children.Add(img);

                        height += img.Height;
                    }
                    break;
                case enumTipoFormatoFila.Separacion:
                    Line separacion = new Line();
                    separacion.Stroke = Brushes.Black;
                    separacion.StrokeThickness = 0.3;
                    separacion.X1 = Convert.ToDouble(this.Tag);
                    separacion.X2 = stackPanel.Width;
                    separacion.Margin = new Thickness(0, 3, 0, 3);

                    Elementos.Add(separacion);
                    stackPanel.Children.Add(separacion);
                    
                    height += HEIGHT_FILA_EN_BLANCO + 4;
                    break;
                case enumTipoFormatoFila.Normal:
                    // A single field goes straight into the panel without a grid, and adds nothing
                    // when hidden.
                    if (campos.Count == 1)
                    {
                        FormatoCampo campo = campos[0];
                        if (campo.IsVisible)
                        {
                            txtBlock = new TextBlock(); ;
                            txtBlock.TextAlignment = campo.TextAlignment;
                            campo.SetBinding(txtBlock, TextBlock.TextProperty, campo.Valor);
                            campo.SetEstilo(txtBlock, isParaImpresion);

                            Elementos.Add(txtBlock);
                            stackPanel.Children.Add(txtBlock);

                            // The height comes from the style of the field's body, not from the
                            // rendered text.
                            height += new EstiloCampo(campo.Body.Estilo, isParaImpresion).Height;
                        }
                    }
                    else
                    {
                        int c = 0;
                        int j = 0;

                        double maxFontSize = 0;

                        double width = 0;
                        // Each key is a line index j; a new Grid starts whenever the next field
                        // would push the running width past the panel width.
                        Dictionary<int, Grid> grids = new Dictionary<int, Grid>();
                        grids.Add(0, new System.Windows.Controls.Grid());
                        foreach (FormatoCampo campo in Campos)
                        {
                            if (!campo.IsVisible)
                                continue;

                            txtBlock = new TextBlock();
                            
                            // With a 400-wide panel, fields of 150, 150 and 150 put the first two
                            // in grid 0 (300) and the third in grid 1, column 0, since 450 > 400.
                            // A NaN width makes the running width NaN, so this test is false from
                            // then on and no later field starts a new grid.
                            if (width + campo.Width > (stackPanel.Width))
                            {
                                c = 0;
                                width = 0;
                                j++;
                                grids.Add(j, new Grid());
                            }

                            ColumnDefinition col = new ColumnDefinition();
                            grids[j].ColumnDefinitions.Add(col);

                            // A NaN width becomes an Auto column sized to its content.
                            if (double.IsNaN(campo.Width))
                                col.Width = GridLength.Auto;
                            else
                                col.Width = new GridLength(campo.Width);

                            // c is the column within the current grid and goes back to 0 on each
                            // wrap.
                            Grid.SetColumn(txtBlock, c);
                            campo.SetBinding(txtBlock, TextBlock.TextProperty, campo.Valor);
                            
                            campo.SetEstilo(txtBlock, isParaImpresion);

                            if (txtBlock.FontSize > maxFontSize)
                                maxFontSize = txtBlock.FontSize;

                            c++;

                            width += campo.Width;

                            grids[j].Children.Add(txtBlock);

                            double heightCampo = new EstiloCampo(campo.Body.Estilo, isParaImpresion).Height;
                            // The row is as high as its tallest field: heights 10 then 12 give
                            // 12; heights 10 then 8 give 10.
                            height = heightCampo > height ? heightCampo : height;
                        }

                        foreach (Grid grid in grids.Values)
                        {
                            Elementos.Add(grid);
                            stackPanel.Children.Add(grid);
                        }

                        // One line of that height for each grid the fields wrapped into, plus 2:
                        // 10 on one line becomes 12.
                        height = height * grids.Count + 2;
                    }
                    break;
              }

            // Set for every Tipo, even an Imagen row with no image that added nothing.
            IsElementosGenerados = true;

            return height;
        }

        /// <summary>
        /// Removes only the elements this row recorded and then clears the record, so the row can
        /// be built again.
        /// </summary>
        public void EliminarFrameworkElements(StackPanel stackPanel)
        {
            foreach (FrameworkElement e in this.Elementos)
            {
                stackPanel.Children.Remove(e);
            }

            this.Elementos.Clear();
        }


        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for the named property when a handler is attached; only the
        /// DataContext setter calls it here.
        /// </summary>
        protected void SendPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));

        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// The row releases nothing when disposed.
        /// </summary>
        public void Dispose()
        {
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// Shallow copy: the clone shares the campos, Elementos and SubNiveles lists and the
        /// DataContext with the original, so a field added to one appears in both.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        #endregion
    }
}
