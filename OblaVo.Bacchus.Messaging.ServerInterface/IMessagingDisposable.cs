namespace OblaVo.Bacchus.Messaging.ServerInterface
{
  /// <summary>
  /// Declares only a Dispose method and does not derive from IDisposable, so using statements
  /// cannot call it.
  /// </summary>
  public interface IMessagingDisposable
  {
    /// <summary>
    /// Implement dispose to dispose of system resources.
    /// </summary>
    void Dispose();
  }
}
