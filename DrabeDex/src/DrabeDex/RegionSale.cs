/*
 * Drives the sale screen. Eight item buttons and three seller buttons are bound to fixed entries
 * of ItemsList and SellerList, and keyboard input edits either the price or the units of the
 * scale's item through the controller's sale model. Pressing a seller either completes the pending
 * sale asynchronously and shows that seller's ticket when it finishes, or, with nothing pending,
 * just loads and shows the ticket. A one-second DispatcherTimer cancels editing left idle for more
 * than three seconds and clears a shown ticket after more than five. Every controller access goes
 * through DataContext, which must hold an IMainController before any event fires.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using EPELSA;

namespace DrabeDex
{
    /// <summary>
    /// Interaction logic for RegionSale.xaml
    /// </summary>
    public partial class RegionSale : UserControl, IRegionSale
    {
        /// <summary>
        /// Says which display field the digit keys edit; None means the next digit starts a price
        /// edit.
        /// </summary>
        enum EditType
        {
            None,
            Price,
            Weight
        }

        bool isRegionVisible;
        Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
        ItemsList items;
        SellerList sellers;
        EditType editType;
        string editText;
        FlagsCommands flags;
        /// <summary>
        /// DateTime ticks of the last editing action, or 0 when no edit is running; the timer reads
        /// it.
        /// </summary>
        long ticksEdition;
        /// <summary>
        /// Ticks when a ticket was last shown or a line selected, or 0 when no ticket is shown.
        /// </summary>
        long ticksDocumentVisible;
        DispatcherTimer timer;
        DocumentLine selectedLine;

        public RegionSale()
        {
            InitializeComponent();

            // Inicializamos los botones de los artículos
            items = new ItemsList();
            // The ItemsList indexer is read at positions 0 to 7, so the list needs at least eight
            // entries; SellerList below needs three.
            btItem0.DataContext = items[0];
            btItem1.DataContext = items[1];
            btItem2.DataContext = items[2];
            btItem3.DataContext = items[3];
            btItem4.DataContext = items[4];
            btItem5.DataContext = items[5];
            btItem6.DataContext = items[6];
            btItem7.DataContext = items[7];

            // Inicializamos los botones de los vendedores
            sellers = new SellerList();
            btSeller0.DataContext = sellers[0];
            btSeller1.DataContext = sellers[1];
            btSeller2.DataContext = sellers[2];

            // Completamos y visualizamos la caja
            btTotal.Click += new RoutedEventHandler(btTotal_Click);

            // A line of the shown ticket offers to delete its sale
            documentViewer.OnLineSelected += new EventHandler<ItemSelectedEventArgs>(documentViewer_OnLineSelected);
            ListBoxBorrado.ItemsSource = new DeleteCommands();
            ListBoxBorrado.ItemSelelected += new ItemSelectedEventHandler(ListBoxBorrado_ItemSelelected);

            // Inicializamos las banderas de edición
            editType = EditType.None;
            editText = "";

            // Inicializamos los botones para comandos
            flags = new FlagsCommands();
            toolBarFlags.ItemsSource = flags;

            // Inicializamos el idle de la clase
            TicksEdition = 0;
            ticksDocumentVisible = 0;
            timer = new DispatcherTimer();
            // The one-second tick sets how precisely both timeouts fire.
            timer.Interval = new TimeSpan(0, 0, 1);
            timer.Tick += new EventHandler(timer_Tick);
            // Iniciamos el temporizador
            timer.Start();
        }

        // Temporizador para minitorizar la edición de pesos y precios
        void timer_Tick(object sender, EventArgs e)
        {
            // Si este control está en edición, controlamos se ser atendido por el operario
            long elapsedTicks;

            if (TicksEdition != 0)
            {
                // Si lleva más de 3 segundos sin completar la edición, cancelar
                elapsedTicks = DateTime.Now.Ticks - TicksEdition;
                TimeSpan span = TimeSpan.FromTicks(elapsedTicks);
                // Seconds holds the whole seconds of the span. An edit 4.3 s old at a tick gives 4
                // and is cancelled, while one 3.9 s old gives 3 and waits for the next tick.
                if (span.Seconds > 3)
                {
                    TicksEdition = 0;

                    // Limpiar el estado de visualización y de edición si está en este módulo
                    editType = EditType.None;
                    editText = "";
                    Controller.SelectDisplayPart(DisplayPart.None);
                }
            }

            // Si se ha visualizado el ticket, esperamos 5 segundos y limpiamos
            if (ticksDocumentVisible != 0)
            {
                elapsedTicks = DateTime.Now.Ticks - ticksDocumentVisible;
                TimeSpan span = TimeSpan.FromTicks(elapsedTicks);
                if (span.Seconds > 5)
                {
                    ticksDocumentVisible = 0;
                    // ShowDocument(null) sets ticksDocumentVisible back to 0, which stops this
                    // check until another ticket is shown.
                    Controller.ModelSale.ClearDocument();
                    ShowDocument(null);
                    PopupBorrado.Hide();
                }
            }
        }

        // Propiedad de control exclusivo de las teclas
        public long TicksEdition
        {
            set { ticksEdition = value; }
            get { return ticksEdition; }
        }

        #region Eventos de la clase

        // Interacción con los artículos
        void Item_Click(object sender, RoutedEventArgs e)
        {
            // Obtenemos el artículo seleccionado
            Item item = (sender as Button).DataContext as Item;
            if (item != null)
            {
                // Choosing an item restarts the edit timeout and drops any half-typed price or
                // units.
                TicksEdition = DateTime.Now.Ticks;
                editType = EditType.None;
                editText = "";
                Controller.SelectDisplayPart(DisplayPart.Items);
                Controller.AssignItem(item);
            }
        }

        // Interacción con los vendedores
        void Seller_Click(object sender, RoutedEventArgs e)
        {
            // Obtenemos el vendedor seleccionado
            Seller seller = (sender as Button).DataContext as Seller;
            if (seller == null)
                return;

            // Comprobamos el precio de la línea, si es 0, consultamos el ticket de este vendedor
            if (Controller.Scale.CurrentItem.IsAssigned ||
                Controller.Scale.CurrentItem.Units > 0  && Controller.Scale.CurrentItem.Price > 0 ||
                !Controller.Scale.State.HayPesoCero && Controller.Scale.CurrentItem.Price > 0)
            {
                // Insertamos la línea en el ticket del vendedor
                Controller.SelectDisplayPart(DisplayPart.None);
                // In the test above, && binds tighter than ||. A sale goes ahead when the item is
                // assigned, or has units and a positive price, or the scale reads a weight other
                // than zero with a positive price. The handler added here removes itself when
                // SaleFinished fires.
                Controller.SaleFinished += new EventHandler<SaleFinishedEventArgs>(Controller_SaleFinished);
                Controller.DoSaleAsync(seller);
            }
            else
            {
                // Consultamos el ticket de este vendedor
                Document doc = Controller.LoadSale(seller);
                ShowDocument(doc);
            }
        }

        /// <summary>
        /// Passing null blanks the viewer and stops the five-second clear; any document restarts
        /// it.
        /// </summary>
        public void ShowDocument(Document document)
        {
            documentViewer.Document = document;

            // Si hay documento movemos la vista hasta la última línea
            if (document != null)
            {
                if (document.Lines != null && document.Lines.Count > 0)
                {
                    DocumentLine line = document.Lines.Last();
                    documentViewer.ScrollIntoView(line);
                }
            }

            // Para que el ticket no se quede visualizado
            if (document != null)
                ticksDocumentVisible = DateTime.Now.Ticks;
            else
                ticksDocumentVisible = 0;
        }

        /// <summary>
        /// The ticket stays on display while the delete choice is open.
        /// </summary>
        void documentViewer_OnLineSelected(object sender, ItemSelectedEventArgs e)
        {
            selectedLine = e.Value as DocumentLine;
            if (selectedLine != null)
            {
                ticksDocumentVisible = DateTime.Now.Ticks;
                PopupBorrado.Show();
            }
        }

        /// <summary>
        /// Delete removes the line's sale from the scale's transactions; Cancel only closes.
        /// </summary>
        void ListBoxBorrado_ItemSelelected(object sender, ItemSelectedEventArgs e)
        {
            PopupBorrado.Hide();
            documentViewer.UnSellectAll();
            Comando comando = e.Value as Comando;
            // Cancel, or any command when no line is remembered, only closes the popup. Errors
            // from DeleteSale are shown in a popup rather than thrown.
            if (comando != null && comando.Id == DeleteCommands.CMD_DELETE && selectedLine != null)
            {
                try
                {
                    Controller.ModelSale.DeleteSale(selectedLine);
                }
                catch (Exception ex)
                {
                    Controller.ShowMessagePopup(ex.Message);
                }
            }
            // Cleared in every case so a later command cannot act on an old line.
            selectedLine = null;
        }

        /// <summary>
        /// Removing a new delegate for the same instance method detaches the one added in
        /// Seller_Click. A failed sale shows nothing.
        /// </summary>
        void Controller_SaleFinished(object sender, SaleFinishedEventArgs e)
        {
            // Limpiamos el evento
            Controller.SaleFinished -= new EventHandler<SaleFinishedEventArgs>(Controller_SaleFinished);

            // Visualizamos el ticket del vendedor en cuestión
            if (e.Ok)
                ShowDocument(e.Document);
        }

        #endregion

        #region Propiedades IRegionSale

        public IMainController Controller
        {
            // Null until DataContext holds an IMainController.
            get { return this.DataContext as IMainController; }
        }

        public bool IsRegionVisible
        {
            get { return isRegionVisible; }

            set
            {
                // Visibility changes only when the value really changes, and Collapsed also frees
                // the control's layout space.
                if (isRegionVisible != value)
                {
                    isRegionVisible = value;
                    if (isRegionVisible)
                        this.Visibility = Visibility.Visible;
                    else
                        this.Visibility = Visibility.Collapsed;
                }
            }
        }

        public void HandleKeyboardInput(KeyboardInputEventArgs args)
        {
            // Every key, handled or not, restarts the three-second edit timeout.
            TicksEdition = DateTime.Now.Ticks;
            switch (args.InputType)
            {
                case KeyboardInputType.TextChanged:
                    // Non-numeric text is ignored. The first digit with no field selected switches
                    // to price, which empties editText. Typing 1, 2 and 5 therefore builds "125"
                    // and assigns 1, 12 and 125 in turn.
                    if (HelperString.IsNumeric(args.Text))
                    {
                        if (editType == EditType.None)
                            SelectPriceInDisplay();

                        editText += args.Text;
                        AssignValues();
                    }
                    break;

                case KeyboardInputType.Clear:
                    // Empty text converts to 0, so Clear assigns 0 to the field being edited.
                    editText = "";
                    AssignValues();
                    break;

                case KeyboardInputType.Delete:
                    // Backspace turns "125" into "12" and assigns 12.
                    if (editType != EditType.None && editText != null && editText.Length > 0)
                        editText = editText.Remove(editText.Length - 1);
                    AssignValues();
                    break;

                case KeyboardInputType.Price:
                    SelectPriceInDisplay();
                    break;

                case KeyboardInputType.Plus:
                    // The first Plus starts units editing; a later one only empties the typed
                    // units and assigns nothing.
                    if (editType != EditType.Weight)
                        SelectWeightInDisplay();
                    editText = "";
                    break;

               case KeyboardInputType.Minus:
                    Controller.Scale.ChangePriceSign();
                    break;
            }
        }

        public void SelectPriceInDisplay()
        {
            TicksEdition = DateTime.Now.Ticks;
            editType = EditType.Price;
            editText = "";
            Controller.SelectDisplayPart(DisplayPart.Price);
        }

        public void SelectWeightInDisplay()
        {
            TicksEdition = DateTime.Now.Ticks;
            editType = EditType.Weight;
            editText = "";
            Controller.SelectDisplayPart(DisplayPart.Weight);
            // Units start at 1 on entry unless State.IsProductoNoPesado is set, in which case the
            // current units are kept.
            if (!Controller.Scale.State.IsProductoNoPesado)
                Controller.Scale.SetUnits(1);
        }

        /// <summary>
        /// editText is left as it is; the next digit starts price editing, which clears it.
        /// </summary>
        public void ClearSelections()
        {
            TicksEdition = 0;
            Controller.SelectDisplayPart(DisplayPart.None);
            editType = EditType.None;
        }

        #endregion

        #region Funciones de la clase

        /// <summary>
        /// Null or empty text gives 0, and any text Convert.ToInt32 rejects, such as a value
        /// outside the int range, also gives 0. "007" gives 7.
        /// </summary>
        int ConvertTextToInt(string value)
        {
            try
            {
                int amount = 0;
                if (!String.IsNullOrEmpty(value))
                    amount = Convert.ToInt32(value);
                return amount;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Sends the typed text to the sale model for the field being edited and does nothing when
        /// no field is selected. A rejected value is only reported in a popup, and editText keeps
        /// it.
        /// </summary>
        void AssignValues()
        {
            if (editType == EditType.Price)
            {
                // El precio no puede tener más de 6 dígitos
                if (editText.Length > 6)
                    editText = editText.Substring(0, 6);
                // A seventh digit is dropped, so "1234567" is assigned as 123456.
                ResultFunction resultFunction = Controller.ModelSale.AssignPrice(ConvertTextToInt(editText));
                if (!resultFunction.Ok)
                    Controller.ShowMessagePopup(resultFunction.ErrorMessage);
            }
            else if (editType == EditType.Weight)
            {
                // Las unidades no pueden tener más de 2 dígitos
                if (editText.Length > 2)
                    editText = editText.Substring(0, 2);
                // A third digit is dropped, so "123" is assigned as 12.
                ResultFunction resultFunction = Controller.ModelSale.AssignUnits(ConvertTextToInt(editText));
                if (!resultFunction.Ok)
                    Controller.ShowMessagePopup(resultFunction.ErrorMessage);
            }
        }
        /// <summary>
        /// The same collection bound to the toolbar in the constructor.
        /// </summary>
        public FlagsCommands Flags
        {
            get { return flags; }
        }

        #endregion

        #region Eventos

        void btTotal_Click(object sender, RoutedEventArgs e)
        {
            // The controller does the totalizing and printing; this button only forwards the
            // request.
            Controller.DoTotal();
        }

        #endregion
    }
}
