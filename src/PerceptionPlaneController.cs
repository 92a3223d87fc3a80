/*
 * Plane-specific perception: it keeps a KnowledgePlaneData holding one entry per observed plane,
 * keyed by PlaneId, plus flags about the path ahead, terrain, pickables and nearby aircraft. It
 * raises named events when those flags change. On each tick the base loop runs the visibility
 * sensor and then the observation sensor for every observed plane, and then the environment
 * sensor. The environment sensor sphere-casts ahead of the plane and compares distances to visible
 * planes. Damage and crash flags are set from outside through the message methods and are
 * re-announced on every tick while set.
 */
using UnityEngine;
using Talvavan.BehaviorTree;

[RequireComponent (typeof (BehaviorTreeController))]
public class PerceptionPlaneController : PerceptionController
{
	#region public static properties
    public static class PlaneEventIds
    {
        public const string ObservableApproachesEvent = "ObservableApproachesEvent";
        public const string PathObstructedEvent = "PathObstructedEvent";
        public const string PathClearEvent = "PathClearEvent";
        public const string CrashedEvent = "CrashedEvent";
        public const string DamagedEvent = "DamagedEvent";
        public const string DangerEvent = "DangerEvent";
        public const string SafeDistanceFromObservablesEvent = "SafeDistanceFromObservablesEvent";
		public const string NotSafeDistanceFromObservablesEvent = "NotSafeDistanceFromObservablesEvent";
        public const string HeadedForCollisionEvent = "HeadedForCollisionEvent";
        public const string CollisionAvertedEvent = "CollisionAvertedEvent";
		public const string PickableInCloseProximityEvent = "PickableInCloseProximityEvent";
    }
	#endregion

	#region public fields
    /// <summary>
    /// A plane must be nearer than this distance to count as visible; the visibility sensor
    /// compares it squared.
    /// </summary>
    public float mObservableVisibleDistance = 100.0f;
    /// <summary>
    /// Largest angle in degrees between this plane's forward axis and the direction to another
    /// plane. Vector3.Angle returns 0 to 180, so the default 155 excludes only planes within 25
    /// degrees of straight behind.
    /// </summary>
    public float mFieldOfViewRange = 155.0f;
    /// <summary>
    /// Any visible plane nearer than this clears SafeDistanceFromObservables.
    /// </summary>
    public float mObservableSafeDistance = 20.0f;
	/// <summary>
	/// Radius of the pickable check sphere. Its centre sits half this distance ahead of the plane.
	/// </summary>
	public float mPickableDistance = 300.0f;
	#endregion

	#region private fields
    /// <summary>
    /// Layer bitmasks built in OnAwake for the physics queries in the environment sensor.
    /// </summary>
    int mAircraftMask = -1;
    int mWaterTerrainMask = -1;
	int mPickableMask = -1;
	#endregion

	#region public classes
	/// <summary>
	/// The environment sensor rewrites the path, collision, pickable and safe-distance flags on
	/// every tick. Damaged and Crashed change only through the message methods and Reset.
	/// </summary>
	public class KnowledgePlaneData : KnowledgeData
    {
		#region private fields
        bool mCrashed = false;
        bool mDamaged = false;
        bool mPathObstructed = false;
        bool mSafeDistanceFromObservables = false;
        bool mHeadedForCollision = false;
		bool mPickableInCloseProximity = false;
        #endregion

        #region public classes
        /// <summary>
        /// Last sampled state of one observed plane. Visible is refreshed every tick, and the other
        /// values only while the plane is visible.
        /// </summary>
        public class ObservablePlaneData : ObservableData
        {
			#region private fields
            bool mVisible = false;
            float mSpeed = 0.0f;
            float mDistance = 0.0f;
            Vector3 mPosition = Vector3.zero;
            Vector3 mDirection = Vector3.forward;
            Vector3 mFacingDirection = Vector3.forward;
			#endregion

			#region public properties
            public bool Visible
            {
                get
                {
                    return mVisible;
                }
                set
                {
                    mVisible = value;
                }
            }
            public Vector3 Position
            {
                get
                {
                    return mPosition;
                }
                set
                {
                    mPosition = value;
                }
            }
            public Vector3 Direction
            {
                get
                {
                    return mDirection;
                }
                set
                {
                    mDirection = value;
                }
            }
            public Vector3 FacingDirection
            {
                get
                {
                    return mFacingDirection;
                }
                set
                {
                    mFacingDirection = value;
                }
            }
            public float Speed
            {
                get
                {
                    return mSpeed;
                }
                set
                {
                    mSpeed = value;
                }
            }
            public float Distance
            {
                get
                {
                    return mDistance;
                }
                set
                {
                    mDistance = value;
                }
            }
            #endregion
        }
        #endregion

        #region public properties
        public bool Damaged
        {
            get
            {
                return mDamaged;
            }
            set
            {
                mDamaged = value;
            }
        }
        public bool Crashed
        {
            get
            {
                return mCrashed;
            }
            set
            {
                mCrashed = value;
            }
        }
        public bool PathObstructed
        {
            get
            {
                return mPathObstructed;
            }
            set
            {
                mPathObstructed = value;
            }
        }
        public bool SafeDistanceFromObservables
        {
            get
            {
                return mSafeDistanceFromObservables;
            }
            set
            {
                mSafeDistanceFromObservables = value;
            }
        }
        public bool HeadedForCollision
        {
            get
            {
                return mHeadedForCollision;
            }
            set
            {
                mHeadedForCollision = value;
            }
        }
		public bool PickableInCloseProximity
		{
			get
			{
				return mPickableInCloseProximity;
			}
			set
			{
				mPickableInCloseProximity = value;
			}
		}
        #endregion

        #region public overridden methods
        /// <summary>
        /// Clears damage and crash but leaves the sensed flags, which the next tick recomputes
        /// anyway.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            mCrashed = false;
            mDamaged = false;
        }
        #endregion

        #region public methods
        public bool GetObservableDataAtIndex(int index, out ObservablePlaneData targetData)
        {
            targetData = null;
            ObservableData targetBaseData = null;
            if (base.GetObservableDataAtIndex(index, out targetBaseData))
            {
                // The as cast gives a null result together with true when the stored entry is
                // another ObservableData type.
                targetData = targetBaseData as ObservablePlaneData;
                return true;
            }
            return false;
        }

        public bool GetObservableData(int id, out ObservablePlaneData targetData)
        {
            targetData = null;
            ObservableData targetBaseData = null;
            if (base.GetObservableData(id, out targetBaseData))
            {
                // Unlike the index lookup, this direct cast throws InvalidCastException for an
                // entry of another type.
                targetData = (ObservablePlaneData)targetBaseData;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only visible entries count; false is returned when no entry is visible.
        /// </summary>
        public bool GetClosestObservableData(out ObservablePlaneData observable)
        {
            observable = null;
            if (ObservableCount <= 0)
            {
                return false;
            }
            ObservablePlaneData minObservable;
            // Entry 0 seeds the search only if it is visible; otherwise the first visible entry
            // found later takes its place. Example: distances 5 (hidden), 30 and 12 yield the
            // entry at 12.
            GetObservableDataAtIndex(0, out minObservable);
            if (!minObservable.Visible)
            {
                minObservable = null;
            }
            for (int i = 1; i < ObservableCount; ++i)
            {
                ObservablePlaneData targetObservable;
                if (GetObservableDataAtIndex(i, out targetObservable))
                {
                    if (!targetObservable.Visible)
                    {
                        continue;
                    }
                    if (minObservable == null || targetObservable.Distance < minObservable.Distance)
                    {
                        minObservable = targetObservable;
                    }
                }
            }
            observable = minObservable;
            return minObservable != null;
        }
        #endregion
    }
    #endregion

    #region public properties
    /// <summary>
    /// Hides the base property with a typed view. If the stored knowledge is not a
    /// KnowledgePlaneData, this returns null.
    /// </summary>
    public KnowledgePlaneData Knowledge
    {
        get
        {
            return base.Knowledge as KnowledgePlaneData;
        }
        protected set
        {
            base.Knowledge = value;
        }
    }
    #endregion

    #region public overridden methods
    protected override void OnAwake()
    {
        // The base OnAwake registers events through the override below and starts the delayed
        // loop. Knowledge can be assigned afterwards because EvaluateDelayed waits before Evaluate
        // first reads it.
        base.OnAwake();
        Knowledge = new KnowledgePlaneData();
        mAircraftMask = (1 << LayerMask.NameToLayer("Aircraft"));
        // Adding the two single-bit values gives the same mask as OR-ing them when Water and
        // Terrain are different layers.
        mWaterTerrainMask = (1 << LayerMask.NameToLayer("Water")) + (1 << LayerMask.NameToLayer("Terrain"));
		mPickableMask = 1 << LayerMask.NameToLayer ("Pickable");
    }

    protected override void InitializeEvents()
    {
        base.InitializeEvents();

        RegisterEvent(PlaneEventIds.ObservableApproachesEvent);
        RegisterEvent(PlaneEventIds.PathObstructedEvent);
        RegisterEvent(PlaneEventIds.PathClearEvent);
        RegisterEvent(PlaneEventIds.CrashedEvent);
        RegisterEvent(PlaneEventIds.DamagedEvent);
        RegisterEvent(PlaneEventIds.HeadedForCollisionEvent);
        RegisterEvent(PlaneEventIds.CollisionAvertedEvent);
        RegisterEvent(PlaneEventIds.SafeDistanceFromObservablesEvent);
        RegisterEvent(PlaneEventIds.NotSafeDistanceFromObservablesEvent);
        RegisterEvent(PlaneEventIds.PickableInCloseProximityEvent);
    }

	protected override void ObservableVisibilitySensor(MonoBehaviour observable)
	{
		if (!(observable is PlaneController))
		{
			Debug.LogError("Expected observable type is PlaneController");
		}
		PlaneController observablePlaneController = observable as PlaneController;

		KnowledgePlaneData.ObservablePlaneData targetPlaneData;
		// The first sighting of a PlaneId creates and stores its entry.
		if (!Knowledge.GetObservableData(observablePlaneController.PlaneId, out targetPlaneData))
		{
			targetPlaneData = new KnowledgePlaneData.ObservablePlaneData();
			Knowledge.AddObservableData(observablePlaneController.PlaneId, targetPlaneData);
		}

		Vector3 direction = observablePlaneController.transform.position - PlaneController.transform.position;

		Vector3 normDirection = direction.normalized;
		float currAngle = Vector3.Angle(PlaneController.transform.forward, normDirection);
		
		// Squared values avoid a square root. With the default 100, a plane 99 units away gives
		// 9801, which is under 10000 and can be visible; a plane at exactly 100 cannot.
		float currDSqr = direction.sqrMagnitude;
		if ((currDSqr < (mObservableVisibleDistance * mObservableVisibleDistance)) && (currAngle < mFieldOfViewRange))
		{
			targetPlaneData.Visible = true;
		}
		else
		{
			targetPlaneData.Visible = false;
		}
	}

    protected override void ObservableObservationSensor(MonoBehaviour observable)
    {
        if (!(observable is PlaneController))
        {
            Debug.LogError("Expected observable type is PlaneController");
        }
        PlaneController observablePlaneController = observable as PlaneController;

        KnowledgePlaneData.ObservablePlaneData targetPlaneData;
        if (!Knowledge.GetObservableData(observablePlaneController.PlaneId, out targetPlaneData))
        {
            targetPlaneData = new KnowledgePlaneData.ObservablePlaneData();
            Knowledge.AddObservableData(observablePlaneController.PlaneId, targetPlaneData);
        }

        // A hidden plane keeps its last stored position, speed and distance.
        if (!targetPlaneData.Visible)
        {
            return;
        }

		Vector3 direction = observablePlaneController.transform.position - PlaneController.transform.position;

		Vector3 normDirection = direction.normalized;

		float dist = direction.magnitude;
		// Coincident positions are skipped and the entry is left unchanged, since the normalized
		// direction would be zero.
		if (dist <= Mathf.Epsilon)
		{
			return;
		}

		// Fires on every tick the distance shrinks. On the first visible tick the stored distance
		// is still 0, so no event is raised. Example: 50 then 40 fires, 40 then 45 does not.
		float lastDist = targetPlaneData.Distance;
		if (lastDist > dist)
		{
			TriggerEvent(PlaneEventIds.ObservableApproachesEvent);
		}

		targetPlaneData.Speed = observablePlaneController.CurrentSpeed;
		targetPlaneData.Position = observablePlaneController.transform.position;
		targetPlaneData.FacingDirection = observablePlaneController.transform.forward;
		targetPlaneData.Direction = normDirection;
		targetPlaneData.Distance = direction.magnitude;
    }

    protected override void EnvironmentObservationSensor()
    {
		// The ray starts ahead of the plane by 1.5 times the collider's z size along forward. The
		// cast requires this object's collider to be a BoxCollider.
		Ray ray = new Ray (
			PlaneController.transform.position + PlaneController.transform.forward * ((BoxCollider)GetComponent<Collider>()).size.z * 1.5f, 
			PlaneController.transform.forward);
		float radius = 10.0f;
        RaycastHit rayHit;
		bool lastStateValue = Knowledge.PathObstructed;
        Knowledge.PathObstructed = false;
		// Cast length equals the current speed, so the look-ahead grows with speed. Each flag is
		// recomputed from false, and an event fires only when the flag differs from the previous
		// tick.
		if (Physics.SphereCast(ray, radius, out rayHit, PlaneController.CurrentSpeed, mAircraftMask))
		{
			Knowledge.PathObstructed = true;
		}
		if (lastStateValue != Knowledge.PathObstructed)
		{
			if (Knowledge.PathObstructed)
			{
				TriggerEvent(PlaneEventIds.PathObstructedEvent);
			}
			else
			{
				TriggerEvent(PlaneEventIds.PathClearEvent);
			}
		}
		
		lastStateValue = Knowledge.HeadedForCollision;
        Knowledge.HeadedForCollision = false;
		// The same ray, cast against water and terrain, drives the collision flag.
		if (Physics.SphereCast(ray, radius, out rayHit, PlaneController.CurrentSpeed, mWaterTerrainMask))
		{
            Knowledge.HeadedForCollision = true;
		}
		if (lastStateValue != Knowledge.HeadedForCollision)
		{
			if (Knowledge.HeadedForCollision)
			{
				TriggerEvent(PlaneEventIds.HeadedForCollisionEvent);
			}
			else
			{
				TriggerEvent(PlaneEventIds.CollisionAvertedEvent);
			}
		}

		lastStateValue = Knowledge.PickableInCloseProximity;
		Knowledge.PickableInCloseProximity = false;
		// With the default 300, the centre is 150 ahead, so the sphere reaches 450 ahead and 150
		// behind. Only the change to true raises an event; losing the pickable raises none.
		Vector3 sphereCentre = PlaneController.transform.position + PlaneController.transform.forward * mPickableDistance * 0.5f;
		if (Physics.CheckSphere (sphereCentre, mPickableDistance, mPickableMask))
		{
			Knowledge.PickableInCloseProximity = true;
		}
		if (lastStateValue != Knowledge.PickableInCloseProximity)
		{
			if (Knowledge.PickableInCloseProximity)
			{
				TriggerEvent(PlaneEventIds.PickableInCloseProximityEvent);
			}
		}

		lastStateValue = Knowledge.SafeDistanceFromObservables;
		Knowledge.SafeDistanceFromObservables = true;
		// Every visible plane under the safe distance raises the not-safe event inside this loop.
		// On a transition the same event can therefore fire several times in one tick: two close
		// planes plus the change give three calls.
		for (int i = 0; i < Knowledge.ObservableCount; ++i)
		{
			KnowledgePlaneData.ObservablePlaneData observableData;
			if (Knowledge.GetObservableDataAtIndex(i, out observableData))
			{
                if (!observableData.Visible)
                {
                    continue;
                }
                if (observableData.Distance < mObservableSafeDistance)
				{
					TriggerEvent(PlaneEventIds.NotSafeDistanceFromObservablesEvent);
                    Knowledge.SafeDistanceFromObservables = false;
				}
			}
		}

		if (lastStateValue != Knowledge.SafeDistanceFromObservables)
		{
			if (!Knowledge.SafeDistanceFromObservables)
			{
				TriggerEvent(PlaneEventIds.NotSafeDistanceFromObservablesEvent);
			}
			else
			{
				TriggerEvent(PlaneEventIds.SafeDistanceFromObservablesEvent);
			}
		}
        // Unlike the flags above, these two repeat their events on every tick while set.
        if (Knowledge.Damaged)
        {
            TriggerEvent(PlaneEventIds.DamagedEvent);
        }
        if (Knowledge.Crashed)
        {
            TriggerEvent(PlaneEventIds.CrashedEvent);
        }

		if (mDebug)
		{
			// Draws the cast path in grey for one second.
			Debug.DrawLine(ray.origin, ray.origin + ray.direction * PlaneController.CurrentSpeed, Color.gray, 1.0f);
		}
    }
    #endregion

	#region public methods
	public bool HasCrashed()
    {
        return Knowledge.Crashed;
    }

    public bool IsDamaged()
    {
        return Knowledge.Damaged;
    }

    public bool IsPathObstructed()
    {
        return Knowledge.PathObstructed;
    }

    /// <summary>
    /// Each paired method returns the opposite of one flag. HasSafeDistanceFromObservables and
    /// IsSafeDistanceFromObservables return the same flag.
    /// </summary>
    public bool IsPathClear()
    {
        return !Knowledge.PathObstructed;
    }

    public bool IsSafeDistanceFromObservables()
    {
		return Knowledge.SafeDistanceFromObservables; 
    }

	public bool IsNotSafeDistanceFromObservables()
	{
		return !Knowledge.SafeDistanceFromObservables; 
	}

	public bool IsHeadedForCollision()
    {
        return Knowledge.HeadedForCollision;
    }

    public bool IsCollisionAverted()
    {
        return !Knowledge.HeadedForCollision;
    }

	public bool HasSafeDistanceFromObservables()
	{
		return Knowledge.SafeDistanceFromObservables;
	}

	public bool IsPickableInCloseProximity()
	{
		return Knowledge.PickableInCloseProximity;
	}

    /// <summary>
    /// Clears damage without raising any event.
    /// </summary>
    public void RepairedMessage()
    {
        Knowledge.Damaged = false;
    }

    public void DamagedMessage()
    {
        // The event goes out before the flag is set, so a handler that reads IsDamaged sees the
        // previous value.
        TriggerEvent(PlaneEventIds.DamagedEvent);
        Knowledge.Damaged = true;
    }

    public void CrashedMessage()
    {
        // As in DamagedMessage, handlers run before Crashed becomes true.
        TriggerEvent(PlaneEventIds.CrashedEvent);
        Knowledge.Crashed = true;
    }
    #endregion
}
