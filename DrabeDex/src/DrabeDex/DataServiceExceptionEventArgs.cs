/*
 * Wraps a DataServiceException in EventArgs so event handlers can receive it; the exception is
 * fixed when the object is constructed.
 */
using System;

namespace DrabeDex
{
	public class DataServiceExceptionEventArgs : EventArgs
	{
		public DataServiceExceptionEventArgs(DataServiceException exception)
		{
			this.Exception = exception;
		}
		
		public DataServiceException Exception { get; private set; }
	}
}
