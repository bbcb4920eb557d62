/*
 * Event data holding an Ok flag and the related Document, both assignable only through the
 * constructor.
 */
using System;
using System.CodeDom;

namespace DrabeDex
{
    public class SaleFinishedEventArgs:EventArgs
    {
        public SaleFinishedEventArgs(bool ok,Document document)
        {
            this.Ok = ok;
            this.Document = document;
        }

        public bool Ok { get; private set; }
        public Document Document { get; private set; }
    }
}
