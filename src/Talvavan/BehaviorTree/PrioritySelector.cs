/*
 * Runs children one after another in list order and ends with the first kSuccess. Enter inserts
 * the child at mCurrentIndex with the cached completion handler; each kFailure moves on to the
 * next child, and running out of children ends this node with kFailure.
 */
using UnityEngine;

namespace Talvavan.BehaviorTree 
{
	public class PrioritySelector : Composite
	{
	    public PrioritySelector(string name, BehaviorTreeController controller, params Behavior[] behaviors) : base (name, controller, behaviors)
		{
        }

        public override void Enter()
        {
            base.Enter();

            // Without a controller or children, no child is inserted and no result arrives through
            // OnChildComplete.
            if((mController != null) && (mChildren.Count > 0))
            {
                mChildren[mCurrentIndex].OnCompleteEvent.Add(mCachedHandler);
                mController.Insert(mChildren[mCurrentIndex]);
            }
        }

        protected override void OnChildComplete(Behavior child, eStatus status)
        {
            // Unregistering comes before any early return, so the child's handler stack stays
            // balanced.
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
                ++mCurrentIndex;
                // Example: with two children, a failure of the second makes the index 2, not below
                // Count, so this node fails.
                if(mCurrentIndex < mChildren.Count)
                {
                    mChildren[mCurrentIndex].OnCompleteEvent.Add(mCachedHandler);
                    mController.Insert(mChildren[mCurrentIndex]);
                }
                else
                {
                    mController.Terminate(this, eStatus.kFailure);
                }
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
