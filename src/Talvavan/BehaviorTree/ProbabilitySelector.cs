using System.Collections.Generic;
using UnityEngine;

namespace Talvavan.BehaviorTree
{
	/// <summary>
	/// Executes one child behavior from a bank of behaviors. After a child has executed, the probability tree returns
	/// the status for the child.<br/>
	/// Ex: Behavior A has weight 3 and Behavior B has weight 7. The probability of A being executed is the following= (3 / (3+7)) = 0.3 or 30%, whereas,
	/// B has a probability of 70%.
	/// </summary>
	public class ProbabilitySelector : Composite
	{

        #region Private Variables

		private float		mWeightsSum;
		/// <summary>
		/// Running totals, not single weights: weights 3 and 7 are stored as 3 and 10, and
		/// mWeightsSum ends at 10.
		/// </summary>
		private List<float>	mWeights = new List<float>();

		#endregion
		
		#region Public Methods

		/// <summary>
		/// Constructor. Takes name, behavior tree controller, and params of probability decorators as arguments.
		/// The behavior tree controller is needed to insert behaviors. The probability decorators wrap the child behavior
		/// and give them a weight to use in choosing which child to execute.
		/// </summary>
		/// <param name="name">Name of behavior.</param>
		/// <param name="controller">Behavior tree controller.</param>
		/// <param name="behaviors">Probability decorated behaviors to be used as the bank of behaviors.</param>
		public ProbabilitySelector(string name, BehaviorTreeController controller, params ProbabilityBehavior[] behaviors)
		: base(name, controller, behaviors)
		{
			// The totals must follow the order of the children, because mWeights[i] is matched
			// with mChildren[i].
			for (int i = 0; i < behaviors.Length; ++i)
			{
				mWeightsSum   += behaviors[i].Weight;

				// Record the float weight so the probability can be found.
				mWeights.Add(mWeightsSum);
			}
		}

		/// <summary>
		/// Adds additional behavior to the bank of behaviors with given weight.
		/// </summary>
		/// <param name="child">Behavior to add.</param>
		/// <param name="weight">Value associated with the behavior.</param>
		public void Add(Behavior child, float weight)
		{
			// The total is recorded before the child is added, so the new weight lines up with the
			// index the child gets.
			mWeightsSum += weight;

			// Record the float weight so the probability can be found.
			mWeights.Add(mWeightsSum);

			Add(child);
		}

		/// <summary>
		/// Called once when the behavior is inserted in the behavior tree for execution.
		/// Finds child behavior to execute based on probability weights. Child is inserted
		/// into the behavior tree for execution.
		/// </summary>
		public override void Enter()
		{
            base.Enter();

			// Scales the draw to the total weight. With totals 3 and 10, a draw of 0.25 gives 2.5
			// and picks the first child; a draw of 0.5 gives 5.0 and picks the second.
			float randomInterval = mRandom.Range(0.0f, 1.0f) * mWeightsSum;

			// Go through list of child behaviors and find which to execute based on corresponding weight.
			for (int i = 0; i < mChildren.Count; ++i)
			{
				// The first running total at or above the point wins, so each child's share equals
				// its weight over the sum.
				if (randomInterval <= mWeights[i])
				{
					// If no total matches, the child at the current mCurrentIndex is used.
					mCurrentIndex = i;
					break;
				}
			}

			mChildren[mCurrentIndex].OnCompleteEvent.Add(mCachedHandler);
			mController.Insert(mChildren[mCurrentIndex]);
		}
		#endregion
		
		#region Protected Methods

		/// <summary>
		/// Callback to handle child behavior complete. After child completes, it fires an event to the composite quit. 
		/// The composite terminates it's child and returns the status to the receiver. 
		/// </summary>
		/// <param name="child">Child behavior complete.</param>
		/// <param name="status">End status.</param>
		protected override void OnChildComplete(Behavior child, eStatus status)
		{
			child.OnCompleteEvent.Remove(mCachedHandler);

			// A child that reports after this selector has left kSuspended, for example while it
			// is being exited, is ignored.
			if (eStatus.kSuspended != Status)
				return;

			if (eStatus.kSuccess == status)
			{
				mController.Terminate(this, eStatus.kSuccess);
			}
			else if (eStatus.kFailure == status)
			{
				mController.Terminate(this, eStatus.kFailure);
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
