/*
 * Remote-callable base that builds a message from a principal, a connection and untyped data; the
 * second method also dispatches what it builds.
 */
namespace OblaVo.Bacchus.Messaging.ServerInterface
{
  using System;
  using System.Security.Principal;

  public abstract class MessageGeneratorServerInterface : MarshalByRefObject
  {
    public abstract Message GenerateMessage(
      IPrincipal principal,
      ConnectionInfo connInfo,
      object data,
      bool getRecipients);

    public abstract void GenerateAndDispatchMessage(
      IPrincipal principal,
      ConnectionInfo connInfo,
      object data);
  }
}
