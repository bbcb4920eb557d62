/*
 * Immutable event data that pairs a DocumentMessageType with its message text, both fixed when the
 * object is constructed.
 */
using System;

namespace DrabeDex
{
  public class DocumentMessageEventArgs : EventArgs
  {
    public DocumentMessageEventArgs(DocumentMessageType messageType, string message)
    {
      this.MessageType = messageType;
      this.Message = message;
    }

    public DocumentMessageType MessageType { get; private set; }
    public string Message { get; private set; }
  }
}
