// Stand-in for the scale maker's SDK: the on-screen copy of the scale's display.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace EPELSA
{
    /// <summary>
    /// Weight (or units), price, total, description and tare as the scale's Refresh event reports
    /// them. A click on a part raises DisplayClick with that part.
    /// </summary>
    public class Display : UserControl
    {
        private static readonly string[] Capacities =
        {
            "Max 6 kg  e=2 g", "Max 15 kg  e=5 g", "Max 30 kg  e=10 g", "Max 6/15 kg  e=2/5 g",
            "Max 15/30 kg  e=5/10 g", "Max 12 kg  e=2 g", "Max 30 kg  e=5 g", "Max 3 kg  e=1 g",
            "Max 6 kg  e=1 g", "Max 3/6 kg  e=1/2 g"
        };

        private static readonly Brush Normal = Brushes.Black;
        private static readonly Brush Selected = Brushes.DarkSlateBlue;

        private readonly TextBlock description, weight, price, total, tare, capacity;
        private readonly Border descriptionPart, weightPart, pricePart, totalPart;
        private IScale scale;
        private string currency = "";
        private string amountFormat = "0.00";

        public event EventHandler<DisplayClickEventArgs> DisplayClick;

        public Display()
        {
            Grid grid = new Grid { Background = Normal };
            for (int i = 0; i < 3; i++)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(160) });
            }
            for (int i = 0; i < 3; i++)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }

            descriptionPart = AddPart(grid, DisplayPart.Description, "", 0, 0, 3, out description);
            weightPart = AddPart(grid, DisplayPart.Weight, "kg", 1, 0, 1, out weight);
            pricePart = AddPart(grid, DisplayPart.Price, "price", 1, 1, 1, out price);
            totalPart = AddPart(grid, DisplayPart.Total, "total", 1, 2, 1, out total);

            tare = AddText(grid, 2, 0, 12);
            capacity = AddText(grid, 2, 2, 12);
            capacity.TextAlignment = TextAlignment.Right;

            Content = grid;
        }

        /// <summary>
        /// Places the display on the canvas at the position.
        /// </summary>
        public void Show(Canvas canvas, Point position)
        {
            Canvas.SetLeft(this, position.X);
            Canvas.SetTop(this, position.Y);
            if (!canvas.Children.Contains(this))
            {
                canvas.Children.Add(this);
            }
        }

        public IScale Scale
        {
            set
            {
                if (scale != null)
                {
                    scale.Refresh -= scale_Refresh;
                }
                scale = value;
                if (scale != null)
                {
                    scale.Refresh += scale_Refresh;
                }
            }
        }

        public void SetCurrency(string currencyInitials, int decimals)
        {
            currency = currencyInitials ?? "";
            amountFormat = decimals > 0 ? "0." + new string('0', decimals) : "0";
        }

        /// <summary>
        /// Shows the capacity of the index that the scale's configuration stores.
        /// </summary>
        public void SetCapacity(int capacityIndex)
        {
            capacity.Text = Capacities[capacityIndex >= 0 && capacityIndex < Capacities.Length ? capacityIndex : 0];
        }

        public bool IsPriceSelected
        {
            set { pricePart.Background = value ? Selected : Normal; }
        }

        public bool IsWeightSelected
        {
            set { weightPart.Background = value ? Selected : Normal; }
        }

        public bool IsDescriptionSelected
        {
            set { descriptionPart.Background = value ? Selected : Normal; }
        }

        private void scale_Refresh(object sender, RefreshEventArgs e)
        {
            if (Dispatcher.CheckAccess())
            {
                ShowInfo(e.DisplayInfo);
            }
            else
            {
                Dispatcher.BeginInvoke(new Action(() => ShowInfo(e.DisplayInfo)));
            }
        }

        private void ShowInfo(DisplayInfo info)
        {
            IsEnabled = info.IsEnabled;
            description.Text = info.Description;
            weight.Text = info.Flags.IsProductoNoPesado ? info.Units.ToString("0") : info.Weight.ToString("0.000");
            price.Text = info.Price.ToString(amountFormat);
            total.Text = info.Import.ToString(amountFormat) + " " + currency;
            tare.Text = info.Flags.HayTara ? "T " + info.Tara.ToString("0.000") : "";
        }

        private Border AddPart(Grid grid, DisplayPart part, string caption, int row, int column, int span, out TextBlock value)
        {
            StackPanel panel = new StackPanel();
            panel.Children.Add(new TextBlock { Text = caption, Foreground = Brushes.Gray, FontSize = 12 });
            value = new TextBlock { Foreground = Brushes.LightGreen, FontSize = 32, TextAlignment = TextAlignment.Right };
            panel.Children.Add(value);

            Border border = new Border { Child = panel, Background = Normal, Padding = new Thickness(6), Margin = new Thickness(2) };
            border.MouseLeftButtonUp += (sender, e) => SendDisplayClick(part);
            Grid.SetRow(border, row);
            Grid.SetColumn(border, column);
            Grid.SetColumnSpan(border, span);
            grid.Children.Add(border);
            return border;
        }

        private TextBlock AddText(Grid grid, int row, int column, double fontSize)
        {
            TextBlock text = new TextBlock { Foreground = Brushes.Gray, FontSize = fontSize, Margin = new Thickness(8, 2, 8, 4) };
            Grid.SetRow(text, row);
            Grid.SetColumn(text, column);
            grid.Children.Add(text);
            return text;
        }

        private void SendDisplayClick(DisplayPart part)
        {
            if (DisplayClick != null)
            {
                DisplayClick(this, new DisplayClickEventArgs(part));
            }
        }
    }
}
