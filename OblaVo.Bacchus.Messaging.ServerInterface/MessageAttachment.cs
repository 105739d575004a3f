/*
 * Serializable base for attachments, whose subclasses supply a name, a data stream, a copy, and
 * the cleanup that Message.SendComplete calls.
 */
namespace OblaVo.Bacchus.Messaging.ServerInterface
{
  using System;
  using System.IO;

  [Serializable()]
  public abstract class MessageAttachment
  {
    #region ICloneable Members
    public abstract MessageAttachment Clone();
    #endregion
    public abstract Stream GetFileData();
    public abstract string AttachmentName { get; }
    public abstract void CleanUp();
  }
}
