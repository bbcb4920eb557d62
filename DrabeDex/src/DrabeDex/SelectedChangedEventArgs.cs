/*
 * Event data telling whether an item became selected; IsSelected is fixed at construction and
 * read-only outside.
 */
using System;

namespace DrabeDex
{
    public class SelectedChangedEventArgs : EventArgs
    {
        public SelectedChangedEventArgs(bool isSelected)
        {
            IsSelected = isSelected;
        }

        public bool IsSelected { get; private set; }
    }
}
