/*
 * Runs exactly one child, picked at random each time this node is entered, and finishes with that
 * child's kSuccess, kFailure or kForceTerminated. The index comes from mRandom.Range over zero and
 * the child count, and the chosen child is inserted with this node's cached completion handler.
 */
using UnityEngine;

namespace Talvavan.BehaviorTree 
{
	public class RandomSelector : Composite
	{
	    public RandomSelector(string name, BehaviorTreeController controller, params Behavior[] behaviors) : base (name, controller, behaviors)
		{
        }

        public override void Enter()
        {
            base.Enter();

            // Chosen before the controller check, so mCurrentIndex changes even when no controller
            // is set.
            mCurrentIndex = mRandom.Range(0, mChildren.Count);
            if(mController != null)
            {
                mChildren[mCurrentIndex].OnCompleteEvent.Add(mCachedHandler);
                mController.Insert(mChildren[mCurrentIndex]);
            }
        }

        protected override void OnChildComplete(Behavior child, eStatus status)
        {
            // Removing first keeps the child's handler stack balanced even when the result is then
            // ignored.
            child.OnCompleteEvent.Remove(mCachedHandler);

            if(Status != eStatus.kSuspended)
            {
                // This node was terminated by a parent of this node.
                return; 
            }

            if(status == eStatus.kSuccess)
            {
                mController.Terminate(this, eStatus.kSuccess);    
            }
            else if(status == eStatus.kFailure)
            {
                // No other child is tried after a failure.
                mController.Terminate(this, eStatus.kFailure);
            }
            else if(status == eStatus.kForceTerminated)
            {
                // This won't happen usually, but just a sanity check.
                mController.Terminate(this, eStatus.kForceTerminated);
            }
            else
            {
                Debug.LogError("Behavior: " + child.Name + " finished with status " + status);
            }
        }
    }
}
