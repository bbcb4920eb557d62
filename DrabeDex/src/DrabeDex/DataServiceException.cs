/*
 * An exception that carries a DataServiceExceptionType along with a message and stack trace,
 * either copied from a wrapped exception or passed in directly.
 */
using System;

namespace DrabeDex
{
  public class DataServiceException : Exception
  {
    public DataServiceException(Exception innerException)
    {
      this.Message = innerException.Message;
      // Only one level of inner exception is added to the message, on its own line; deeper levels
      // are left out.
      if (innerException.InnerException != null)
      {
        this.Message = this.Message + Environment.NewLine + innerException.InnerException.Message;
      }
      this.StackTrace = innerException.StackTrace;
    }

    public DataServiceException(DataServiceExceptionType exceptionType, string message)
    {
      this.ExceptionType = exceptionType;
      this.Message = message;
    }

    public DataServiceExceptionType ExceptionType { get; set; }
    public new string Message { get; private set; }
    public new string StackTrace { get; private set; }    
  }
}
