using System;
using UnityEngine;

namespace Talvavan.BehaviorTree
{
	/// <summary>
	/// Executes all behaviors in parallel (it doesnt give multithreading, but allows behaviors to 
	/// occur on the same frame, with no secondary behavior waiting for the first behavior to 
	/// finish to be executed). The parallel composite takes a policy parameter on failure and 
	/// success. The default on failure is to continue even when there is a failure. If one of the
	/// behaviors fail and the failure policy is defaulted to continue, other behaviors continue 
	/// executing until completion and behavior tree terminates with failure. If failure policy is to 
	/// stop when a behavior fails, it doesnt matter what the success policy is set to as the behavior
	/// tree will terminate all it's children and return failure. The default on completion is to continue 
	/// even when all behaviors complete. If one of the behaviors completes the behavior tree continues executing
	/// until completion. Of all the behaviors succeed, the behavior tree terminates and returns success. If it terminated
	/// because of failure (not because of success), behavior tree terminates and returns failure.
	/// </summary>
	public class Parallel : Composite
	{
		public enum eFailurePolicy
		{
			kOneFail = 0,				// Terminates children (returns failure) if one parallel child fails.
			kAllFail,					// Continues execution of parallel children, even if one fails.
		}
		
		public enum eCompletionPolicy
		{
			kOneComplete = 0,			// Returns success if one parallel child succeeds.
			kAllComplete,				// Continues execution of parallel children, even when one finishes.
		}

		#region Private Variables

		private eFailurePolicy		mFailurePolicy;
		private eCompletionPolicy	mCompletionPolicy;
		/// <summary>
		/// Finished children are counted only under the policies that keep going; Exit resets both
		/// counts.
		/// </summary>
		private int					mFailedCount;
		private int					mSucceededCount;
		private int					mRunningCount;

		#endregion
		
		#region Public Methods

		/// <summary>
		/// Constructor. Takes name, behavior tree controller, failure policy, completion policy, and params of behaviors as arguments.
		/// The behavior tree controller is needed to insert behaviors. The failure and completion policies determine how the 
		/// behaviors fail or succeed. Please see class description for reference for supported policies.
		/// </summary>
		/// <param name="name">Name of the behavior.</param>
		/// <param name="controller">Behavior tree controller.</param>
		/// <param name="failPolicy">Failure policy.</param>
		/// <param name="completionPolicy">Completion policy.</param>
		/// <param name="behaviors">Behaviors for parallel composite.</param>
		public Parallel(string name, BehaviorTreeController controller, eFailurePolicy failPolicy, eCompletionPolicy completionPolicy, params Behavior[] behaviors)
		: base(name, controller, behaviors)
		{
			mFailurePolicy = failPolicy;
			mCompletionPolicy = completionPolicy;
		}
		
		/// <summary>
		/// Called once when the behavior is inserted in the behavior tree for execution.
		/// Inserts all behaviors into the behavior tree for execution.
		/// </summary>
		public override void Enter()
		{
			base.Enter();
			
			// Enter all parallel behaviors.
			for (int i = 0; i < mChildren.Count; ++i)
			{
				// Every child is subscribed and inserted in one pass, in list order.
				mChildren[i].OnCompleteEvent.Add(mCachedHandler);
				mController.Insert(mChildren[i]);
			}
		}

		/// <summary>
		/// Called once when the behavior is completed execution. Resets count variables. Calls base to reset rest of variables.
		/// </summary>
		public override void Exit()
		{
			// The counts only ever go up while the composite is suspended, so they must be cleared
			// before the next entry.
			mFailedCount = mSucceededCount = 0;

            base.Exit();
		}
		#endregion

		#region Protected Methods

		/// <summary>
		/// Callback to handle child complete. After child completes, it fires an event to the parallel composite. 
		/// The composite updates it's count, terminates it's children accordingly and returns the status to the receiver accordingly. 
		/// See enums above and class description for reference for failure and completion policies and their affects on the composite.
		/// </summary>
		/// <param name="child">Child behavior complete.</param>
		/// <param name="status">End status.</param>
		protected override void OnChildComplete(Behavior child, eStatus status)
		{
			child.OnCompleteEvent.Remove(mCachedHandler);

			// A child that reports after the parallel has left kSuspended is ignored.
			if (eStatus.kSuspended != Status)
				return;
			
		    // If failure
			if (eStatus.kFailure == status)
			{
		        // kOneFail ends the composite on the first failure; Exit then force terminates the
		        // children that are still running.
		        if(mFailurePolicy == Parallel.eFailurePolicy.kOneFail)
		        {
		            mController.Terminate(this, eStatus.kFailure);
		            return;
		        }

		        mFailedCount++;
            }
            // If success
            else if (eStatus.kSuccess == status)
            {
		        // kOneComplete ends with success on the first success, whatever the failure policy
		        // is.
		        if (mCompletionPolicy == Parallel.eCompletionPolicy.kOneComplete)
		        {
					mController.Terminate(this, eStatus.kSuccess);
					return;
				}
		        mSucceededCount++;
			}
		    // If force terminated
			else if (eStatus.kForceTerminated == status)
			{
				// A child that was forced to stop ends the whole parallel with the same status.
				mController.Terminate(this, eStatus.kForceTerminated);
			    return;
			}
		    else
		    {
                // Other statuses are only logged and not counted, so such a child never brings the
                // totals up to the child count.
                Debug.LogError("Behavior: " + child.Name + " finished with status " + status);
            }

		    // Reached only when every child has succeeded or failed. Example with 3 children under
		    // kAllComplete: 3 successes give success, while 2 successes and 1 failure give
		    // failure.
		    if (mSucceededCount + mFailedCount == mChildren.Count)
		    {
		        if (mCompletionPolicy == Parallel.eCompletionPolicy.kAllComplete)
		        {
		            if (mSucceededCount == mChildren.Count)
		            {
		                mController.Terminate(this, eStatus.kSuccess);
		            }
		            else
		            {
		                mController.Terminate(this, eStatus.kFailure);
		            }
		        }
		        else if (mFailurePolicy == Parallel.eFailurePolicy.kAllFail)
		        {
		            // Under kOneComplete any success has already ended the parallel, so every child
		            // failed here.
		            mController.Terminate(this, eStatus.kFailure);
		        }
		    }
		}
		#endregion
	}
}
