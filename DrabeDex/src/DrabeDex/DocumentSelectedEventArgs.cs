/*
 * Carries the document chosen in a list to DocumentSelected handlers.
 */
using System;

namespace DrabeDex
{
	public class DocumentSelectedEventArgs : EventArgs
	{
		public DocumentSelectedEventArgs(Document doc)
		{
			this.Document = doc;
		}
		
		public Document Document { get; private set; }
	}
}
