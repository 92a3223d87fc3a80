/*
 * Declares a parameterless delegate that returns a bool, for condition checks in the behavior
 * tree.
 */
namespace Talvavan.BehaviorTree {
  public delegate bool ConditionFn();
}
