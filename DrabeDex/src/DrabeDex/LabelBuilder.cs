/*
 * Builds a label report from scale display data. The first Build copies the item and display
 * values into a new DocumentLine, then hands it to the second Build, which wraps it in a
 * LabelReport.
 */
using EPELSA;
using Informes;
using System;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Drawing.Printing;


namespace DrabeDex
{
    static public class LabelBuilder
    {
        static public Informe Build(EPELSA.DisplayInfo displayInfo, EPELSA.ItemScale item, string currencyInitials, int decimals)
        {
            DocumentLine dl = new DocumentLine();
            dl.currencyInitials = currencyInitials;
            dl.decimalPoints = decimals;
            dl.Description = item.Description;
            dl.IdItem = item.IdItem;
            // Non-weighed products take the unit count as Units, weighed ones take the weight, and
            // IsWeight is the inverse of the flag.
            dl.IsWeight = !displayInfo.Flags.IsProductoNoPesado;
            if (displayInfo.Flags.IsProductoNoPesado)
            {
                dl.Units = displayInfo.Units;
            }
            else
            {
                dl.Units = displayInfo.Weight;
            }
            dl.Price = displayInfo.Price;
            dl.Import = displayInfo.Import;

            return Build(dl);
        }

        static public Informe Build(DocumentLine line)
        {
            return new LabelReport(line);
        }
    }
}
