/*
 * Remote-callable base that handles one untyped unit of work for a principal against the given
 * connection.
 */
namespace OblaVo.Bacchus.Messaging.ServerInterface
{
  using System;
  using System.Security.Principal;

  public abstract class MessageTriggerServerInterface : MarshalByRefObject
  {
    public abstract void ProcessUnitOfWork(IPrincipal principal,
                                           ConnectionInfo connInfo,
                                           object unitOfWork);
  }
}
