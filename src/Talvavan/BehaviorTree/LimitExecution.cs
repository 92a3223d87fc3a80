using UnityEngine;

namespace Talvavan.BehaviorTree
{
	/// <summary>
	/// Decorator class that is used to limit the execution of the decorator to a specified time.
	/// If the execution goes beyond the set time, this decorator will be terminated, no matter what
	/// the status of it's child.
	/// </summary>
	public class LimitExecution : Decorator
	{
		#region Private Variables

		private float	mStartTime;
		private float 	mSeconds;

		#endregion
		
		#region Public Methods

		/// <summary>
		/// Constructor that takes the limiting time in seconds, behavior tree controller, and decorated behavior.
		/// </summary>
		/// <param name="seconds">Limit in seconds.</param>
		/// <param name="controller">Behavior tree controller.</param>
		/// <param name="behavior">Behavior that will be limited.</param>
		public LimitExecution(string name, float seconds, BehaviorTreeController controller, Behavior behavior) : base(controller, behavior)
		{
			Name = name;
			mSeconds = seconds;
		}
		
		/// <summary>
		/// Log time that decorator is inserted.
		/// </summary>
		public override void Enter()
		{
			base.Enter();
			mStartTime = Time.time;
		}
		
		/// <summary>
		/// Checks if current time is past limit. If so, decorator is terminated, no matter
		/// what the status the decorated behavior.
		/// </summary>
		public override void Update()
		{
			// Example: entered at 10.0 with a limit of 2 seconds, the decorator ends on the first
			// Update after 12.0.
			if ((Time.time - mStartTime) > mSeconds)
			{
				// Reaching the limit counts as success; Exit then force terminates the child if it
				// is still running or suspended.
				mController.Terminate(this, eStatus.kSuccess);
			}
		}
		#endregion
	}
}
