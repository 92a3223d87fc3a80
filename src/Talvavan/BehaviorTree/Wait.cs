using UnityEngine;

namespace Talvavan.BehaviorTree
{
	/// <summary>
	/// Decorator class that is used to delay the start of it's child.
	/// </summary>
	public class Wait : Decorator
	{
		#region Private Variables

		private float	mStartTime;
		private float 	mSeconds;
		private bool	mTriggered;

		#endregion

		#region Public Methods

		/// <summary>
		/// Constructor that takes the delay in seconds, behavior tree controller, and decorated behavior.
		/// </summary>
		/// <param name="seconds">Delay in seconds.</param>
		/// <param name="controller">Behavior tree controller.</param>
		/// <param name="behavior">Behavior that will be delayed.</param>
		public Wait(string name, float seconds, BehaviorTreeController controller, Behavior behavior) : base(controller, behavior)
		{
			Name = name;
			mSeconds = seconds;
		}

		/// <summary>
		/// Called when behavior entered. Logs start time.
		/// </summary>
		public override void Enter()
		{
			// base.Enter is not called here, so the child is not inserted until the delay has
			// passed; the node runs meanwhile so the scheduler keeps updating it.
			Status = eStatus.kRunning;
			mTriggered = false;
			mStartTime = Time.time;
		}

		/// <summary>
		/// Checks if time is met, then inserts decorated behavior. After it is inserted, we do not call enter again.
		/// The status from the behavior when executed when be returned.
		/// </summary>
		public override void Update()
		{
			// Strictly greater, so even with a delay of 0 the child starts only once Time.time has
			// moved past the start time.
			if (!mTriggered && ((Time.time - mStartTime) > mSeconds))
			{
				// mTriggered makes sure the child is inserted only once.
				base.Enter();
				mTriggered = true;
			}
		}

		#endregion
	}
}
