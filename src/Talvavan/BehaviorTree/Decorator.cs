using UnityEngine;

namespace Talvavan.BehaviorTree
{
	/// <summary>
	/// Decorator class. Wraps a single behavior. Has 4 overridable functions to add custom functionality. 
	/// Enter(), Update(), LateUpdate and Exit().<br/>
	/// Classes of custom decorators that inherit this class must call the base functions first, 
	/// before adding their own functionality. 
	/// </summary>
	public abstract class Decorator : Behavior
	{		
		#region Private Variables

		protected Behavior 						mBehavior;
		protected BehaviorTreeController 		mController;
		protected OnBehaviorCompleteHandler		mCachedHandler;

		#endregion

		#region Public Methods

		/// <summary>
		/// Constructor. Takes the behavior tree controller and behavior as arguments. 
		/// The behavior tree controller is needed to insert and terminate behaviors.
		/// </summary>
		/// <param name="controller">Behavior tree controller.</param>
		/// <param name="behavior">Behavior to wrap.</param>
		public Decorator(BehaviorTreeController controller, Behavior behavior)
		{
			mController = controller;
			mBehavior = behavior;

			if (mController == null)
			{
				Debug.LogError("BehaviorTreeController cannot be null!");
			}

			if (mBehavior == null)
			{
				Debug.LogError("Behavior cannot be null!");
			}

			if (mCachedHandler == null)
			{
				// One delegate is kept so the same object is passed to both Add and Remove on the
				// child's event.
				mCachedHandler = OnChildComplete;
			}
		}

		/// <summary>
		/// Called once when behavior is inserted in the behavior tree for execution. This is the decorators turn 
		/// in the behavior tree, it inserts it's child behavior for execution.
		/// </summary>
		public override void Enter()
		{
            base.Enter();
			
			// Subscribe before inserting, so the handler is in place whenever the child completes.
			mBehavior.OnCompleteEvent.Add(mCachedHandler);
			mController.Insert(mBehavior);
		}

		/// <summary>
		/// Called once when behavior is completing execution. Terminates child behavior.
		/// </summary>
		public override void Exit()
		{
            // Only a child that is still running or suspended is stopped; a child that already
            // finished is left as it is.
            if(mBehavior != null)
			if (eStatus.kRunning == mBehavior.Status || eStatus.kSuspended == mBehavior.Status)
			{
				// Unsubscribe first so the forced stop of the child does not reach
				// OnChildComplete, which would terminate this decorator again.
				mBehavior.OnCompleteEvent.Remove(mCachedHandler);
				mController.Terminate(mBehavior, eStatus.kForceTerminated);
			}

			base.Exit();
		}
			
		#endregion

		#region Private Methods

		/// <summary>
		/// Callback to handle child complete. After child completes, it fires an event to the decorator. 
		/// The decorator terminates it's child and returns the status to the receiver. 
		/// </summary>
		/// <param name="child">Child behavior terminating.</param>
		/// <param name="status">End status.</param>
		private void OnChildComplete(Behavior child, eStatus status)
		{
			// Enter subscribes again on every entry, so the handler is removed on every
			// completion.
			child.OnCompleteEvent.Remove(mCachedHandler);

			// The decorator ends with the same status as its child. Any other status is only
			// logged, and the decorator keeps going.
			if (eStatus.kFailure == status)
			{
				mController.Terminate(this, eStatus.kFailure);
			}
			else if (eStatus.kSuccess == status)
			{
				mController.Terminate(this, eStatus.kSuccess);
			}
			else if (eStatus.kForceTerminated == status)
			{
				mController.Terminate(this, eStatus.kForceTerminated);
			}
			else
			{
				Debug.LogError("Behavior with name " + child.Name + " finished with status " + status.ToString());
			}
		}

		#endregion
	}
}
