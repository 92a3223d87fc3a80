/*
 * Tries children in order, one at a time, succeeding with the first child that succeeds and
 * failing if all fail. Each child is inserted with this node's cached completion handler, and
 * OnChildComplete advances mCurrentIndex on failure and inserts the next child.
 */
using UnityEngine;

namespace Talvavan.BehaviorTree 
{
	public class Selector : Composite
	{
	    public Selector(string name, BehaviorTreeController controller, params Behavior[] behaviors) : base (name, controller, behaviors)
		{
        }

        public override void Enter()
        {
            base.Enter();

            // With no children or no controller nothing is inserted, so this node gets no child
            // result.
            if((mController != null) && (mChildren.Count > 0))
            {
                mChildren[mCurrentIndex].OnCompleteEvent.Add(mCachedHandler);
                mController.Insert(mChildren[mCurrentIndex]);
            }
        }

        protected override void OnChildComplete(Behavior child, eStatus status)
        {
            // Removing before the status check keeps the child's handler stack balanced even when
            // the result is ignored.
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
                // Example: with children [A, B, C], A fails, the index becomes 1 and B is
                // inserted; if B succeeds so does the selector, and if C also fails the index
                // reaches 3, equal to Count, giving kFailure.
                ++mCurrentIndex;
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
