namespace OblaVo.Bacchus.Messaging.ServerInterface
{
  using System;

  public abstract class MessageDispatchServerInterface
    : MarshalByRefObject
  {
    /// <summary>
    /// Returns a fresh message to be used when sending 
    /// message of a new format thru the dispatch object
    /// </summary>
    /// <returns>A fresh Message object
    /// </returns>
    public abstract Message NewMessage();

    /// <summary>
    /// Posts the specified Message thru the dispatcher 
    /// object for later delivery (asyncronously)
    /// </summary>
    public abstract void PostMessage(ConnectionInfo connInfo, Message message);

    /// <summary>
    /// Unlike PostMessage, this has no remark about later delivery.
    /// </summary>
    public abstract void SendMessage(ConnectionInfo connInfo, Message message);

    /// <summary>
    /// Returns an untyped object, so callers must know the concrete settings type to use it.
    /// </summary>
    public abstract object Settings();
  }
}
