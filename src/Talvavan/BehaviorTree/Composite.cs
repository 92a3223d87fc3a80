using System;
using System.Collections.Generic;
using UnityEngine;

namespace Talvavan.BehaviorTree
{
	/// <summary>
	/// Composite base class. Composites are parents behaviors, they take a list of behaviors (leaf or parent behaviors) at run-time. 
	/// Different composites have different behavior with the array of behaviors. 1) Sequence - Executes each behavior passed to it sequentially and returns success
	/// if all behaviors passed, and failure if one fails to execute. 2) Parallel - Executes all behaviors in parallel (it doesnt give
	/// multithreading, but allows behaviors to occur on the same frame, with no secondary behavior waiting for the first behavior to finish to be executed).
	/// The parallel composite takes a policy parameter on failure and success. The default on failure is to continue even when there
	/// is a failure. The default on completion is to continue even when all behaviors complete. A parallel composite returns success or failure
	/// accordingly. See the parallel composite class for more detail. 3) Selector - The selector executes behaviors sequentially until
	/// one succeeds, then the behaviour terminates. If all behaviors fail, the composite returns failure. 4) ProbabilitySelector - Executes one behavior from a bank of behaviors. It takes a 
	/// list of probability decorators that have a certain weight. This weight affects the probability of a behavior being executed.
	/// </summary>
	public abstract class Composite : Behavior
	{
        #region Private Variables

		/// <summary>
		/// Every composite starts its random generator from this same seed.
		/// </summary>
		protected const int 					mRandomSeed = 12345;
		protected BehaviorTreeController 		mController;
		protected List<Behavior>				mChildren = new List<Behavior>();
		protected RandomGenerator				mRandom = new RandomGenerator(mRandomSeed);
		/// <summary>
		/// Index of the child currently in use; Exit sets it back to 0.
		/// </summary>
		protected int							mCurrentIndex;
		protected OnBehaviorCompleteHandler		mCachedHandler;

		#endregion

		#region Public Methods

		/// <summary>
		/// Constructor. Takes name, behavior tree controller, and params of behaviors as arguments.
		/// The behavior tree controller is needed to insert behaviors.
		/// </summary>
		/// <param name="name">Name of composite.</param>
		/// <param name="controller">Behavior tree controller.</param>
		/// <param name="behaviors">Behaviors for the composite.</param>
		public Composite(string name, BehaviorTreeController controller, params Behavior[] behaviors)
		{
			Name = name;
			mController = controller;

			// Add all behaviors to composite. Can be leaf or parent behaviors.
			for (int i = 0; i < behaviors.Length; ++i)
			{
				// A duplicate logs an error and is skipped; later behaviors are still added.
				if (true == mChildren.Contains(behaviors[i]))
				{
					Debug.LogError("Behavior already added! Remove duplicate entries of the behavior: " + behaviors[i].Name + " under subtree: " + Name);
					continue;
				}

				mChildren.Add(behaviors[i]);
			}
			
			if (mCachedHandler == null)
			{
				mCachedHandler = OnChildComplete;
			}
		}

		/// <summary>
		/// Called once when the behavior is inserted in the behavior tree for execution.
		/// Sets behavior status to suspended (waiting for children).
		/// </summary>
		public override void Enter()
		{
			base.Enter();
			// Composites wait on their children in kSuspended rather than kRunning. The child
			// completion handlers check for this status before acting.
			Status = eStatus.kSuspended;
		}

		/// <summary>
		/// Called once when the behavior is completed execution. Calls base after terminating leftover entered behaviors.
		/// </summary>
		public override void Exit()
		{
            // If the composite is exited but is still running or suspended, something is wrong
            if (Status == eStatus.kRunning || Status == eStatus.kSuspended)
			{
				Debug.LogError("Behavior exiting with status: " + Status + "!");
			}

			// Warn if composite has no children
			if (mChildren.Count == 0)
			{
				Debug.LogWarning(GetType().ToString() + " has no children!");
			}

			// Terminate all children that are still running or suspended
			for (int i = mChildren.Count - 1; i >= 0; --i)
			{
				if (eStatus.kRunning == mChildren[i].Status || eStatus.kSuspended == mChildren[i].Status)
				{
					mChildren[i].OnCompleteEvent.Remove(mCachedHandler);
					mController.Terminate(mChildren[i], eStatus.kForceTerminated);
				}
			}

			// Reset so the next entry starts again from the first child.
			mCurrentIndex = 0;

			base.Exit();
		}

		/// <summary>
		/// Callback handler, used to determine behaviors ending status. Each composite derives this
		/// function. 
		/// </summary>
		/// <param name="child">Child behavior complete.</param>
		/// <param name="status">End status</param>
		protected abstract void OnChildComplete(Behavior child, eStatus status);

		/// <summary>
		/// Adds additional behavior to composite.
		/// </summary>
		/// <param name="child">Behavior to add.</param>
		public virtual void Add(Behavior child)
		{
			// Unlike the constructor, this does not check for duplicates.
			mChildren.Add(child);
		}
		#endregion
	}
}
