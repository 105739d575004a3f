/*
 * Holds the HTML and plain-text versions of a message body; both start as null.
 */
namespace OblaVo.Bacchus.Messaging.ServerInterface
{
  using System;

  [Serializable()]
  public class MessageBody
  {
    #region Public Members
    public string HTMLBody { get; set; }
    public string PlainTextBody { get; set; }
    #endregion
  }
}
