using UnityEngine;

/// <summary>
/// Base of the AI components: fetches the perception and behaviour tree controllers on the same
/// object and builds the tree on awake. Disabling it stops the tree; enabling starts it again.
/// </summary>
[RequireComponent(typeof(BehaviorTreeController))]
public abstract class AIController : MonoBehaviour
{
	private PerceptionController mPerception;
	private BehaviorTreeController mBehaviorTreeController;

	public PerceptionController Perception
	{
		get { return mPerception; }
	}

	public BehaviorTreeController BehaviorTreeController
	{
		get { return mBehaviorTreeController; }
	}

	void Awake()
	{
		OnAwake();
	}

	void Start()
	{
		OnStart();
	}

	void Update()
	{
		OnUpdate();
	}

	protected abstract void CreateBehaviorTree();

	protected virtual void OnAwake()
	{
		mPerception = GetComponent<PerceptionController>();
		mBehaviorTreeController = GetComponent<BehaviorTreeController>();
		// The tree runs only while this controller is enabled.
		mBehaviorTreeController.enabled = enabled;
		CreateBehaviorTree();
	}

	protected virtual void OnStart()
	{
	}

	protected virtual void OnUpdate()
	{
	}

	protected virtual void OnEnable()
	{
		mBehaviorTreeController.enabled = true;
	}

	protected virtual void OnDisable()
	{
		mBehaviorTreeController.enabled = false;
	}

	public bool AddObservable(MonoBehaviour observable)
	{
		return mPerception.AddObservable(observable);
	}

	/// <summary>
	/// Starts the tree over and forgets what perception knew, as after a respawn.
	/// </summary>
	public void Reset()
	{
		mBehaviorTreeController.Reset();
		mPerception.Reset();
	}
}
