using UnityEngine;

namespace Talvavan.BehaviorTree
{
	/// <summary>
	/// Behavior base class. A behavior is an action. The behavior tree consists of primarily 3 types of behaviors. Composites,
	/// Decorators, and actions (actions are specific classes that inherit this class). 
	/// </summary>
	public abstract class Behavior
	{
		#region Private Variables

		private string 		mName 	= string.Empty;
		private eStatus 	mStatus;

		#endregion

		#region Protected Methods

		protected Behavior()
		{
		}

		#endregion
		
		#region Public Members

		/// <summary>
		/// Name of the behavior instance.
		/// </summary>
		public string Name
		{
			set
			{
				mName = value;
			}
			get
			{
				return mName;
			}
		}

		/// <summary>
		/// Status of the behavior instance.
		/// </summary>
		public eStatus Status
		{
			set
			{
				mStatus = value;
			}
			get
			{
				return mStatus;
			}
		}

		/// <summary>
		/// Called once when the behavior is inserted in the behavior tree for execution
		/// </summary>
		public virtual void Enter()
		{
			// Any status other than kInvalid marks the behavior as entered, which Exit relies on
			// to tell a first exit from a second one.
			Status = eStatus.kRunning;
		}

		/// <summary>
		/// Called once when the behavior is completing execution. Must call status terminate
		/// or any overridden class must call base.Exit().
		/// </summary>
		public virtual void Exit()
		{
			if (eStatus.kInvalid != Status)
			{
				// The status is reset to kInvalid before the event fires, so handlers see the
				// behavior as finished but still receive the status it ended with.
				eStatus oldStatus = Status;
				Status = eStatus.kInvalid;

				//Fire behavior complete event
				OnCompleteEvent.Execute(this, oldStatus);
			}
			else
			{
				Debug.LogError("Behavior exited without entering first!");
			}
		}

		/// <summary>
		/// Called after enter once every frame. This function must set the behavior status, 
		/// in any of the overridden classes. 
		/// </summary>
		public virtual void Update()
		{
		}

		/// <summary>
		/// Called after update. Used to integrate update in physics loop (variable rate)
		/// </summary>
		public virtual void FixedUpdate()
		{
		}

		/// <summary>
		/// Called after update. Used to any post update action executed once every frame.
		/// </summary>
		public virtual void LateUpdate()
		{
		}

		/// <summary>
		/// Parents add their handler here to learn how the behavior ended; Exit fires it once for
		/// each entry.
		/// </summary>
		public BehaviorCompleteEvent OnCompleteEvent = new BehaviorCompleteEvent();

		#endregion
	}
}
