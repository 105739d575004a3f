/*
 * Remote-callable base whose implementations reload message settings for the given connection.
 */
namespace OblaVo.Bacchus.Messaging.ServerInterface
{
  using System;

  public abstract class MessageAdminServerInterface : MarshalByRefObject
  {
    public abstract void RefreshMessageSettings(ConnectionInfo connectionInfo);
  }
}
