/*
 * Lays out one button per command object from a bound collection in a single row, with a templated
 * background ContentControl drawn behind them. Setting ItemsSource discards the old buttons and
 * builds new ones in ascending Id order. If the source raises collection change notifications,
 * buttons are added or removed as the collection changes. Each button takes its command as
 * DataContext, binds IsEnabled to it and listens to its PropertyChanged, so visibility changes
 * trigger relayout and a newly selected command deselects the others in its SelectionGroup. Mouse
 * clicks and DoClick both go through SelectCommand, which raises ComandoSelected for enabled
 * commands.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Input;

namespace DrabeDex
{
    public class ToolBar : FrameworkElement
    {
        #region DependencyProperty

        /// <summary>
        /// The ItemsSource that holds the Commands to be displayed
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
                 DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(ToolBar), new PropertyMetadata(
                     ItemsSource_changed));

        /// <summary>
        /// The ItemsSource that holds the Commands to be displayed
        /// </summary>
        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// Unsubscribes from the old collection before building anything, so the old source can no
        /// longer add buttons. It then removes every button, resets count, creates buttons for the
        /// new source and subscribes to it when it supports change notification. A null new value
        /// leaves the toolbar empty.
        /// </summary>
        protected static void ItemsSource_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ToolBar tb = (ToolBar)d;

            if (e.OldValue is INotifyCollectionChanged)
            {
                tb.SubscribeToCollectionChanges(e.OldValue as INotifyCollectionChanged, false);
            }

            tb.ClearItems();
            tb.count = 0;

            if (e.NewValue != null)
            {
                tb.CreateItems(e.NewValue as IEnumerable);

                if (e.NewValue is INotifyCollectionChanged)
                {
                    tb.SubscribeToCollectionChanges(e.NewValue as INotifyCollectionChanged, true);
                }
            }
        }

        /// <summary>
        /// The ItemAlignment that holds the items alignment
        /// </summary>
        public static readonly DependencyProperty ItemAlignmentProperty =
                 DependencyProperty.Register("ItemAlignment", typeof(HorizontalAlignment), typeof(ToolBar), new PropertyMetadata(
                     ItemAlignment_changed));

        public HorizontalAlignment ItemAlignment
        {
            get { return (HorizontalAlignment)GetValue(ItemAlignmentProperty); }
            set { SetValue(ItemAlignmentProperty, value); }
        }

        /// <summary>
        /// Alignment only matters in ArrangeOverride, but Invalidate reruns measure and arrange
        /// together.
        /// </summary>
        private static void ItemAlignment_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ToolBar tb = (ToolBar)d;
            tb.Invalidate();

        }

        /// <summary>
        /// The ItemTemplate holds a Control Template for the Items
        /// </summary>
        public static readonly DependencyProperty ItemTemplateProperty =
                 DependencyProperty.Register("ItemTemplate", typeof(ControlTemplate), typeof(ToolBar), new PropertyMetadata(
                     ItemTemplate_changed));

        public ControlTemplate ItemTemplate
        {
            get { return (ControlTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        /// <summary>
        /// Buttons that already exist get the new template here; buttons created later read
        /// ItemTemplate in CreateItems.
        /// </summary>
        private static void ItemTemplate_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ToolBar tb = (ToolBar)d;
            ControlTemplate cp = ((ControlTemplate)e.NewValue);

            foreach (Button it in tb.items)
            {
                it.Template = cp;
            }

            tb.Invalidate();
        }

        /// <summary>
        /// The template used to render the whole control
        /// </summary>
        public static readonly DependencyProperty TemplateProperty =
                 DependencyProperty.Register("Template", typeof(ControlTemplate), typeof(ToolBar), new PropertyMetadata(
                     null,
                     Template_changed));

        public ControlTemplate Template
        {
            get { return (ControlTemplate)GetValue(TemplateProperty); }
            set { SetValue(TemplateProperty, value); }
        }

        /// <summary>
        /// The template goes to fondo, the background ContentControl, not to the buttons.
        /// </summary>
        private static void Template_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ToolBar tb = (ToolBar)d;
            tb.fondo.Template = (ControlTemplate)(e.NewValue);
            tb.Invalidate();
        }

        /// <summary>
        /// The default of 1.0 means no scaling, and both mouse handlers do nothing while the value
        /// is exactly 1.
        /// </summary>
        public static readonly DependencyProperty ScaleOnMouseOverProperty =
            DependencyProperty.Register("ScaleOnMouseOver", typeof(double), typeof(ToolBar), new PropertyMetadata(1.0));

        /// <summary>
        /// The scale applied to an item while the mouse is over it
        /// </summary>
        public double ScaleOnMouseOver
        {
            get { return (double)GetValue(ScaleOnMouseOverProperty); }
            set { SetValue(ScaleOnMouseOverProperty, value); }
        }

        #endregion

        #region Constructor
        /// <summary>
        /// fondo is added as the first visual child, and GetVisualChild returns it at index 0, so
        /// it renders beneath the buttons. Template is still at its default here unless a value was
        /// already set.
        /// </summary>
        public ToolBar()
        {
            items = new List<Button>();
            HorizontalAlignment = HorizontalAlignment.Left;
            this.Focusable = false;
            fondo = new ContentControl();
            fondo.Template = Template;
            fondo.Focusable = false;

            this.AddVisualChild(fondo);
        }
        #endregion

        #region Visual and Logical Children Overrides

        /// <summary>
        /// One slot for fondo plus one per button, so this must stay in step with the items list
        /// and the AddVisualChild and RemoveVisualChild calls.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get
            {
                return (items.Count) + 1;
            }
        }

        /// <summary>
        /// Index 0 is the background, and index n maps to items[n - 1]. With three buttons, indices
        /// 1 to 3 map to items 0 to 2.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            if (index == 0)
            {
                return fondo;
            }
            else
            {
                return items[index - 1];
            }
        }
        #endregion

        #region menu items manager

        /// <summary>
        /// A single bool tracks subscription for the whole toolbar. A subscribe call while it is
        /// already set attaches nothing, and an unsubscribe call detaches only when it is set.
        /// </summary>
        private void SubscribeToCollectionChanges(INotifyCollectionChanged collection, bool value)
        {
            if (value)
            {
                if (!isSubscribedToCollectionChanges)
                {
                    collection.CollectionChanged += HandleCollectionChanged;
                }

                isSubscribedToCollectionChanges = true;
            }
            else
            {
                if (isSubscribedToCollectionChanges)
                {
                    collection.CollectionChanged -= HandleCollectionChanged;
                }

                isSubscribedToCollectionChanges = false;
            }
        }

        /// <summary>
        /// New buttons are always appended after the existing ones, so a Replace removes the old
        /// items' buttons and puts the new buttons at the end of the row. Reset removes all buttons
        /// without rereading the collection.
        /// </summary>
        private void HandleCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    this.CreateItems(e.NewItems as IEnumerable);
                    break;

                case NotifyCollectionChangedAction.Remove:
                    this.RemoveItems(e.OldItems as IEnumerable);
                    break;

                case NotifyCollectionChangedAction.Replace:
                    this.RemoveItems(e.OldItems as IEnumerable);
                    this.CreateItems(e.NewItems as IEnumerable);
                    break;

                case NotifyCollectionChangedAction.Move:
                    break;

                case NotifyCollectionChangedAction.Reset:
                    this.ClearItems();
                    break;
            }
        }

        private bool isSubscribedToCollectionChanges;

        /// <summary>
        /// Each removed button's command stops calling command_PropertyChanged. This assumes every
        /// button's DataContext is an IComando.
        /// </summary>
        public void ClearItems()
        {
            if (items != null)
            {
                foreach (Button it in items)
                {
                    this.RemoveVisualChild(it);
                    (it.DataContext as IComando).PropertyChanged -= command_PropertyChanged;
                }
                items.Clear();
                Invalidate();
            }
        }

        /// <summary>
        /// Buttons are matched by reference equality between DataContext and each removed object.
        /// They are collected into a separate list because removing from items while iterating it
        /// would throw.
        /// </summary>
        public void RemoveItems(IEnumerable collection)
        {
            List<Button> itemsToRemove = new List<Button>();

            foreach (object obj in collection)
            {

                foreach (Button it in items)
                {
                    if (it.DataContext == obj)
                    {
                        this.RemoveVisualChild(it);
                        (it.DataContext as IComando).PropertyChanged -= command_PropertyChanged;
                        itemsToRemove.Add(it);
                    }
                }
            }

            foreach (Button it in itemsToRemove)
            {
                items.Remove(it);
            }
            // The remaining buttons move up and the desired size shrinks.
            Invalidate();
        }
        #endregion

        #region Overrides

        /// <summary>
        /// Measures size demand for this ToolBar
        /// </summary>
        /// <param name="availableSize"></param>
        /// <returns></returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            // Children are measured with unbounded space, so each one reports its natural size.
            Size clientSize = new Size(double.PositiveInfinity, double.PositiveInfinity);

            foreach (Button it in items)
            {
                it.Measure(clientSize);
            }
            fondo.Measure(clientSize);

            double w = 0.0;
            double h = 0.0;
            foreach (Button it in items)
            {
                // Hidden commands are measured but left out of the total. For example, visible
                // buttons of 40x24 and 60x30 give a desired size of 100x30.
                if ((it.DataContext as IComando).IsVisible)
                {
                    h = Math.Max(it.DesiredSize.Height, h);
                    w += it.DesiredSize.Width;
                }
            }

            return new Size(w, h);
        }
        /// <summary>
        /// Finalize size demand and position children
        /// </summary>
        /// <param name="finalSize"></param>
        /// <returns></returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            // One Rect is reused for every button, and each field is overwritten before Arrange.
            Rect rect = new Rect();
            double pos;
            // Right alignment starts at the right edge and places each button to the left of the
            // previous one, so the first item ends up rightmost. With a width of 200 and buttons
            // of 40 and 60, they land at X=160 and X=100.
            if (ItemAlignment == HorizontalAlignment.Right)
            {
                pos = finalSize.Width;
                foreach (Button it in items)
                {
                    // Visibility is recomputed from IsVisible on every arrange pass, and collapsed
                    // buttons get no slot.
                    it.Visibility = (it.DataContext as IComando).IsVisible ? Visibility.Visible : Visibility.Collapsed;
                    if ((it.DataContext as IComando).IsVisible)
                    {
                        rect.Y = 0;
                        rect.X = pos - it.DesiredSize.Width;
                        rect.Width = it.DesiredSize.Width;
                        rect.Height = it.DesiredSize.Height;
                        it.Arrange(rect);
                        pos -= it.DesiredSize.Width;
                    }
                }
            }
            else
            {
                // Left alignment packs from X=0, so buttons of 40 and 60 land at X=0 and X=40.
                pos = 0;
                foreach (Button it in items)
                {
                    it.Visibility = (it.DataContext as IComando).IsVisible ? Visibility.Visible : Visibility.Collapsed;
                    if ((it.DataContext as IComando).IsVisible)
                    {
                        rect.Y = 0;
                        rect.X = pos;
                        rect.Width = it.DesiredSize.Width;
                        rect.Height = it.DesiredSize.Height;
                        it.Arrange(rect);
                        pos += it.DesiredSize.Width;
                    }
                }
            }

            // The background always spans the full final size, whatever width the buttons use.
            ArrangeFondo(finalSize);
            return finalSize;
        }
        protected void ArrangeFondo(Size size)
        {
            Rect rect = new Rect();
            rect.X = rect.Y = 0;
            rect.Width = size.Width;
            rect.Height = size.Height;
            fondo.Arrange(rect);
        }
        /// <summary>
        /// Requests a new measure, arrange and render pass.
        /// </summary>
        protected void Invalidate()
        {
            InvalidateMeasure();
            InvalidateArrange();
            InvalidateVisual();
        }
        #endregion

        #region member variable
        /// <summary>
        /// Buttons in arrange order, matching visual children 1 to n.
        /// </summary>
        protected List<Button> items;
        /// <summary>
        /// Incremented for each created button and reset to 0 when ItemsSource changes.
        /// </summary>
        protected int count;
        /// <summary>
        /// The background control that receives the Template property.
        /// </summary>
        protected ContentControl fondo;

        #endregion

        #region help mehods

        private void CreateItems(IEnumerable collection)
        {

            // Adds an ascending Id sort to the collection's default view, so buttons are created
            // in Id order. For an Add notification, only the newly added items are sorted among
            // themselves before being appended.
            ICollectionView dataView = CollectionViewSource.GetDefaultView(collection);
            dataView.SortDescriptions.Add(new System.ComponentModel.SortDescription("Id", System.ComponentModel.ListSortDirection.Ascending));

            // Every element must be an IComando or null, because the foreach casts each one. Null
            // entries get no button.
            foreach (IComando it in dataView)
            {

                if (it != null)
                {
                    Button bn = new Button();
                    bn.Focusable = false;
                    bn.Cursor = Cursors.Hand;
                    bn.DataContext = it;
                    bn.Template = ItemTemplate;
                    bn.Click += new RoutedEventHandler(this.item_Click);
                    it.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(command_PropertyChanged);
                    bn.MouseEnter += new MouseEventHandler(Comando_MouseEnter);
                    bn.MouseLeave += new MouseEventHandler(Comando_MouseLeave);
                    // The binding has no Source, so it reads IsEnabled from the button's
                    // DataContext, which is the command.
                    bn.SetBinding(UIElement.IsEnabledProperty, new Binding("IsEnabled"));
                    items.Add(bn);
                    this.AddVisualChild(bn);
                    count++;

                }
            }
            Invalidate();
        }

        /// <summary>
        /// Clearing the transform returns the button to its normal size.
        /// </summary>
        private void Comando_MouseLeave(object sender, MouseEventArgs e)
        {
            if (ScaleOnMouseOver != 1)
            {
                (sender as Button).RenderTransform = null;
            }
        }

        private void Comando_MouseEnter(object sender, MouseEventArgs e)
        {
            if (ScaleOnMouseOver != 1)
            {
                Button bt = sender as Button;
                ScaleTransform scale = new ScaleTransform(ScaleOnMouseOver, ScaleOnMouseOver);
                // For a width of 100 and a scale of 1.2, CenterX is (120 - 100) / 2 = 10, and
                // CenterY is computed the same way from the height.
                scale.CenterX = ((bt.ActualWidth * ScaleOnMouseOver) - bt.ActualWidth) / 2;
                scale.CenterY = ((bt.ActualHeight * ScaleOnMouseOver) - bt.ActualHeight) / 2;
                bt.RenderTransform = scale;
            }
        }

        private void command_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Measure and arrange both reread IsVisible, so rerunning them is enough to show or
            // hide buttons.
            if (e.PropertyName == "IsVisible" || e.PropertyName == "Position")
            {
                Invalidate();
            }
            else if (e.PropertyName == "IsSelected")
            {
                IComando command = sender as IComando;
                // Acts only when a command becomes selected: every other command with the same
                // SelectionGroup is set to unselected. If that set raises PropertyChanged, the
                // handler sees IsSelected false and does nothing more.
                if (command.IsSelected)
                {
                    foreach (Button bt in items)
                    {
                        IComando itemCommand = bt.DataContext as IComando;
                        if (itemCommand != command && itemCommand.SelectionGroup == command.SelectionGroup)
                        {
                            itemCommand.IsSelected = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Searches ItemsSource rather than the buttons and stops at the first command with a
        /// matching Id. It then follows the same path as a mouse click, so a disabled command is
        /// ignored.
        /// </summary>
        public void DoClick(int idCommand)
        {
            foreach (IComando command in ItemsSource)
            {
                if (command != null && command.Id == idCommand)
                {
                    SelectCommand(command);
                    break;
                }
            }
            
        }

        private void item_Click(object sender, RoutedEventArgs e)
        {
            IComando command = ((IComando)(sender as Button).DataContext);
            SelectCommand(command);
        }

        /// <summary>
        /// CanSelectItem only controls whether the command is marked selected. ComandoSelected is
        /// raised for every enabled command either way.
        /// </summary>
        private void SelectCommand(IComando command)
        {
            if (command.IsEnabled)
            {
                if (command.CanSelectItem)
                {
                    command.IsSelected = true;
                }

                SendMenuItemSelected(command);
            }
        }

        /// <summary>
        /// Searches the created buttons, so null source entries are never returned, and the method
        /// returns null when no Id matches.
        /// </summary>
        public IComando GetCommandById(int id)
        {
            foreach (Button bt in items)
            {
                if (bt.DataContext is IComando && (bt.DataContext as IComando).Id == id)
                {
                    return ((IComando)bt.DataContext);
                }
            }
            return null;
        }

        #endregion

        #region Events

        public event ComandoSelectedEventHandler ComandoSelected;

        /// <summary>
        /// Raised only when at least one handler is attached, with the toolbar as sender.
        /// </summary>
        protected void SendMenuItemSelected(IComando command)
        {
            if (ComandoSelected != null)
                ComandoSelected(this, new ComandoSelectedEventArgs(command));
        }

        #endregion
    }
}
