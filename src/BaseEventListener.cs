using Talvavan.BehaviorTree;

/// <summary>
/// Base of the AI's event listeners. Subclasses add mCachedEventHandler to a perception event on
/// Enter and remove it on Exit; when the event fires, the listener completes with success, which
/// gives the Condition waiting on it its result.
/// </summary>
public abstract class BaseEventListener : EventListener
{
	private AIController mAIController;
	protected PerceptionController.PerceptionEventHandler mCachedEventHandler;

	protected BaseEventListener(AIController controller)
	{
		mAIController = controller;
		mCachedEventHandler = OnEvent;
	}

	public AIController AIController
	{
		get { return mAIController; }
	}

	public abstract string GetId();

	private void OnEvent()
	{
		mAIController.BehaviorTreeController.Terminate(this, eStatus.kSuccess);
	}
}
