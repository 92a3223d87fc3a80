namespace Talvavan.BehaviorTree {
  /// <summary>
  /// The status of a behavior tree
  /// </summary>
  public enum eStatus : int {
    /// <summary>
    /// First member is zero, so default(eStatus) and unset fields read kInvalid.
    /// </summary>
    kInvalid,           // Not a valid status
    kRunning,           // Not complete yet
    kSuccess,           // Completed successfully
    kFailure,           // Failed to complete
    kSuspended,         // Suspended operation
    kForceTerminated    // Forced termination
  }
}
