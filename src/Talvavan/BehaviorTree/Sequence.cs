using System;
using UnityEngine;

namespace Talvavan.BehaviorTree
{

	/// <summary>
	/// Executes each behavior sequentially. If a behavior returns success, the next is executed. If a behavior fails, the 
	/// sequence terminates and fails. If the sequence reaches the final behavior on its list, then 
	/// it returns the status of the last behavior to the upper level.
	/// </summary>
	public class Sequence : Composite
	{

        #region Private Variables

		/// <summary>
		/// When true, a success of the last child starts the sequence over from the first child, so
		/// it never ends with success.
		/// </summary>
		bool mLoopable;

        #endregion
		
		#region Public Methods

		/// <summary>
		/// Constructor. Takes name, behavior tree controller, a loop flag, and params of behaviors as arguments.
		/// The behavior tree controller is needed to insert behaviors. If the loop flag is true, if the last behavior finishes successfully,
		/// the behavior tree resets to the first option and starts the sequence again. If it is false, the sequence terminates
		/// with success once all behaviors finish successfully.
		/// </summary>
		/// <param name="name">Name of behavior.</param>
		/// <param name="controller">Behavior tree controller.</param>
		/// <param name="loopable">Loop flag.</param>
		/// <param name="behaviors">Behaviors for the sequence.</param>
		public Sequence(string name, BehaviorTreeController controller, bool loopable, params Behavior[] behaviors)
		: base(name, controller, behaviors)
		{
			mLoopable = loopable;
		}

		/// <summary>
		/// Called once when the behavior is inserted in the behavior tree for execution.
		/// Inserts first behavior in sequence (or last behavior used if it was interrupted) into the behavior tree 
		/// for execution.
		/// </summary>
		public override void Enter()
		{
			base.Enter();

			
			if(0 == mChildren.Count) Debug.LogError("Sequence behavior has no children!");



			// Resumes at mCurrentIndex, which Exit resets to 0.
			mChildren[mCurrentIndex].OnCompleteEvent.Add(mCachedHandler);
			mController.Insert(mChildren[mCurrentIndex]);
		}
		#endregion
		
		#region Protected Methods

		/// <summary>
		/// Callback to handle child behavior complete. After child completes, it fires an event to the sequence composite. 
		/// The composite checks the status, goes to the next behavior if needed, or terminates it's child and returns the
		/// status to the receiver accordingly. 
		/// </summary>
		/// <param name="child">Child behavior complete.</param>
		/// <param name="status">End status.</param>
		protected override void OnChildComplete(Behavior child, eStatus status)
		{
			child.OnCompleteEvent.Remove(mCachedHandler);

			// A child that reports after the sequence has left kSuspended is ignored.
			if(eStatus.kSuspended != Status)
				return;

			// One failing child fails the whole sequence.
			if (eStatus.kFailure == status)
			{
				mController.Terminate(this, eStatus.kFailure);
			}
			else if (eStatus.kSuccess == status)
			{
				mCurrentIndex++;
                // Example with 3 children: after index 2 succeeds the index becomes 3. A looping
                // sequence wraps it to 0; otherwise 3 is past the end and the sequence succeeds.
                mCurrentIndex = mCurrentIndex < mChildren.Count ? mCurrentIndex : mLoopable ? 0 : mCurrentIndex;

                if (mCurrentIndex < mChildren.Count)
				{
					mChildren[mCurrentIndex].OnCompleteEvent.Add(mCachedHandler);
					mController.Insert(mChildren[mCurrentIndex]);
				}
				else
				{
					mController.Terminate(this, eStatus.kSuccess);
				}
			}
			else if (eStatus.kForceTerminated == status)
			{
				mController.Terminate(this, eStatus.kForceTerminated);
			}
			else
			{
				Debug.LogError("Behavior: " + child.Name + " finished with status " + status);
			}
		}

		#endregion

	}
}
