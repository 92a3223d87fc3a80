using UnityEngine;

public class PathNavigator : MonoBehaviour
{
    /// <summary>
    /// Distance ahead along the path, in world units, at which the target point is sampled. A
    /// larger value turns the plane earlier and more smoothly.
    /// </summary>
    float mTargetPositionDistance = 100;
    /// <summary>
    /// A plane farther than this from the curve point on XZ counts as off the curve. It is compared
    /// squared, so 300 allows a 90000 squared distance.
    /// </summary>
    float mPositionToPointDistanceMax = 300;

    private PathController mPathController;
    public bool mDebug;

    private int mCurrentPathCurveIndex;

    private float mDistanceTraveled;

    //The offset will control how far from the center of the race path we want to trace
    //Useful when we have a few race lanes
    private Vector3 mCurrentOffset;
    private Vector3 mDesiredOffset;
    /// <summary>
    /// Only the desired offset is exposed. Update eases the current offset toward it, so a lane
    /// change is never instant.
    /// </summary>
    public Vector3 Offset { get { return mDesiredOffset; } set { mDesiredOffset = value; } }

    public float TargetPositionDistance { get { return mTargetPositionDistance; } set { mTargetPositionDistance = value; } }

    private Vector3 mCurrentPosition;
    public Vector3 CurrentPosition { get { return mCurrentPosition; } }
    private Vector3 mTargetPosition;
    public Vector3 TargetPosition { get { return mTargetPosition; } }

    private Vector3 mCurrentDirection;
    public Vector3 CurrentDirection { get { return mCurrentDirection; } }

    public float DistanceTraveled { get { return mDistanceTraveled; } }

    public float PathLength { get { return mPathController.Length; } }

    void Awake ()
    {
        // There must be exactly one object tagged "Path" holding a PathController, or this throws
        // on load.
        mPathController = GameObject.FindGameObjectWithTag("Path").GetComponent<PathController>();
    }

    // Update is called once per frame
    void Update ()
    {
        //Desired Offset can change anytime during the loop
        //We can update the plane's current offset every frame, at the speed of our choosing
        mCurrentOffset = Vector3.Lerp(mCurrentOffset, mDesiredOffset, Time.deltaTime);

        //Those positions might be used by lots of different objects
        UpdatePositions();
    }
    
    //It's important that these variables are updated before all other logic in the Update loop
    void UpdatePositions()
    {
        Vector3 point = Vector3.zero;

        //This is where the plane SHOULD be, given its currentoffset value and the position of the point along the path it currently is in
        if(PointOnPath(transform.position, 0, out point))
        {
            // If no curve matches, the previous position is kept rather than reset to zero.
            mCurrentPosition = point + mCurrentOffset;
        }

        //This is the target position, that varies based how fast we want the drone to react
        if(PointOnPath(transform.position, mTargetPositionDistance, out point))
        {
            mTargetPosition = point + mCurrentOffset;
        }

        //Get direction from current position to Target Position
        mCurrentDirection = (mTargetPosition - mCurrentPosition).normalized;
    }
    
    /// <summary>
    /// Unity calls Reset only in the editor. Index 0 makes the search start on the first curve,
    /// while -1 would force a scan of all curves.
    /// </summary>
    void Reset()
    {
        mCurrentPathCurveIndex = 0;
    }
    
    /// <summary>
    /// Searches the current curve first, then the next and the previous ones, both wrapping around.
    /// Only when all three fail does it set the index to -1, so the next call scans every curve.
    /// </summary>
    public bool PointOnPath(Vector3 position, float offset, out Vector3 point)
    {
        point = Vector3.zero;
        
        if(mPathController == null)
        {
            Debug.LogError("Path Controller not assigned to this component!");
            return false;
        }
        
        if(mPathController.NumCurves == 0)
        {
            Debug.LogError("Path: " + mPathController.name + " must have at least one curve in it!");
            return false;
        }
        
        // After being lost, the first curve that accepts the position wins, even if a later curve
        // is closer.
        if(mCurrentPathCurveIndex == -1)
        {
            for(int v = 0; v < mPathController.NumCurves; ++v)
            {
                if(ClosestPointOnCurve(v, position, offset, mPositionToPointDistanceMax, out point))
                {
                    mCurrentPathCurveIndex = v;
                    return true;
                }
            }
            
            return false;
        }
        
        //Is the given position on the current curve?
        if(ClosestPointOnCurve(mCurrentPathCurveIndex, position, offset, mPositionToPointDistanceMax, out point))
        {
            return true;
        }
        
        //Try the next curve
        int nextCurve = mCurrentPathCurveIndex + 1 == mPathController.NumCurves ? 0 : mCurrentPathCurveIndex + 1;
        
        if(ClosestPointOnCurve(nextCurve, position, offset, mPositionToPointDistanceMax, out point))
        {
            mCurrentPathCurveIndex = nextCurve;
            return true;
        }
        
        //Try previous curve
        int prevCurve = mCurrentPathCurveIndex - 1 < 0 ? mPathController.NumCurves - 1 : mCurrentPathCurveIndex - 1;
        
        if(ClosestPointOnCurve(prevCurve, position, offset, mPositionToPointDistanceMax, out point))
        {
            mCurrentPathCurveIndex = prevCurve;
            return true;
        }

        if(mDebug)
        {
            Debug.LogError("Waypoint not found! Look for the gray vertical line in the scene view for the location!");
            Debug.DrawLine(position, position + Vector3.up * mPositionToPointDistanceMax, Color.gray, 3 );
        }
        
        mCurrentPathCurveIndex = -1;
        
        return false;
    }
    
    /// <summary>
    /// Works on the XZ projection only, so height is ignored. The position counts as on the curve
    /// when it lies past the start along StartDirection and before the end along EndDirection. The
    /// fraction of the straight start-to-end chord then samples the Bezier, not its true arc
    /// length.
    /// </summary>
    private bool ClosestPointOnCurve(int curveIndex, Vector3 position, float offset, float positionToPointDistanceMax, out Vector3 point)
    {
        point = Vector3.zero;
        
        if (curveIndex >= mPathController.NumCurves)
        {
            Debug.LogError("Curve index is out of bounds");
            return false;
        }
        
        PathController.Bezier curve = mPathController.GetCurve(curveIndex);
        
        Vector3 startPosition = new Vector3(curve.StartPosition.x, 0, curve.StartPosition.z);
        Vector3 endPosition = new Vector3(curve.EndPosition.x, 0, curve.EndPosition.z);
        
        Vector3 startDirection = new Vector3(curve.StartDirection.x, 0, curve.StartDirection.z).normalized;
        Vector3 endDirection = new Vector3(curve.EndDirection.x, 0, curve.EndDirection.z).normalized;
        
        Vector3 curveDir = (endPosition - startPosition);
        Vector3 curveDirNormalized = curveDir.normalized;
        
        // The look-ahead shift uses the start tangent on the first 30% of the chord, the chord
        // direction from 30% to 60%, and the end tangent beyond that. This bends the target around
        // the corner.
        Vector3 curveOffsetDir = startDirection * offset;

        Vector3 planePosition = new Vector3(position.x, 0, position.z);
        planePosition += curveOffsetDir;

        float curveDistance = curveDir.magnitude;
        float currentCurveDistance = (planePosition - startPosition).magnitude;

        if (Mathf.Abs(offset) > Mathf.Epsilon)
        {
            if (curveDistance * 0.3f < currentCurveDistance && currentCurveDistance <= curveDistance * 0.6f)
            {
                curveOffsetDir = curveDirNormalized * offset;
                
                planePosition = new Vector3(position.x, 0, position.z);
                planePosition += curveOffsetDir;
            }
            else if (currentCurveDistance > curveDistance * 0.6f)
            {
                curveOffsetDir = endDirection * offset;

                planePosition = new Vector3(position.x, 0, position.z);
                planePosition += curveOffsetDir;
            }
        }

        Vector3 toPoint = planePosition - startPosition;
        Vector3 toPointFromEnd = planePosition - endPosition;
        
        float dotFromStart = Vector3.Dot(toPoint.normalized, startDirection);
        float dotFromEnd = Vector3.Dot(toPointFromEnd.normalized, endDirection);
        
        if(mDebug)
        {
            Debug.DrawLine(startPosition, startPosition + toPoint.normalized * 100, Color.cyan, 1);
            Debug.DrawLine(endPosition, endPosition + toPointFromEnd.normalized * 100, Color.magenta, 1);
            
            Debug.DrawLine(startPosition, startPosition + startDirection * 100, Color.green, 1);
            Debug.DrawLine(endPosition, endPosition + endDirection * 100, Color.red, 1);
        }

        // A negative dotFromStart means the point is behind the start. A positive dotFromEnd
        // means it is past the end.
        if(dotFromStart < 0 || dotFromEnd >  0)
        {
            return false;
        }
        
        float distToStart = toPoint.magnitude;
        // Example: a chord of 200 with the point 50 from the start gives 0.25. Since this is
        // straight-line distance, it can exceed 1, so it is clamped.
        float lengthPercent = distToStart / curveDir.magnitude;

        lengthPercent = lengthPercent < 0 ? 0 : lengthPercent > 1 ? 1 : lengthPercent;

        point = curve.Evaluate(lengthPercent);

        //Is position too far from curve? Measured on XZ too, so the curve's height is ignored.
        if((new Vector3(point.x, 0, point.z) - planePosition).sqrMagnitude > positionToPointDistanceMax * positionToPointDistanceMax)
        {
            point = Vector3.zero;
            return false;
        }
        
        //Keep track of plane's arc-length
        if(offset < Mathf.Epsilon)
        {
            mDistanceTraveled = curve.Length * lengthPercent;
            for(int v = 0; v < curveIndex; ++v)
            {
                mDistanceTraveled += mPathController.GetCurve(v).Length;
            }
        }

        if(mDebug)
        {
            Debug.DrawLine(startPosition, endPosition, Color.white, 1);
            Debug.DrawLine(point, planePosition, Color.white, 1);
            
            Debug.DrawRay(point, Vector3.up * 100, offset != 0 ? Color.yellow : Color.blue, 1);
            Debug.DrawRay(planePosition, Vector3.up * 100, offset != 0 ? Color.red : Color.green, 1);
        }

        return true;
    }

    void OnDrawGizmosSelected()
    {
        if(mPathController != null && mPathController.mCurves != null)
        {
            if(mCurrentPathCurveIndex != -1)
            {
                PathController.Bezier curve = mPathController.mCurves[mCurrentPathCurveIndex];

                Vector3 startPosition = curve.StartPosition;
                Vector3 endPosition = curve.EndPosition;
                
                Gizmos.color = Color.yellow;
                Gizmos.DrawLine(startPosition, endPosition);

                //Evaluate the current curve at different steps
                for (int x = 0; x < 10; ++x)
                {
                    Vector3 p = curve.Evaluate(x / 10.0f);

                    Gizmos.color = Color.yellow;
                    Gizmos.DrawLine(p, p + Vector3.up * 10.0f);
                }
            }
        }
    }
}
