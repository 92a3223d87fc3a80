/*
 * Drives a computer-controlled plane by combining a behavior tree with steering that runs every
 * frame. CreateBehaviorTree builds a tree whose branches are gated by perception checks and
 * watched by listener nodes that subscribe to named perception events. The actions in those
 * branches set throttle and brake inputs, or shift the PathNavigator's Offset so the followed path
 * bends toward a pickup or away from other planes and obstacles; each of those actions sets the
 * Offset back to zero on Exit. Separately, every OnUpdate turns the navigator's current and target
 * path points into horizontal and vertical stick inputs on the PlaneController. The two steering
 * calculations share convergence flags, so the horizontal one has to run first in each frame.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

using Talvavan.BehaviorTree;

/// <summary>
/// Unity adds these components alongside this one, so the GetComponent calls in OnAwake find them
/// on the same GameObject.
/// </summary>
[RequireComponent(typeof(PathNavigator))]
[RequireComponent(typeof(PerceptionPlaneController))]
[RequireComponent(typeof(PlaneController))]

public class AIPlaneController : AIController
{
	// Debug
	public bool mDebugBoosterCollection;
	/// <summary>
	/// When set, both steering calculations log their inputs and draw their heading, target and
	/// path lines for half a second each frame.
	/// </summary>
	public bool mDebugPathNavigation;
	/// <summary>
	/// When set, the reposition actions draw the offset they chose for three seconds.
	/// </summary>
	public bool mDebugBehaviors;
	
	//Private Member Variables
	private PathNavigator	 				mPathNavigator;
	/// <summary>
	/// Cached in OnAwake and used only as the origin of the debug lines.
	/// </summary>
	private Transform		 				mTransform;
	/// <summary>
	/// Written by CalculateHorizontalInput each frame and read again by CalculateVerticalInput,
	/// which is why ProcessInput computes horizontal input before vertical input.
	/// </summary>
	private bool 							mConvergingToPathXZ;
	/// <summary>
	/// Written by CalculateVerticalInput when the heading is within about 18 degrees of the target
	/// in the YZ plane (cosine above 0.95).
	/// </summary>
	private bool							mConvergingToPathYZ;
	/// <summary>
	/// The miss distance from the previous frame. It starts at 0, so on the first frame the
	/// difference 0 minus a non-negative distance can't exceed 0.5, and the plane is never treated
	/// as converging then.
	/// </summary>
	private float							mPrevPathToPositionDistanceXZ;
	private PlaneController					mPlaneController;
	
	#region Properties
	
	/// <summary>
	/// Protected, yet the nested action classes read it through Controller because nested types can
	/// reach the enclosing class's protected members.
	/// </summary>
	protected PlaneController PlaneController
	{
		get
		{
			return mPlaneController;
		}
	}
	
	public PathNavigator PathNavigator
	{
		get
		{
			return mPathNavigator;
		}
	}
	
	/// <summary>
	/// Hides the base property. The as cast gives null when the base perception is not a
	/// PerceptionPlaneController, and every tree condition and reposition action dereferences this.
	/// </summary>
	public PerceptionPlaneController Perception
	{
		get
		{
			return base.Perception as PerceptionPlaneController;
		}
	}
	
	#endregion
	
	/// <summary>
	/// Perception must already be non-null here, because the tree reads its members while being
	/// built. The result replaces whatever tree the BehaviorTreeController held.
	/// </summary>
	protected override void CreateBehaviorTree()
	{
		// The root Parallel runs a crash listener beside the interactive Sequence. That Sequence
		// first checks that the plane has not crashed, then hands over to a Selector. The Selector
		// tries its branches in order: path clear, path obstructed, headed for collision, too
		// close to other planes, and pickable nearby. Each branch is a Sequence gated by a
		// perception predicate, followed by a Parallel of listener Conditions and actions, all
		// using the kOneFail and kOneComplete policies. Each listener Condition subscribes to one
		// perception event and is given the status it stands for. Reordering the Selector's
		// children changes which situation takes priority when several hold at once.
		Parallel rootBehavior = new Parallel("AI", BehaviorTreeController, 
											 Parallel.eFailurePolicy.kOneFail, 
											 Parallel.eCompletionPolicy.kOneComplete,
											 new Behavior[]
											 {
												new Condition(string.Empty, new CrashedListener(this), BehaviorTreeController, eStatus.kSuccess),
												
												new Sequence("Interactive behaviors", BehaviorTreeController,
															 false,
															 new Behavior[]
															 {
																new Condition("If not crashed", Perception.HasCrashed, eStatus.kFailure),
																new Selector("Root", BehaviorTreeController,
																			 new Behavior[]{
																				new Sequence("Is path clear", BehaviorTreeController,
																							 false,
																							 new Behavior[]{
																								new Condition("Path clear condition", Perception.IsPathClear, eStatus.kSuccess),
																								new Parallel("Path clear parallel", BehaviorTreeController,
																											 Parallel.eFailurePolicy.kOneFail, 
																											 Parallel.eCompletionPolicy.kOneComplete,
																											 new Behavior[]{
																												 new Condition(string.Empty, new PathObstructedListener(this), BehaviorTreeController, eStatus.kFailure),
																												 new Condition(string.Empty, new HeadedForCollisionListener(this), BehaviorTreeController, eStatus.kFailure),
																												 new Condition(string.Empty, new NotSafeFromObservableListener(this), BehaviorTreeController, eStatus.kFailure),
																												 new Condition(string.Empty, new PickableInCloseProximityListener(this), BehaviorTreeController, eStatus.kFailure),
																												 new FollowPath(this),
																												 new Sequence(string.Empty, BehaviorTreeController,
																															  true,
																															  new Behavior[]{
																																 new UseSpeedBoostGauge(this)
																															  }
																												 ),
																												 new Accelerate(this) // Keeps plane alive.
																											 })
																							 }),
																				new Sequence("Is path obstructed", BehaviorTreeController,
																							 false,
																							 new Behavior[]{
																								new Condition("Path clear condition", Perception.IsPathObstructed, eStatus.kSuccess),
																								new Condition("Headed for collision", Perception.IsHeadedForCollision, eStatus.kFailure),
																								new Parallel("Path clear parallel", BehaviorTreeController,
																											 Parallel.eFailurePolicy.kOneFail, 
																											 Parallel.eCompletionPolicy.kOneComplete,
																											 new Behavior[]{
																												 new Condition(string.Empty, new PathClearListener(this), BehaviorTreeController, eStatus.kSuccess),
																												 new Condition(string.Empty, new HeadedForCollisionListener(this), BehaviorTreeController, eStatus.kFailure),
																												 new RepositionToPass(this),
																												 new Accelerate(this)
																											 })
																							 }),
																				new Sequence("Are we headed for collision?", BehaviorTreeController,
																							 false,
																							 new Behavior[]{
																								new Condition("Headed for condition", Perception.IsHeadedForCollision, eStatus.kSuccess),
																								new Parallel("Avoid collision parallel", BehaviorTreeController,
																											 Parallel.eFailurePolicy.kOneFail, 
																											 Parallel.eCompletionPolicy.kOneComplete,
																											 new Behavior[]{
																												 new Condition(string.Empty, new PathClearListener(this), BehaviorTreeController, eStatus.kSuccess),
																												 new Condition(string.Empty, new CollisionAvertedListener(this), BehaviorTreeController, eStatus.kSuccess),
																												 new RepositionToAvoidCollision(this)
																											 })
																							 }),
																				new Sequence("Is too close to other planes", BehaviorTreeController,
																							 false,
																							 new Behavior[]{
																								new Condition("Not within a safe distance", Perception.IsNotSafeDistanceFromObservables, eStatus.kSuccess),
																								new Parallel("Reposition to a safe distance parallel", BehaviorTreeController,
																											 Parallel.eFailurePolicy.kOneFail, 
																											 Parallel.eCompletionPolicy.kOneComplete,
																											 new Behavior[]{
																												new Condition(string.Empty, new SafeFromObservableListener(this), BehaviorTreeController, eStatus.kSuccess),
																												new Condition(string.Empty, new HeadedForCollisionListener(this), BehaviorTreeController, eStatus.kFailure),
																												new RepositionToSafeDistance(this),
																												new Accelerate(this)
																											 })
																							 }),
																				new Sequence("Pickable in close proximity", BehaviorTreeController,
																							 false,
																							 new Behavior[]{
																								new Condition("Path clear condition", Perception.IsPickableInCloseProximity, eStatus.kSuccess),
																								new Parallel("Path clear parallel", BehaviorTreeController,
																											 Parallel.eFailurePolicy.kOneFail, 
																											 Parallel.eCompletionPolicy.kOneComplete,
																											 new Behavior[]{
																												 new Condition(string.Empty, new PathObstructedListener(this), BehaviorTreeController, eStatus.kFailure),
																												 new Condition(string.Empty, new HeadedForCollisionListener(this), BehaviorTreeController, eStatus.kFailure),
																												 new CollectClosestSpeedBooster(this),
																												 new Accelerate(this)
																											 })
																							 })
																			 })
															 })
											 });
		
		// Installs the tree only after it is fully built, so the controller never sees a partial
		// tree.
		BehaviorTreeController.Tree = rootBehavior;
	}
	
	#region Unity MonoBehaviour Messages

	/// <summary>
	/// Calls the base first, then caches the required components used by steering and by every
	/// nested action through Controller.
	/// </summary>
	protected override void OnAwake()
	{
		base.OnAwake();
		mPathNavigator = GetComponent<PathNavigator>();
		mPlaneController = GetComponent<PlaneController>();
		mTransform = transform;
	}
	
	/// <summary>
	/// Runs the base update before steering, so the inputs set by ProcessInput are the last ones
	/// written this frame by this component.
	/// </summary>
	protected override void OnUpdate()
	{
		base.OnUpdate();
		
		ProcessInput();
	}
	
	/// <summary>
	/// Steers toward the navigator's TargetPosition on every update regardless of which tree branch
	/// is active. Branches change the route only indirectly, through PathNavigator.Offset.
	/// </summary>
	private void ProcessInput()
	{
		Vector3 currentPosition = PlaneController.transform.position;
		Vector3 currentDirection = PlaneController.transform.forward;
		// Must come before the vertical call below, since CalculateVerticalInput reads
		// mConvergingToPathXZ, which this call refreshes.
		float horz = CalculateHorizontalInput(currentPosition, currentDirection, PathNavigator.CurrentPosition,  PathNavigator.TargetPosition);
		float vert = CalculateVerticalInput(currentPosition, currentDirection, PathNavigator.CurrentPosition, PathNavigator.TargetPosition);
		
		PlaneController.HorizontalInput = horz;
		PlaneController.VerticalInput = vert;
	}

	/// <summary>
	/// Switching the AI on switches the plane's flight controller on with it. This relies on
	/// mPlaneController having been set in OnAwake.
	/// </summary>
	protected override void OnEnable()
	{
		base.OnEnable();
		PlaneController.enabled = true;
	}

	/// <summary>
	/// Switching the AI off also stops the PlaneController, so the plane receives no further stick
	/// input from either source.
	/// </summary>
	protected override void OnDisable()
	{
		base.OnDisable();
		PlaneController.enabled = false;
	}
	
	/// <summary>
	/// Registers every other plane known to PlaneManager at start time as observable. Planes
	/// registered with the manager later are not added here.
	/// </summary>
	protected override void OnStart()
	{
		base.OnStart();
		
		// Add all other planes as observable initially.
		if(PlaneManager.Instance)
		{
			// Skipped entirely when PlaneManager.Instance tests false, which for a Unity object
			// includes a destroyed instance.
			int planeCount = PlaneManager.Instance.PlaneCount;
			for(int cntr = 0; cntr < planeCount; cntr++)
			{
				PlaneController plane;
				// Indices for which the manager reports no plane are skipped. The reference
				// comparison below keeps the plane from observing itself.
				if(PlaneManager.Instance.GetPlaneAtIndex(cntr, out plane) == true)
				{
					if(this.PlaneController != plane)
					{
						AddObservable(plane);
					}
				}
			}
		}
	}
	#endregion
	
	#region Private Implementation - Look at Steering
	
	/// <summary>
	/// Works in the XZ plane by flattening every point and the heading. It returns a value in the
	/// range -1 to 1 whose sign is the side of the heading the target lies on, and whose size grows
	/// as the heading diverges from the target. For example, a cosine of 0.995 (about 5.7 degrees)
	/// gives 0.5, and any cosine at or below 0.99 (about 8.1 degrees) saturates at 1. When the
	/// plane is converging, the value instead comes from the current roll, or from the side and
	/// distance of the current path point.
	/// </summary>
	private float CalculateHorizontalInput(Vector3 currentPosition, Vector3 currentDirection, Vector3 currentPathPosition, Vector3 targetPathPosition)
	{
		currentPosition = new Vector3(currentPosition.x, 0.0f, currentPosition.z);
		currentDirection = new Vector3(currentDirection.x, 0.0f, currentDirection.z).normalized;
		currentPathPosition = new Vector3(currentPathPosition.x, 0.0f, currentPathPosition.z);
		targetPathPosition = new Vector3(targetPathPosition.x, 0.0f, targetPathPosition.z);
		
		
		// Used only for the debug line showing the direction of the path segment.
		Vector3 pathAlignVector = (targetPathPosition - currentPathPosition).normalized;
		// Despite the name, this points from the plane to the navigator's current path point. Its
		// sign and length feed the converging case below.
		Vector3 currentPathToCurrentPositionStraightDist = (currentPathPosition - currentPosition);
		Vector3 currentPathToCurrentPositionDir = currentPathToCurrentPositionStraightDist.normalized;
		Vector3 targetPathDistanceVector = (targetPathPosition - currentPosition);
		// Unity's normalized gives a zero vector when the plane sits on the target point. The
		// cosine is then 0, upAngle is 0, and the input ends up 0.
		Vector3 targetPathDirection = targetPathDistanceVector.normalized;
		float currentVsTargetAngleCosXZ = Vector3.Dot(currentDirection, targetPathDirection);
		// The point the plane would reach by flying straight ahead for as far as the target is
		// away. Its gap from the target is the miss distance.
		Vector3 possibleProjectedTargetPositionXZ = currentPosition + (currentDirection * targetPathDistanceVector.magnitude);
		Vector3 actualProjectedTargetDirectionXZ = possibleProjectedTargetPositionXZ - targetPathPosition;
		float currentPathToCurrentPositionDistXZ = currentPathToCurrentPositionStraightDist.magnitude;
		float actualProjectedTargetDistanceXZ = actualProjectedTargetDirectionXZ.magnitude;
		
		// Converging means the miss distance shrank by more than 0.5 units since the last frame
		// while the heading is within about 26 degrees of the target (cosine above 0.9). For
		// example, a miss distance going from 12 to 11 with a cosine of 0.95 sets the flag.
		mConvergingToPathXZ = ((mPrevPathToPositionDistanceXZ - actualProjectedTargetDistanceXZ) > 0.5f && currentVsTargetAngleCosXZ > 0.9f);
		
		// Stored after the comparison so that the next frame compares against this frame's miss
		// distance.
		mPrevPathToPositionDistanceXZ = actualProjectedTargetDistanceXZ;
		
		
		// In Unity's left-handed axes, the y of this cross product is positive when the target
		// lies to the right of the heading. For a heading of (0,0,1) and a target direction of
		// (1,0,0), y is 1.
		Vector3 currentVsTargetCross = Vector3.Cross(currentDirection, targetPathDirection);
		// Gives -1, 0 or 1. The same sign test is used just below for the side of the path point.
		float upAngle = currentVsTargetCross.y < 0 ? -1 : (currentVsTargetCross.y > 0 ? 1 : 0);
		
		// Gives the side of the heading on which the current path point lies, used to pull the
		// plane back toward the path once its wings are level.
		Vector3 relativeCurrentPathToPosition = Vector3.Cross(currentDirection, currentPathToCurrentPositionDir);
		float sign = relativeCurrentPathToPosition.y < 0 ? -1 : (relativeCurrentPathToPosition.y > 0 ? 1 : 0);
		
		// Angles of 90 degrees or more clamp to a cosine of 0 and give full input, so a target
		// behind the plane is treated like one abeam.
		float input = (1-Mathf.Clamp(currentVsTargetAngleCosXZ, 0.0f, 1.0f));
		// The factor of 100 makes steering saturate within a few degrees. Values within Epsilon of
		// zero are forced to exactly 0.
		input = Mathf.Abs(input) > Mathf.Epsilon ? Mathf.Clamp(input*100, 0.0f, 1.0f) : 0.0f;
		input *= upAngle;
		
		if(mConvergingToPathXZ == true)
		{
			// While converging, turning input is replaced by a value from the normalized roll,
			// doubled and clamped. A roll of 0.3 gives 0.6, and a roll of 0.7 gives 1. Rolls
			// within ±0.01 count as level.
			input = Mathf.Abs(PlaneController.CurrentRollAngleNormalized) > 0.01f ? Mathf.Clamp(PlaneController.CurrentRollAngleNormalized*2, -1.0f, 1.0f) : 0.0f;
			if(Mathf.Abs(input) < Mathf.Epsilon)
			{
				// With level wings, the plane drifts toward the current path point with strength
				// equal to its distance, capped at 1. A gap of 0.4 units gives ±0.4, and 1 unit or
				// more gives ±1.
				input = Mathf.Clamp(currentPathToCurrentPositionDistXZ, 0.0f, 1.0f) * sign;
			}
		}
		
		
		if(mDebugPathNavigation == true)
		{
			Debug.Log("AI Horizontal Input: " + input);
			Debug.Log("Plane Roll Angle Normalized: " + PlaneController.CurrentRollAngleNormalized);
			Debug.DrawLine(currentPathPosition, currentPathPosition + (pathAlignVector * (targetPathDistanceVector.magnitude)), Color.yellow, 0.5f);
			Debug.DrawLine(mTransform.position, mTransform.position + (targetPathDirection*(targetPathDistanceVector.magnitude)), Color.magenta, 0.5f);
			Debug.DrawLine(mTransform.position, mTransform.position + (currentDirection*(targetPathDistanceVector.magnitude)), Color.cyan, 0.5f);
			Debug.DrawLine(targetPathPosition, targetPathPosition + Vector3.up*150, Color.yellow, 0.5f); 
		}
		
		return input;
	}
	
	/// <summary>
	/// Works in the world YZ plane by zeroing X of every point and the heading. This plane is fixed
	/// in the world, not turned with the heading. It produces a pitch input whose sign says whether
	/// the target is above or below, scaled down as roll grows. At a roll of 0.8 or more it gives
	/// -1, or 0 when horizontal steering is converging.
	/// </summary>
	private float CalculateVerticalInput(Vector3 currentPosition, Vector3 currentDirection, Vector3 currentPathPosition, Vector3 targetPathPosition)
	{
		currentPosition = new Vector3(0.0f, currentPosition.y, currentPosition.z);
		currentDirection = new Vector3(0.0f, currentDirection.y, currentDirection.z).normalized;
		currentPathPosition = new Vector3(0.0f, currentPathPosition.y, currentPathPosition.z);
		targetPathPosition = new Vector3(0.0f,targetPathPosition.y, targetPathPosition.z);
		
		
		Vector3 targetPathDistanceVector = (targetPathPosition - currentPosition);
		Vector3 targetPathDirection = targetPathDistanceVector.normalized;
		float currentVsTargetAngleCosYZ = Vector3.Dot(currentDirection, targetPathDirection);
		// Recomputed every frame from the current angle alone, unlike the XZ flag, which also
		// looks at the change since the previous frame.
		mConvergingToPathYZ = currentVsTargetAngleCosYZ > 0.95f;
		
		
		// Same shaping as the horizontal case: zero when aligned, and saturating at 1 once the
		// cosine falls to 0.99 or below.
		float input = (1-Mathf.Clamp01(currentVsTargetAngleCosYZ));
		// Computed input is at its max when directions are facing opposite ways.
		input = Mathf.Abs(input) > Mathf.Epsilon ? Mathf.Clamp(input*100, 0.0f,1.0f) : 0.0f;
		// A target above the plane gives -1, one below gives +1, and equal heights give 0, which
		// zeroes the input.
		float sign = targetPathPosition.y > currentPosition.y ? -1 : (targetPathPosition.y < currentPosition.y ? 1 : 0);
		input *= sign;
		
		
		// Pitch authority shrinks as the plane banks. At a roll of 0 the input is scaled by 0.8,
		// at 0.5 by 0.3, and it approaches 0 as roll nears 0.8.
		if(Mathf.Abs(PlaneController.CurrentRollAngleNormalized) < 0.8f)
		{
			input *= (0.8f - Mathf.Abs(PlaneController.CurrentRollAngleNormalized));
		}
		else if(Mathf.Abs(PlaneController.CurrentRollAngleNormalized) >= 0.8f)
		{
			// At a roll of 0.8 or more, the input is fixed at -1 unless the horizontal steering is
			// converging, in which case it is 0.
			input = !mConvergingToPathXZ ? -1 : 0;
		}
		else if(mConvergingToPathYZ == true)
		{
			input = Mathf.Abs(PlaneController.CurrentPitchAngleNormalized) > 0.01f ? Mathf.Clamp(PlaneController.CurrentPitchAngleNormalized, -1.0f, 1.0f) : 0.0f;
		}
					
		if(mDebugPathNavigation == true)
		{
			Debug.DrawLine(mTransform.position, mTransform.position + (targetPathDirection*(targetPathDistanceVector.magnitude)), Color.magenta, 0.5f);
			Debug.DrawLine(mTransform.position, mTransform.position + (currentDirection*(targetPathDistanceVector.magnitude)), Color.cyan, 0.5f);
		}
		
		return input;
	}
	
	#endregion
	
    #region BehaviorMessagesAndEventListeners
	
    /// <summary>
    /// Exposes the inherited Reset through a public, parameterless method.
    /// </summary>
    public void ResetMessage()
    {
        Reset();
    }
	
	/// <summary>
	/// Subscribes to the "SafeDistanceFromObservablesEvent" perception event. In the tree it gives
	/// kSuccess inside the too-close-to-other-planes branch.
	/// </summary>
	public class SafeFromObservableListener : BaseEventListener
	{
		public const string mId = "SafeFromObservableListener";
			
		//Constructor
		public SafeFromObservableListener(AIController controller)
			: base(controller)
		{
			
		}
		
		//Overrides
		public override string GetId()
		{
			return mId;
		}
		
		//Actions - Registration Handling
		public override void Enter()
		{
			// Registration happens after the base entry and is undone before the base exit, so the
			// subscription stays nested inside the base lifecycle.
			base.Enter ();
			
			// The key must match the string perception uses for this event. The cached handler is
			// the same object that Exit removes, so Enter and Exit have to be paired or the
			// handler stays subscribed.
			AIController.Perception.EventsDictionary["SafeDistanceFromObservablesEvent"].Add(mCachedEventHandler);
		}
		
		public override void Exit()
		{
			AIController.Perception.EventsDictionary["SafeDistanceFromObservablesEvent"].Remove(mCachedEventHandler);
			
			base.Exit();
		}
	}
	
	/// <summary>
	/// Subscribes to the "NotSafeDistanceFromObservablesEvent" event. The path-clear branch uses it
	/// with kFailure so that branch can end when another plane comes too close.
	/// </summary>
	public class NotSafeFromObservableListener : BaseEventListener
	{
		public const string mId = "NotSafeFromObservableListener";
			
		//Constructor
		public NotSafeFromObservableListener(AIController controller)
			: base(controller)
		{
			
		}
		
		//Overrides
		public override string GetId()
		{
			return mId;
		}
		
		//Actions - Registration Handling
		public override void Enter()
		{
			base.Enter ();
			
			AIController.Perception.EventsDictionary["NotSafeDistanceFromObservablesEvent"].Add(mCachedEventHandler);
		}
		
		public override void Exit()
		{
			AIController.Perception.EventsDictionary["NotSafeDistanceFromObservablesEvent"].Remove(mCachedEventHandler);
			
			base.Exit();
		}
	}
	
	/// <summary>
	/// Subscribes to the "ObservableApproachesEvent" perception event, using the same
	/// register-on-Enter, unregister-on-Exit pattern.
	/// </summary>
	public class ObservableApproachesListener : BaseEventListener
	{
		public const string mId = "ObservableApproachesListener";
			
		//Constructor
		public ObservableApproachesListener(AIController controller)
			: base(controller)
		{
			
		}
		
		//Overrides
		public override string GetId()
		{
			return mId;
		}
		
		//Actions - Registration Handling
		public override void Enter()
		{
			base.Enter ();
			
			AIController.Perception.EventsDictionary["ObservableApproachesEvent"].Add(mCachedEventHandler);
		}
		
		public override void Exit()
		{
			AIController.Perception.EventsDictionary["ObservableApproachesEvent"].Remove(mCachedEventHandler);
			
			base.Exit();
		}
	}
	
	/// <summary>
	/// Subscribes to the "PathObstructedEvent" event. It is paired with kFailure in the path-clear
	/// and pickable branches.
	/// </summary>
	public class PathObstructedListener : BaseEventListener
	{
		public const string mId = "PathObstructedListener";
			
		//Constructor
		public PathObstructedListener(AIController controller)
			: base(controller)
		{
			
		}
		
		//Overrides
		public override string GetId()
		{
			return mId;
		}
		
		//Actions - Registration Handling
		public override void Enter()
		{
			base.Enter ();
			
			AIController.Perception.EventsDictionary["PathObstructedEvent"].Add(mCachedEventHandler);
		}
		
		public override void Exit()
		{
			AIController.Perception.EventsDictionary["PathObstructedEvent"].Remove(mCachedEventHandler);
			
			base.Exit();
		}
	}
	
	/// <summary>
	/// Subscribes to the "PathClearEvent" event. It is paired with kSuccess in the obstructed and
	/// headed-for-collision branches.
	/// </summary>
	public class PathClearListener : BaseEventListener
	{
		public const string mId = "PathClearListener";
			
		//Constructor
		public PathClearListener(AIController controller)
			: base(controller)
		{
			
		}
		
		//Overrides
		public override string GetId()
		{
			return mId;
		}
		
		//Actions - Registration Handling
		public override void Enter()
		{
			base.Enter ();
			
			AIController.Perception.EventsDictionary["PathClearEvent"].Add(mCachedEventHandler);
		}
		
		public override void Exit()
		{
			AIController.Perception.EventsDictionary["PathClearEvent"].Remove(mCachedEventHandler);
			
			base.Exit();
		}
	}
	
	/// <summary>
	/// Subscribes to the "DamagedEvent" perception event, using the same register-on-Enter,
	/// unregister-on-Exit pattern.
	/// </summary>
	public class DamageListener : BaseEventListener
	{
		public const string mId = "DamageListener";
			
		//Constructor
		public DamageListener(AIController controller)
			: base(controller)
		{
			
		}
		
		//Overrides
		public override string GetId()
		{
			return mId;
		}
		
		//Actions - Registration Handling
		public override void Enter()
		{
			base.Enter ();
			
			AIController.Perception.EventsDictionary["DamagedEvent"].Add(mCachedEventHandler);
		}
		
		public override void Exit()
		{
			AIController.Perception.EventsDictionary["DamagedEvent"].Remove(mCachedEventHandler);
			
			base.Exit();
		}
	}
	
	/// <summary>
	/// Subscribes to the "CrashedEvent" event. In the tree it sits directly under the root Parallel
	/// with kSuccess.
	/// </summary>
	public class CrashedListener : BaseEventListener
	{
		public const string mId = "CrashedListener";
			
		//Constructor
		public CrashedListener(AIController controller)
			: base(controller)
		{
			
		}
		
		//Overrides
		public override string GetId()
		{
			return mId;
		}
		
		//Actions - Registration Handling
		public override void Enter()
		{
			base.Enter ();
			
			AIController.Perception.EventsDictionary["CrashedEvent"].Add(mCachedEventHandler);
		}
		
		public override void Exit()
		{
			AIController.Perception.EventsDictionary["CrashedEvent"].Remove(mCachedEventHandler);
			
			base.Exit();
		}
	}
	
	/// <summary>
	/// Subscribes to the "HeadedForCollisionEvent" event. Most branches include it with kFailure so
	/// a pending collision can cut them short.
	/// </summary>
	public class HeadedForCollisionListener : BaseEventListener
	{
		public const string mId = "HeadedForCollisionListener";
			
		//Constructor
		public HeadedForCollisionListener(AIController controller)
			: base(controller)
		{
			
		}
		
		//Overrides
		public override string GetId()
		{
			return mId;
		}
		
		//Actions - Registration Handling
		public override void Enter()
		{
			base.Enter ();
			
			AIController.Perception.EventsDictionary["HeadedForCollisionEvent"].Add(mCachedEventHandler);
		}
		
		public override void Exit()
		{
			AIController.Perception.EventsDictionary["HeadedForCollisionEvent"].Remove(mCachedEventHandler);
			
			base.Exit();
		}
	}
	
	/// <summary>
	/// Subscribes to the "CollisionAvertedEvent" event. It is paired with kSuccess in the
	/// collision-avoidance branch.
	/// </summary>
	public class CollisionAvertedListener : BaseEventListener
	{
		public const string mId = "CollisionAvertedListener";
			
		//Constructor
		public CollisionAvertedListener(AIController controller)
			: base(controller)
		{
			
		}
		
		//Overrides
		public override string GetId()
		{
			return mId;
		}
		
		//Actions - Registration Handling
		public override void Enter()
		{
			base.Enter ();
			
			AIController.Perception.EventsDictionary["CollisionAvertedEvent"].Add(mCachedEventHandler);
		}
		
		public override void Exit()
		{
			AIController.Perception.EventsDictionary["CollisionAvertedEvent"].Remove(mCachedEventHandler);
			
			base.Exit();
		}
	}
	
	/// <summary>
	/// Subscribes to the "PickableInCloseProximityEvent" event. The path-clear branch uses it with
	/// kFailure.
	/// </summary>
	public class PickableInCloseProximityListener : BaseEventListener
	{
		public const string mId = "PickableInCloseProximityListener";
			
		//Constructor
		public PickableInCloseProximityListener(AIController controller)
			: base(controller)
		{
			
		}
		
		//Overrides
		public override string GetId()
		{
			return mId;
		}
		
		//Actions - Registration Handling
		public override void Enter()
		{
			base.Enter ();
			
			AIController.Perception.EventsDictionary["PickableInCloseProximityEvent"].Add(mCachedEventHandler);
		}
		
		public override void Exit()
		{
			AIController.Perception.EventsDictionary["PickableInCloseProximityEvent"].Remove(mCachedEventHandler);
			
			base.Exit();
		}
	}
	
    #endregion
	
    #region BehaviorTree_Nodes
	/// <summary>
	/// Gives each action node the owning AIPlaneController, through which it reaches the
	/// PlaneController, PathNavigator and Perception of the same plane.
	/// </summary>
	public abstract class BaseAction : Action
	{
		//Private members
		private AIPlaneController mController;
		
		/// <summary>
		/// Each subclass returns its own mId constant.
		/// </summary>
		public abstract string GetId();
		
		//Constructor
		public BaseAction(AIPlaneController controller) 
		{
			mController = controller;
		}


		#region Properties
		
		protected AIPlaneController Controller
		{
			get
			{
				return mController;
			}
		}
		
        #endregion
		
		//Overrides
		public override void Enter()
		{
			base.Enter();
		}
		
		public override void Exit()
		{
			base.Exit();
		}
	}
	
	/// <summary>
	/// Holds the speed the plane had when the node was entered. It fails as soon as anything lies
	/// within that many units straight ahead, and otherwise pushes throttle or brake toward the
	/// held speed.
	/// </summary>
	public sealed class MaintainSpeed : BaseAction
	{
		//Private members
		public const string mId = "MaintainSpeed";
		/// <summary>
		/// Captured on Enter. It is used both as the target speed and as the look-ahead length of
		/// the line cast.
		/// </summary>
		private float mMaintainSpeed;
		
		//Constructor
		public MaintainSpeed(AIPlaneController controller) 
			: base(controller)
		{
		}
            
		public override string GetId()
		{
            return mId;
        }
		
		public override void Enter()
		{
			base.Enter();
			
			mMaintainSpeed = Controller.PlaneController.CurrentSpeed;
		}
		
		public override void Update()
		{	
			base.Update();
			
			Vector3 startPosition = Controller.transform.position;
			Vector3 endPosition = Controller.transform.position + (Controller.transform.forward * mMaintainSpeed);
			
			// No layer mask is passed, so a hit on any collider Physics.Linecast can detect ends
			// the node.
			if(Physics.Linecast(startPosition, endPosition))
			{
				Status = eStatus.kFailure;
				return;
			}
			
			// Max speed not reached yet.
			if(Controller.PlaneController.CurrentSpeed < mMaintainSpeed)
			{
				// Sets full throttle or full brake. Neither input is cleared here, and at exactly
				// the held speed neither is touched.
				Controller.PlaneController.AccelerationInput = 1.0f;
				return;
			}
			else if(Controller.PlaneController.CurrentSpeed > mMaintainSpeed)
			{
				Controller.PlaneController.BrakeInput = 1.0f;
				return;
			}
		}
	}
	
	/// <summary>
	/// On entry, fires the boost gauge when it is full and the path ahead points roughly where the
	/// plane is facing. It then reports success straight away, whether or not the boost fired.
	/// </summary>
	public sealed class UseSpeedBoostGauge : BaseAction
	{
		//Private members
		public const string mId = "UseSpeedBoostGauge";
		/// <summary>
		/// How far along the path, from the plane's position, the point used for the direction test
		/// is taken.
		/// </summary>
		private const float kClearPathDistanceMax = 600.0f;
		private PlaneSpeedBoostGaugeController mSpeedBoostGaugeController;
		
		//Constructor
		public UseSpeedBoostGauge(AIPlaneController controller) 
			: base(controller)
		{
			// Looked up once at construction, so the gauge component has to already be on the
			// plane when the tree is built.
			mSpeedBoostGaugeController = Controller.GetComponent<PlaneSpeedBoostGaugeController>();
		}
            
		public override string GetId()
		{
            return mId;
        }
		
		public override void Enter()
		{
			base.Enter();
			
			Vector3 pointOnPath = Vector3.zero;
			// If the navigator can't supply a point 600 units along, the gauge is left alone.
			if(Controller.PathNavigator.PointOnPath(Controller.transform.position, kClearPathDistanceMax, out pointOnPath))
			{
				Vector3 targetDir = pointOnPath - Controller.PathNavigator.CurrentPosition;
				// Fires only with a full meter and when the path direction agrees with the nose.
				if(mSpeedBoostGaugeController.MeterFull && Vector3.Dot(targetDir.normalized, Controller.transform.forward) > 0.9f)
				{
					mSpeedBoostGaugeController.Trigger();
				}
			}
			
			// Success is set unconditionally, so this node finishes on the frame it is entered.
			Status = eStatus.kSuccess;
		}
	}
	
	/// <summary>
	/// Bends the path toward a speed booster ahead of the plane. It sets PathNavigator.Offset so
	/// that the path point at the booster's distance lands on the booster, and it succeeds or fails
	/// once the booster falls behind.
	/// </summary>
	public sealed class CollectClosestSpeedBooster : BaseAction
	{
		//Private members
		public const string mId = "CollectSpeedBooster";
		/// <summary>
		/// Filled once in the constructor, so boosters tagged after the tree is built are never
		/// considered.
		/// </summary>
		private GameObject [] mSpeedBoosters;
		/// <summary>
		/// -1 means no booster is chosen. Enter overwrites it through the out parameter of
		/// FindClosestSpeedBooster.
		/// </summary>
		private int mClosestSpeedBoosterIndex = -1;
		
		//Constructor
		public CollectClosestSpeedBooster(AIPlaneController controller) 
			: base(controller)
		{
			mSpeedBoosters = GameObject.FindGameObjectsWithTag("SpeedBooster");
		}
            
		public override string GetId()
		{
            return mId;
        }
		
		public override void Enter()
		{
			base.Enter();
			
			if(FindClosestSpeedBooster(out mClosestSpeedBoosterIndex) == false)
			{
				Status = eStatus.kFailure;
				return;
			}
			
			
			GameObject closestSpeedBooster = mSpeedBoosters[mClosestSpeedBoosterIndex];
			
			// Set offsets so that plane meets speed boosters
			float distanceToClosestSpeedBooster = (closestSpeedBooster.transform.position - Controller.PathNavigator.CurrentPosition).magnitude;
			
			Vector3 pointOnPath = Vector3.zero;
			if(Controller.PathNavigator.PointOnPath(Controller.PathNavigator.CurrentPosition, distanceToClosestSpeedBooster, out pointOnPath) == false)
			{
				Status = eStatus.kFailure;
				return;
			}
			
			// Shifting the whole path by booster minus path point makes the shifted path pass
			// through the booster. For example, a booster at (30,100,500) and a path point at
			// (0,100,500) give an offset of (30,0,0).
			Vector3 offset = closestSpeedBooster.transform.position - pointOnPath;
			Controller.PathNavigator.Offset = offset;
		}
		
		public override void Update()
		{	
			base.Update();
			
			GameObject closestSpeedBooster = mSpeedBoosters[mClosestSpeedBoosterIndex];
			
			// Check to see if passed the booster.
			Vector3 dirToTarget = (closestSpeedBooster.transform.position - Controller.transform.position).normalized;
			// A negative dot product means the booster is more than 90 degrees off the nose, that
			// is, already passed.
			if(Vector3.Dot(dirToTarget, Controller.transform.forward)  < 0)
			{
				// Speed above the plane's maximum is taken as the sign that the booster was
				// collected. Passing it without that counts as failure.
				if(Controller.PlaneController.CurrentSpeed > Controller.PlaneController.mSpeedMax)
				{
					Status = eStatus.kSuccess;
				}
				else
				{
					Status = eStatus.kFailure;
				}
			}
			
			// Debug
			if(Controller.mDebugBoosterCollection == true)
			{
				Debug.DrawLine(Controller.PathNavigator.CurrentPosition, Controller.PathNavigator.CurrentPosition + Controller.PathNavigator.Offset, Color.green);
			}
		}
		
		public override void Exit()
		{
			// Clears the shared offset on every exit so that the next branch starts from the
			// unshifted path.
			Controller.PathNavigator.Offset = Vector3.zero;
			
			base.Exit();
		}
		
		// Helper functions
		private bool FindClosestSpeedBooster(out int closestSpeedBoosterIndex)
		{
			closestSpeedBoosterIndex = -1;
			if(mSpeedBoosters == null || mSpeedBoosters.Length == 0)
			{
				Debug.LogWarning("Speed Boosters do not exist!");
				return false;
			}
			
			// Holds a squared distance, matching the squared comparisons below, so no square root
			// is taken.
			float closestDistance = float.PositiveInfinity;
			float minSpeedBoosterDistance = Controller.PlaneController.CurrentSpeed * 2.0f;
			float maxSpeedBoosterDistance = Controller.PlaneController.CurrentSpeed * 4.0f;
			// Determine which booster to go for next.
			for(int cntr = 0; cntr < mSpeedBoosters.Length; cntr++)
			{
				GameObject currSpeedBooster = mSpeedBoosters[cntr];
				
				Vector3 distanceToSpeedBooster = currSpeedBooster.transform.position - Controller.transform.position;
				
				float sqrDistanceToSpeedBooster = distanceToSpeedBooster.sqrMagnitude;
				
				float angleCos = Vector3.Dot(distanceToSpeedBooster.normalized, Controller.transform.forward);
				if(sqrDistanceToSpeedBooster >= minSpeedBoosterDistance * minSpeedBoosterDistance && sqrDistanceToSpeedBooster <= maxSpeedBoosterDistance * maxSpeedBoosterDistance)
				{
					// A cosine above 0.5 means within 60 degrees. The strict less-than keeps the
					// earliest index when two boosters are equally far.
					if(angleCos > 0.5f && sqrDistanceToSpeedBooster < closestDistance)
					{
						closestSpeedBoosterIndex = cntr;
						closestDistance = sqrDistanceToSpeedBooster;
					}
				}
			}
			
			return (closestSpeedBoosterIndex != -1);
		}
	}
	
	/// <summary>
	/// Bends the path through the nearest "SpeedPickUp" object, using a window of three to six
	/// times the current speed. It fails if terrain or water lies ahead, and otherwise decides
	/// success or failure once the pickup is 60 degrees or more off the nose.
	/// </summary>
	public sealed class CollectClosestSpeedPickUp : BaseAction
	{
		//Private members
		public const string mId = "CollectClosestSpeedPickUp";
		private GameObject [] mPickUps;
		private int mClosestPickUpIndex = -1;
		
		//Constructor
		public CollectClosestSpeedPickUp(AIPlaneController controller) 
			: base(controller)
		{
			// Read once at construction, so pickups tagged later are not seen by this node.
			mPickUps = GameObject.FindGameObjectsWithTag("SpeedPickUp"); 
		}
            
		public override string GetId()
		{
            return mId;
        }
		
		public override void Enter()
		{
			base.Enter();
			
			if(FindClosestPickUp(out mClosestPickUpIndex) == false)
			{
				Status = eStatus.kFailure;
				return;
			}
			
			
			GameObject closestPickUp = mPickUps[mClosestPickUpIndex];
			
			// Set offsets so that plane meets pick ups
			float distanceToClosestPickUp = (closestPickUp.transform.position - Controller.PathNavigator.CurrentPosition).magnitude;
			
			Vector3 pointOnPath = Vector3.zero;
			if(Controller.PathNavigator.PointOnPath(Controller.PathNavigator.CurrentPosition, distanceToClosestPickUp, out pointOnPath) == false)
			{
				Status = eStatus.kFailure;
				return;
			}
			
			// Same offset rule as for boosters: pickup position minus the path point at the
			// pickup's distance.
			Vector3 offset = closestPickUp.transform.position - pointOnPath;
			Controller.PathNavigator.Offset = offset;
		}
		
		public override void Update()
		{	
			base.Update();
			
			GameObject closestPickUp = mPickUps[mClosestPickUpIndex];
			
			// Check to see if passed the pick up.
			Vector3 dirToTarget = (closestPickUp.transform.position - Controller.transform.position).normalized;
			
			
			RaycastHit hitInfo;
			Vector3 startPosition = Controller.transform.position;
			// The end point lies one speed's worth past the pickup along the heading. Only its
			// distance is used, because the sphere cast below runs along the heading, not toward
			// this point.
			Vector3 endPosition = closestPickUp.transform.position + (Controller.transform.forward * Controller.PlaneController.CurrentSpeed);
			float castDistance = (endPosition - startPosition).magnitude;
			// Only terrain and water are tested, so other planes don't stop the approach.
			int layerMask = (1 << LayerMask.NameToLayer("Terrain")) +
							(1 << LayerMask.NameToLayer("Water"));
			
			// A sphere of radius 10 catching terrain or water anywhere along the approach fails
			// the node immediately.
			if(Physics.SphereCast(startPosition, 10.0f, Controller.transform.forward, out hitInfo, castDistance, layerMask))
			{
				Status = eStatus.kFailure;
			}
			else
			{
				float angleCos = Vector3.Dot(dirToTarget, Controller.transform.forward);
				// Once the pickup is 60 degrees or more off the nose, the outcome is decided by
				// whether speed exceeds mSpeedMax.
				if(angleCos <= 0.5)
				{
					if(Controller.PlaneController.CurrentSpeed > Controller.PlaneController.mSpeedMax)
					{
						Status = eStatus.kSuccess;
					}
					else
					{
						Status = eStatus.kFailure;
					}
				}
			}
			
			// Debug
			if(Controller.mDebugBoosterCollection == true)
			{
				Debug.DrawLine(Controller.PathNavigator.CurrentPosition, Controller.PathNavigator.CurrentPosition + Controller.PathNavigator.Offset, Color.green);
			}
		}
		
		public override void Exit()
		{
			// Resets the shared offset, so the path returns to its unshifted course after this
			// node.
			Controller.PathNavigator.Offset = Vector3.zero;
			
			base.Exit();
		}
		
		// Helper functions
		private bool FindClosestPickUp(out int closestPickUpIndex)
		{
			closestPickUpIndex = -1;
			if(mPickUps == null || mPickUps.Length == 0)
			{
				Debug.LogWarning("Pick ups not found!");
				return false;
			}
			
			float closestDistance = float.PositiveInfinity;
			float minPickUpDistance = Controller.PlaneController.CurrentSpeed * 3.0f;
			float maxPickUpDistance = Controller.PlaneController.CurrentSpeed * 6.0f;
			// Determine which pick up to go for next.
			for(int cntr = 0; cntr < mPickUps.Length; cntr++)
			{
				GameObject currPickUp = mPickUps[cntr];
				
				Vector3 distanceToPickUp = currPickUp.transform.position - Controller.transform.position;
				
				float sqrDistanceToPickUp = distanceToPickUp.sqrMagnitude;
				
				float angleCos = Vector3.Dot(distanceToPickUp.normalized, Controller.transform.forward);
				if(sqrDistanceToPickUp >= minPickUpDistance * minPickUpDistance && sqrDistanceToPickUp <= maxPickUpDistance * maxPickUpDistance)
				{
					if(angleCos > 0.5f && sqrDistanceToPickUp < closestDistance)
					{
						closestPickUpIndex = cntr;
						closestDistance = sqrDistanceToPickUp;
					}
				}
			}
			
			return (closestPickUpIndex != -1);
		}
	}
	
	/// <summary>
	/// Same approach, check and offset logic as CollectClosestSpeedPickUp, applied to objects
	/// tagged "RepairPickUp". Its success test is also speed above mSpeedMax.
	/// </summary>
	public sealed class CollectClosestRepairPickUp : BaseAction
	{
		//Private members
		public const string mId = "CollectClosestRepairPickUp";
		private GameObject [] mPickUps;
		private int mClosestPickUpIndex = -1;
		
		//Constructor
		public CollectClosestRepairPickUp(AIPlaneController controller) 
			: base(controller)
		{
			// Read once at construction. An empty result makes every Enter fail through
			// FindClosestPickUp.
			mPickUps = GameObject.FindGameObjectsWithTag("RepairPickUp"); 
		}
            
		public override string GetId()
		{
            return mId;
        }
		
		public override void Enter()
		{
			base.Enter();
			
			if(FindClosestPickUp(out mClosestPickUpIndex) == false)
			{
				Status = eStatus.kFailure;
				return;
			}
			
			
			GameObject closestPickUp = mPickUps[mClosestPickUpIndex];
			
			// Set offsets so that plane meets pick ups
			float distanceToClosestPickUp = (closestPickUp.transform.position - Controller.PathNavigator.CurrentPosition).magnitude;
			
			Vector3 pointOnPath = Vector3.zero;
			if(Controller.PathNavigator.PointOnPath(Controller.PathNavigator.CurrentPosition, distanceToClosestPickUp, out pointOnPath) == false)
			{
				Status = eStatus.kFailure;
				return;
			}
			
			Vector3 offset = closestPickUp.transform.position - pointOnPath;
			Controller.PathNavigator.Offset = offset;
		}
		
		public override void Update()
		{	
			base.Update();
			
			GameObject closestPickUp = mPickUps[mClosestPickUpIndex];
			
			// Check to see if passed the pick up.
			Vector3 dirToTarget = (closestPickUp.transform.position - Controller.transform.position).normalized;
			
			
			RaycastHit hitInfo;
			Vector3 startPosition = Controller.transform.position;
			Vector3 endPosition = closestPickUp.transform.position + (Controller.transform.forward * Controller.PlaneController.CurrentSpeed);
			float castDistance = (endPosition - startPosition).magnitude;
			int layerMask = (1 << LayerMask.NameToLayer("Terrain")) +
							(1 << LayerMask.NameToLayer("Water"));
			
			// The same radius-10 sphere cast against terrain and water as the speed pickup node.
			if(Physics.SphereCast(startPosition, 10.0f, Controller.transform.forward, out hitInfo, castDistance, layerMask))
			{
				Status = eStatus.kFailure;
			}
			else
			{
				float angleCos = Vector3.Dot(dirToTarget, Controller.transform.forward);
				if(angleCos <= 0.5)
				{
					if(Controller.PlaneController.CurrentSpeed > Controller.PlaneController.mSpeedMax)
					{
						Status = eStatus.kSuccess;
					}
					else
					{
						Status = eStatus.kFailure;
					}
				}
			}
			
			// Debug
			if(Controller.mDebugBoosterCollection == true)
			{
				Debug.DrawLine(Controller.PathNavigator.CurrentPosition, Controller.PathNavigator.CurrentPosition + Controller.PathNavigator.Offset, Color.green);
			}
		}
		
		public override void Exit()
		{
			// Clears the offset so that later branches follow the unshifted path.
			Controller.PathNavigator.Offset = Vector3.zero;
			
			base.Exit();
		}
		
		// Helper functions
		private bool FindClosestPickUp(out int closestPickUpIndex)
		{
			closestPickUpIndex = -1;
			if(mPickUps == null || mPickUps.Length == 0)
			{
				Debug.LogWarning("Pick ups not found!");
				return false;
			}
			
			float closestDistance = float.PositiveInfinity;
			float minPickUpDistance = Controller.PlaneController.CurrentSpeed * 3.0f;
			float maxPickUpDistance = Controller.PlaneController.CurrentSpeed * 6.0f;
			// Determine which pick up to go for next.
			for(int cntr = 0; cntr < mPickUps.Length; cntr++)
			{
				GameObject currPickUp = mPickUps[cntr];
				
				Vector3 distanceToPickUp = currPickUp.transform.position - Controller.transform.position;
				
				float sqrDistanceToPickUp = distanceToPickUp.sqrMagnitude;
				
				float angleCos = Vector3.Dot(distanceToPickUp.normalized, Controller.transform.forward);
				if(sqrDistanceToPickUp >= minPickUpDistance * minPickUpDistance && sqrDistanceToPickUp <= maxPickUpDistance * maxPickUpDistance)
				{
					if(angleCos > 0.5f && sqrDistanceToPickUp < closestDistance)
					{
						closestPickUpIndex = cntr;
						closestDistance = sqrDistanceToPickUp;
					}
				}
			}
			
			return (closestPickUpIndex != -1);
		}
	}
	
	/// <summary>
	/// Overrides nothing but GetId. The actual path steering happens in ProcessInput on every
	/// update, independently of this node.
	/// </summary>
	public sealed class FollowPath : BaseAction
	{
		public const string mId = "FollowPath";
		
		//Constructor
		public FollowPath(AIPlaneController controller) 
			: base(controller)
		{
		}
            
		public override string GetId()
		{
            return mId;
        }
	}
	
	/// <summary>
	/// Holds full brake on every update while the node runs. Nothing here clears the input
	/// afterward.
	/// </summary>
	public sealed class Brake : BaseAction
	{
		public const string mId = "Brake";
		
		//Constructor
		public Brake(AIPlaneController controller) 
			: base(controller)
		{
		}
            
		public override string GetId()
		{
            return mId;
        }
		
		public override void Update()
		{	
			base.Update();
			
			Controller.PlaneController.BrakeInput = 1.0f;
		}
	}
	
	/// <summary>
	/// Holds full throttle on every update. Several tree branches run it in parallel with their
	/// other actions.
	/// </summary>
	public sealed class Accelerate : BaseAction
	{
		public const string mId = "Accelerate";
		
		//Constructor
		public Accelerate(AIPlaneController controller) 
			: base(controller)
		{
		}
            
		public override string GetId()
		{
            return mId;
        }
		
		public override void Update()
		{	
			base.Update();
			
			Controller.PlaneController.AccelerationInput = 1.0f;
		}
	}
	
	/// <summary>
	/// Moves the followed path straight up, or failing that straight down, by the perception safe
	/// distance. It is used while a collision is expected.
	/// </summary>
	public sealed class RepositionToAvoidCollision : BaseAction
	{
		//Private members
		public const string mId = "RepositionToAvoidCollision";
		private int mLayerMask = -1;
		
		//Constructor
		public RepositionToAvoidCollision(AIPlaneController controller) 
			: base(controller)
		{
				// Terrain, other aircraft and water all count as blockers for the vertical escape.
				mLayerMask =	(1 << LayerMask.NameToLayer("Terrain")) + 
								(1 << LayerMask.NameToLayer("Aircraft")) +
								(1 << LayerMask.NameToLayer("Water"));
		}
            
		public override string GetId()
		{
            return mId;
        }
		
		public override void Enter()
		{
			base.Enter();
			
			Vector3 offset = Vector3.zero;
			// On failure, Offset is left as it was and the node reports failure.
			if(FindSafeOffset(out offset) == false)
			{
				Status = eStatus.kFailure;
				return;
			}
			
			Controller.PathNavigator.Offset = offset;
		}
		
		public override void Exit()
		{	
			Controller.PathNavigator.Offset = Vector3.zero;
			
			base.Exit();
		}
		
		/// <summary>
		/// First casts a sphere whose radius equals the current speed upward for the safe distance.
		/// If that is blocked it tries downward, and it fails if both are blocked. It then checks
		/// that the shifted path point is not about to fly into something.
		/// </summary>
		public bool FindSafeOffset(out Vector3 offset)
		{
			Vector3 currentPlaneDirection = Controller.PlaneController.transform.forward;
			float minSafeRadius = Controller.PlaneController.CurrentSpeed;
			
			offset = Vector3.zero;
			
			// First check possible one axis paths.
			RaycastHit hitInfo;
			// Up/Down
			Ray ray = new Ray();
			ray.origin = Controller.PlaneController.transform.position;
			ray.direction = Vector3.up;
			if(Physics.SphereCast(ray, minSafeRadius, Controller.Perception.mObservableSafeDistance, mLayerMask))
			{
				// Overwrites the ray's direction. If down is clear, the offset below uses down; if
				// up was clear, the ray still points up.
				ray.direction = Vector3.down;
				if(Physics.SphereCast(ray, minSafeRadius, Controller.Perception.mObservableSafeDistance, mLayerMask))
				{
					return false;
				}
			}
			
			// Offset from the navigator's path point to a point the safe distance above or below
			// the plane. For example, with a safe distance of 100, the plane at (0,50,0) and the
			// path point at (0,40,0), going up gives (0,110,0).
			offset = (ray.origin + ray.direction*Controller.Perception.mObservableSafeDistance) - Controller.PathNavigator.CurrentPosition;
			
			// Just ensure that safe distance offset doesn't cause us to crash at the next frame.
			Vector3 positionPlusOffset = (Controller.PathNavigator.CurrentPosition + offset);
			// The look-ahead covers one speed's worth along the heading. A hit on the plane's own
			// collider is ignored so the plane doesn't block itself.
			if(Physics.Raycast(positionPlusOffset, currentPlaneDirection, out hitInfo, Controller.PlaneController.CurrentSpeed, mLayerMask) && hitInfo.collider != Controller.GetComponent<Collider>())
			{
				offset = Vector3.zero;
				return false;
			}
			
			// Debug
			if(Controller.mDebugBehaviors == true)
			{
				Debug.DrawLine(Controller.PathNavigator.CurrentPosition, Controller.PathNavigator.CurrentPosition + offset, Color.red, 3.0f);
			}
			
			return true;
		}
	}

	/// <summary>
	/// Moves the path away from the combined direction of every observed plane within the safe
	/// distance. The result is clamped so the shift never exceeds that distance.
	/// </summary>
	public sealed class RepositionToSafeDistance : BaseAction
	{
		//Private members
		public const string mId = "RepositionToSafeDistance";
		private int mLayerMask = -1;
		
		//Constructor
		public RepositionToSafeDistance(AIPlaneController controller) 
			: base(controller)
		{
				mLayerMask =	(1 << LayerMask.NameToLayer("Terrain")) + 
								(1 << LayerMask.NameToLayer("Aircraft")) + 
								(1 << LayerMask.NameToLayer("Water"));
		}
            
		public override string GetId()
		{
            return mId;
        }
		
		public override void Enter()
		{
			base.Enter();
			
			Vector3 offset = Vector3.zero;
			if(FindSafeOffset(out offset) == false)
			{
				Status = eStatus.kFailure;
				return;
			}
			
			Controller.PathNavigator.Offset = offset;
		}
		
		public override void Exit()
		{	
			Controller.PathNavigator.Offset = Vector3.zero;
			
			base.Exit();
		}
		
		/// <summary>
		/// Sums the vectors to nearby observables and heads the opposite way. For two planes at
		/// (10,0,0) and (0,0,10) relative to this one, the sum is (10,0,10) and the escape
		/// direction is about (-0.71,0,-0.71). With a safe distance of 50, the test point lies
		/// about 35 units back on each of those axes.
		/// </summary>
		public bool FindSafeOffset(out Vector3 offset)
		{
			Vector3 currentPosition = Controller.transform.position;
			
			offset = Vector3.zero;
			int observablesCount = Controller.Perception.Knowledge.ObservableCount;
			Vector3 safeDirectionVector = Vector3.zero;
			// Returns false at once when nothing is being observed.
			if(observablesCount == 0)
			{
				return false;
			}
			
			for(int cntr = 0; cntr < observablesCount; cntr++)
			{
				PerceptionPlaneController.KnowledgePlaneData.ObservablePlaneData observablePlaneData;
				if(Controller.Perception.Knowledge.GetObservableDataAtIndex(cntr,out observablePlaneData))
				{
					Vector3 distanceVector = observablePlaneData.Position - currentPosition;
					// Only observables inside the safe distance contribute. If none do, or their
					// vectors cancel out, the sum is zero, normalized gives zero, and the test
					// point is the plane itself.
					if(distanceVector.sqrMagnitude <= Controller.Perception.mObservableSafeDistance * Controller.Perception.mObservableSafeDistance)
					{
						safeDirectionVector += distanceVector;
					}
				}
			}
			
			// Safe direction vector in terms of current plane facing.
			Vector3 currSafeDirectionVector = safeDirectionVector.normalized*-1;
			Vector3 localSafeDirectionVector = Controller.transform.InverseTransformDirection(currSafeDirectionVector);
			localSafeDirectionVector.Normalize();
			currSafeDirectionVector = Controller.transform.TransformDirection(localSafeDirectionVector);

			float actualSafeRadius = Controller.Perception.mObservableSafeDistance;
			Vector3 testSafePosition = Controller.PlaneController.transform.position + (currSafeDirectionVector*actualSafeRadius);
			offset = testSafePosition - Controller.PathNavigator.CurrentPosition;
			// The clamp keeps the shift from the path point within the safe distance, even when
			// the plane has drifted far from the path point.
			offset = Vector3.ClampMagnitude(offset, Controller.Perception.mObservableSafeDistance);
			
			RaycastHit hitInfo;
			Vector3 positionPlusOffset = (Controller.PathNavigator.CurrentPosition + offset);
			Vector3 currentPlaneDirection = Controller.PlaneController.transform.forward;
			// The look-ahead is twice the current speed, but never less than 1 unit, so a stalled
			// plane still gets a short check.
			if(Physics.Raycast(positionPlusOffset, currentPlaneDirection, out hitInfo, Mathf.Max(Controller.PlaneController.CurrentSpeed * 2.0f,1), mLayerMask) && hitInfo.collider != Controller.GetComponent<Collider>())
			{
				offset = Vector3.zero;
				return false;
			}
			
			// Debug
			if(Controller.mDebugBehaviors == true)
			{
				Debug.DrawLine(Controller.PathNavigator.CurrentPosition, Controller.PathNavigator.CurrentPosition + offset, Color.green, 3.0f);
			}
			
			return true;
		}
	}
	
	/// <summary>
	/// Moves the path vertically away from the nearest observed plane so the plane can pass it. It
	/// fails when there is no observable within the safe distance.
	/// </summary>
	public sealed class RepositionToPass : BaseAction
	{
		//Private members
		public const string mId = "RepositionToPass";
		private int mLayerMask = -1;
		
		//Constructor
		public RepositionToPass(AIPlaneController controller) 
			: base(controller)
		{
			mLayerMask =	(1 << LayerMask.NameToLayer("Aircraft")) + 
							(1 << LayerMask.NameToLayer("Terrain")) + 
							(1 << LayerMask.NameToLayer("Water"));
		}
            
		public override string GetId()
		{
            return mId;
        }
		
		public override void Enter()
		{
			base.Enter();
			
			Vector3 offset = Vector3.zero;
			if(FindSafeOffset(out offset) == false)
			{
				Status = eStatus.kFailure;
				return;
			}
			
			Controller.PathNavigator.Offset = offset;
		}
		
		public override void Exit()
		{	
			Controller.PathNavigator.Offset = Vector3.zero;
			
			base.Exit();
		}
		
		public bool FindSafeOffset(out Vector3 offset)
		{
			Vector3 currentPosition = Controller.transform.position;
			offset = Vector3.zero;

			PerceptionPlaneController.KnowledgePlaneData.ObservablePlaneData nearestObservable;
			// Fails when no closest observable is available or when the closest one is farther
			// than the safe distance.
			if(Controller.Perception.Knowledge.GetClosestObservableData(out nearestObservable) == false || nearestObservable.Distance > Controller.Perception.mObservableSafeDistance)
			{
				return false;
			}
			Ray ray = new Ray();
			ray.origin = currentPosition;
			// Goes up when the observable's Direction has a negative y, and down otherwise,
			// including when y is zero.
			ray.direction = nearestObservable.Direction.y < 0 ? Vector3.up : Vector3.down;
			// Unlike RepositionToAvoidCollision, a blocked side here ends in failure; the opposite
			// direction is not tried. The sphere radius is a fixed 10.
			if(Physics.SphereCast(ray, 10, Controller.Perception.mObservableSafeDistance, mLayerMask))
			{
				return false;
			}
			
			offset = (ray.origin + ray.direction*Controller.Perception.mObservableSafeDistance) - Controller.PathNavigator.CurrentPosition;
			
			// Limits the shift so the moved path point stays within the safe distance of the
			// navigator's current point.
			offset = Vector3.ClampMagnitude(offset, Controller.Perception.mObservableSafeDistance);
			
			RaycastHit hitInfo;
			Vector3 positionPlusOffset = (Controller.PathNavigator.CurrentPosition + offset);
			Vector3 currentPlaneDirection = Controller.PlaneController.transform.forward;
			// The look-ahead here is the plane's maximum speed, a fixed distance, rather than its
			// current speed.
			if(Physics.Raycast(positionPlusOffset, currentPlaneDirection, out hitInfo, Controller.PlaneController.mSpeedMax, mLayerMask) && hitInfo.collider != Controller.GetComponent<Collider>())
			{
				offset = Vector3.zero;
				return false;
			}
				
			// Debug
			if(Controller.mDebugBehaviors == true)
			{
				Debug.DrawLine(Controller.PathNavigator.CurrentPosition, Controller.PathNavigator.CurrentPosition + offset, Color.yellow, 3.0f);
			}
			
			return true;
		}
	}
	
	/// <summary>
	/// Reports failure as soon as it is entered, so it can only ever end the branch that contains
	/// it.
	/// </summary>
	public sealed class Crashed : BaseAction
	{
		public const string mId = "Crashed";
		
		//Constructor
		public Crashed(AIPlaneController controller) 
			: base(controller)
		{
		}
            
		public override string GetId()
		{
            return mId;
        }
		
		public override void Enter()
		{
			base.Enter();
			
			Status = eStatus.kFailure;
		}
	}
    #endregion
}
