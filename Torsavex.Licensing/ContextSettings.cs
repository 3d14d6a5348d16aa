using System;

namespace Torsavex.Licensing {
  /// <summary>
  ///   Settings for a license context
  /// </summary>
  public class ContextSettings {
    /// <summary>
    /// Null means no refresh interval has been set.
    /// </summary>
    private TimeSpan? refreshTime;
    /// <summary>
    /// Defaults to false, so rollback checks stay off unless enabled.
    /// </summary>
    private bool checkSystemTimeRollback;

    /// <summary>
    ///   How often refreshes should be triggered when Strategy.Trigger is enabled
    /// </summary>
    public TimeSpan? RefreshTime {
      get {
        return this.refreshTime;
      }
      set {
        this.refreshTime = value;
      }
    }

    /// <summary>
    ///   Whether system time rollbacks should be checked
    /// </summary>
    public bool CheckSystemTimeRoollback {
      get {
        return checkSystemTimeRollback;
      }
      set {
        checkSystemTimeRollback = value;
      }
    }
  }
}
