/*
 * Event data for a selected item: the item value, a point and a panel name, all fixed at
 * construction.
 */
#region RequiredNamespaces

using System;
using System.Windows;

#endregion

namespace DrabeDex
{
    public class ItemSelectedEventArgs: EventArgs
    {
        private object value;
        private Point position; 
        private string nameSelectedPanel;

        /// <summary>
        /// Omitting the panel name is the same as passing an empty one.
        /// </summary>
        public ItemSelectedEventArgs(object value, Point position):
            this(value,position,"")
        {
        }

        public ItemSelectedEventArgs(object value, Point position, string nameSelectedPanel)
        {
            this.value = value;
            this.position = position;
            // Null becomes an empty string, so NameSelectedPanel is never null.
            this.nameSelectedPanel = nameSelectedPanel == null ? "" : nameSelectedPanel;
        }

        public object Value
        {
            get { return this.value; }
        }

        public Point Position
        {
            get { return this.position; }
        }


        public string NameSelectedPanel
        {
            get { return this.nameSelectedPanel; }
        } 
    }
}
