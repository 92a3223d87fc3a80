/*
 * Declares a void callback delegate that receives a Behavior together with an eStatus value.
 */
namespace Talvavan.BehaviorTree {
  public delegate void OnBehaviorCompleteHandler(Behavior behavior, eStatus status);
}
