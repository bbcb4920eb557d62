/*
 * Maps item and seller buttons and keyboard input onto the main controller. An item click assigns
 * the item, keypad digits edit the price or the units, and a seller click starts that seller's
 * label. The edit state is kept in editType, editText and ticksEdition. Each input stamps
 * ticksEdition, and a one-second timer drops the edit and deselects the display part once that
 * stamp is old enough. Other code sets the label preview through ShowReport.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using EPELSA;

namespace DrabeDex
{
    /// <summary>
    /// The packing region: the sale region's item and keypad entry, a preview of the label the
    /// scale would print, and a label printed for the seller pressed.
    /// </summary>
    public partial class RegionPacking : UserControl, IRegionPacking
    {
        /// <summary>
        /// None means digits have no target yet, and the first digit starts price entry.
        /// </summary>
        enum EditType
        {
            None,
            Price,
            /// <summary>
            /// Despite the name, this target edits the unit count through AssignUnits, with at most
            /// two digits.
            /// </summary>
            Weight
        }

        bool isRegionVisible;
        EditType editType;
        string editText = "";
        FlagsCommands flags;
        /// <summary>
        /// Ticks of the last edit input. 0 means there is no edit to expire.
        /// </summary>
        long ticksEdition;
        DispatcherTimer timer;

        public RegionPacking()
        {
            InitializeComponent();

            MosaicoArticulos.ItemsSource = new ItemsList();
            MosaicoVendedores.ItemsSource = new SellerList();

            flags = new FlagsCommands();
            toolBarFlags.ItemsSource = flags;

            // An edit left alone for more than 3 whole seconds is dropped, as in the sale region.
            timer = new DispatcherTimer();
            timer.Interval = new TimeSpan(0, 0, 1);
            timer.Tick += new EventHandler(timer_Tick);
            timer.Start();
        }

        void timer_Tick(object sender, EventArgs e)
        {
            // Seconds is only the whole-second part of the elapsed time, so the edit drops on the
            // first tick at least 4 s after the last input. For example, input at 0 s drops on the
            // tick near 4 s.
            if (ticksEdition != 0 && TimeSpan.FromTicks(DateTime.Now.Ticks - ticksEdition).Seconds > 3)
            {
                ticksEdition = 0;
                editType = EditType.None;
                editText = "";
                Controller.SelectDisplayPart(DisplayPart.None);
            }
        }

        void Item_Click(object sender, RoutedEventArgs e)
        {
            Item item = (sender as Button).DataContext as Item;
            if (item != null)
            {
                // An item click opens an edit with no target, so the first digit typed afterwards
                // goes to the price.
                ticksEdition = DateTime.Now.Ticks;
                editType = EditType.None;
                editText = "";
                Controller.SelectDisplayPart(DisplayPart.Items);
                Controller.AssignItem(item);
            }
        }

        /// <summary>
        /// The label of what the scale shows is printed and stored for this seller. The model
        /// checks the printer, the weight and the price.
        /// </summary>
        void Seller_Click(object sender, RoutedEventArgs e)
        {
            Seller seller = (sender as Button).DataContext as Seller;
            if (seller == null)
                return;

            // Clearing the stamp keeps the timer from later resetting the display. editText is
            // left, but choosing the next target empties it before any digit is added.
            ticksEdition = 0;
            editType = EditType.None;
            Controller.SelectDisplayPart(DisplayPart.None);
            Controller.DoLabelAsync(seller);
        }

        #region IRegionPacking

        public IMainController Controller
        {
            get { return this.DataContext as IMainController; }
        }

        public bool IsRegionVisible
        {
            get { return isRegionVisible; }
            set
            {
                // Only a real change acts, so setting the same value again does nothing.
                if (isRegionVisible != value)
                {
                    isRegionVisible = value;
                    this.Visibility = isRegionVisible ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        public FlagsCommands Flags
        {
            get { return flags; }
        }

        /// <summary>
        /// Null clears the preview.
        /// </summary>
        public void ShowReport(Informes.Informe report)
        {
            labelViewer.Informe = report;
        }

        public void HandleKeyboardInput(KeyboardInputEventArgs args)
        {
            // Every input refreshes the stamp, even one that is ignored below.
            ticksEdition = DateTime.Now.Ticks;
            switch (args.InputType)
            {
                case KeyboardInputType.TextChanged:
                    // Non-numeric text, such as letters, is ignored. The text is appended, so this
                    // relies on each event carrying only the new key: 1, 2, 5 in price entry
                    // assign 1, 12 and 125.
                    if (HelperString.IsNumeric(args.Text))
                    {
                        if (editType == EditType.None)
                            SelectPriceInDisplay();
                        editText += args.Text;
                        AssignValues();
                    }
                    break;

                case KeyboardInputType.Clear:
                    editText = "";
                    AssignValues();
                    break;

                // With no target, Delete keeps the text, and AssignValues then assigns nothing.
                case KeyboardInputType.Delete:
                    if (editType != EditType.None && editText.Length > 0)
                        editText = editText.Remove(editText.Length - 1);
                    AssignValues();
                    break;

                case KeyboardInputType.Price:
                    SelectPriceInDisplay();
                    break;

                // Plus switches to unit entry. Pressing it again while already there only empties
                // the text, without setting units to 1 again.
                case KeyboardInputType.Plus:
                    if (editType != EditType.Weight)
                        SelectWeightInDisplay();
                    editText = "";
                    break;

                case KeyboardInputType.Minus:
                    // Minus flips the price sign at the scale and leaves the edit unchanged.
                    Controller.Scale.ChangePriceSign();
                    break;
            }
        }

        public void SelectPriceInDisplay()
        {
            ticksEdition = DateTime.Now.Ticks;
            editType = EditType.Price;
            editText = "";
            Controller.SelectDisplayPart(DisplayPart.Price);
        }

        public void SelectWeightInDisplay()
        {
            ticksEdition = DateTime.Now.Ticks;
            editType = EditType.Weight;
            editText = "";
            Controller.SelectDisplayPart(DisplayPart.Weight);
            // Unless the scale state's IsProductoNoPesado is set, the units start at 1 before any
            // digit is typed.
            if (!Controller.Scale.State.IsProductoNoPesado)
                Controller.Scale.SetUnits(1);
        }

        #endregion

        /// <summary>
        /// A price has at most 6 digits and units at most 2; empty text assigns 0.
        /// </summary>
        void AssignValues()
        {
            ResultFunction result = null;
            if (editType == EditType.Price)
            {
                // editText itself is trimmed, so extra keys keep being cut: 1234567 assigns
                // 123456. Units work the same way, so 123 assigns 12.
                if (editText.Length > 6)
                    editText = editText.Substring(0, 6);
                result = Controller.ModelSale.AssignPrice(editText.Length > 0 ? Convert.ToInt32(editText) : 0);
            }
            else if (editType == EditType.Weight)
            {
                if (editText.Length > 2)
                    editText = editText.Substring(0, 2);
                result = Controller.ModelSale.AssignUnits(editText.Length > 0 ? Convert.ToInt32(editText) : 0);
            }
            // With no target, result stays null and no message is shown.
            if (result != null && !result.Ok)
                Controller.ShowMessagePopup(result.ErrorMessage);
        }
    }
}
