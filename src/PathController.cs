/*
 * Chains cubic Bezier segments into a path and lets callers sample each segment by distance along
 * it rather than by raw curve parameter. Each Bezier holds four control points. Initialize derives
 * derivative coefficients, a polyline length, end directions and a distance-to-parameter table, in
 * that order because each step reads earlier results. Evaluate turns a fraction of the length into
 * a parameter through the table and evaluates the curve there. On Awake, the controller
 * initializes each segment, copies the previous segment's end direction into the next one's start
 * direction, and sums the lengths. Selecting the object draws the sampled curves and their end
 * directions.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PathController : MonoBehaviour
{
    [System.Serializable]
    public class Bezier
    {
        [SerializeField]
        private Vector3 mStartPosition;
        [SerializeField]
        private Vector3 mEndPosition;
        [SerializeField]
        private Vector3 mStartTangent;
        [SerializeField]
        private Vector3 mEndTangent;

        private float mLength;
        private Vector3 mStartDirection;
        private Vector3 mEndDirection;

        /// <summary>
        /// mSSample holds distances, mTSample the matching curve parameters, and mTsSlope the
        /// parameter change per unit distance from the previous sample.
        /// </summary>
        private float[] mSSample;
        private float[] mTSample;
        private float[] mTsSlope;
        private int mSampleSize;

        private Vector3 mDerivativeV1 = Vector3.zero;
        private Vector3 mDerivativeV2 = Vector3.zero;
        private Vector3 mDerivativeV3 = Vector3.zero;

        public Bezier(Vector3 startPosition, Vector3 endPosition, Vector3 startTangent, Vector3 endTangent)
        {
            mStartPosition = startPosition;
            mEndPosition = endPosition;
            mStartTangent = startTangent;
            mEndTangent = endTangent;
            Initialize();
        }

        public Vector3 StartPosition
        {
            get { return mStartPosition; }
        }

        public Vector3 StartDirection
        {
            get { return mStartDirection; }
            set { mStartDirection = value; }
        }

        public Vector3 StartTangent
        {
            get { return mStartTangent; }
        }

        public Vector3 EndPosition
        {
            get { return mEndPosition; }
        }

        public Vector3 EndDirection
        {
            get { return mEndDirection; }
            set { mEndDirection = value; }
        }

        public Vector3 EndTangent
        {
            get { return mEndTangent; }
        }

        public float Length
        {
            get { return mLength; }
        }


        public Vector3 Evaluate(float t)
        {
            // t is a fraction 0..1. For example, 0.5 on a 100-long segment asks for the point 50
            // units along.
            t = GetApproximateCurveParameter(t * mLength);
            return EvaluateCurve(t);
        }

        private Vector3 EvaluateCurve(float t)
        {
            // Cubic Bernstein form with the tangents as inner control points, so t=0 gives the
            // start and t=1 the end.
            return (1 - t) * (1 - t) * (1 - t) * mStartPosition +
                    3 * (1 - t) * (1 - t) * t * mStartTangent +
                    3 * (1 - t) * (t * t) * mEndTangent +
                    t * t * t * mEndPosition;
        }

        private Vector3 EvaluateCurveDerivative(float t)
        {
            // B'(t) as a quadratic whose coefficients Initialize precomputes. They are zero until
            // it runs.
            return t * t * mDerivativeV1 + t * mDerivativeV2 + mDerivativeV3;
        }

        private float GetCurveParameter(float s)
        {
            float t = 0;
            // Integrates dt/ds = 1/|B'(t)| from t=0 with mSampleSize fourth-order Runge-Kutta
            // steps of equal distance.
            float deltaS = s / mSampleSize;
            for (int i = 0; i < mSampleSize; ++i)
            {
                float deltaT1 = deltaS / EvaluateCurveDerivative(t).magnitude;
                float deltaT2 = deltaS / EvaluateCurveDerivative(t + deltaT1 * 0.5f).magnitude;
                float deltaT3 = deltaS / EvaluateCurveDerivative(t + deltaT2 * 0.5f).magnitude;
                float deltaT4 = deltaS / EvaluateCurveDerivative(t + deltaT3).magnitude;
                t += (deltaT1 + 2 * (deltaT2 + deltaT3) + deltaT4) / 6;
            }

            return t;
        }

        private float GetApproximateCurveParameter(float s)
        {
            if (s <= 0.0f)
            {
                return 0.0f;
            }

            if (s >= mLength)
            {
                return 1.0f;
            }

            // Finds the first sample past s and interpolates linearly from the previous sample
            // using that interval's slope.
            for (int iSample = 1; iSample < mSampleSize; ++iSample)
            {
                if (s < mSSample[iSample])
                {
                    return mTSample[iSample - 1] + mTsSlope[iSample] * (s - mSSample[iSample - 1]);
                }
            }

            Debug.LogError("Failed to approximate a curve parameter based on s = " + s + "!");
            return 0.0f;
        }

        public void Initialize()
        {
            // Coefficients of B'(t) = V1 t² + V2 t + V3 for the four control points.
            mDerivativeV1 = -3 * mStartPosition + 9 * mStartTangent - 9 * mEndTangent + 3 * mEndPosition;
            mDerivativeV2 = 6 * mStartPosition - 12 * mStartTangent + 6 * mEndTangent;
            mDerivativeV3 = -3 * mStartPosition + 3 * mStartTangent;            

            // UpdateSamples reads both the length and the derivative coefficients, so it must come
            // last.
            UpdateLength();
            UpdateDirections();
            UpdateSamples();
        }

        private void UpdateSamples()
        {
            // One sample per 20 units of length. For example, length 130 gives 6 samples. Curves
            // shorter than 40 keep the two pinned ends, so UpdateLength must run first.
            mSampleSize = Mathf.Max(2, (int)(mLength / 20.0f));
            mSSample = new float[mSampleSize];
            mTSample = new float[mSampleSize];
            mTsSlope = new float[mSampleSize];

            mSSample[0] = 0;
            mTSample[0] = 0;
            mTsSlope[0] = 0;
            
            int lastSampleIndex = mSampleSize - 1;
            for (int iSample = 1; iSample < lastSampleIndex; ++iSample)
            {
                // Example: length 100 gives 5 samples at distances 0, 20, 40 and 60, then 100,
                // because the last entry is pinned to the full length below.
                mSSample[iSample] = mLength * iSample / mSampleSize;
                mTSample[iSample] = GetCurveParameter(mSSample[iSample]);
                mTsSlope[iSample] = (mTSample[iSample] - mTSample[iSample - 1]) / (mSSample[iSample] - mSSample[iSample - 1]);
            }

            mSSample[lastSampleIndex] = mLength;
            // Pinned to t=1 rather than integrated, so a lookup ends exactly at the end point.
            mTSample[lastSampleIndex] = 1;
            mTsSlope[lastSampleIndex] = (mTSample[lastSampleIndex] - mTSample[lastSampleIndex - 1]) / (mSSample[lastSampleIndex] - mSSample[lastSampleIndex - 1]);
        }

        private void UpdateDirections()
        {
            // Directions come from finite differences over the first and last hundredth of the
            // parameter range.
            mStartDirection = (EvaluateCurve(0.01f) - EvaluateCurve(0.0f)).normalized;
            mEndDirection = (EvaluateCurve(1.0f) - EvaluateCurve(0.99f)).normalized;
        }

        private void UpdateLength()
        {
            float length = 0;
            // One chord per 10 units of straight distance between the ends; for example, ends 95
            // apart give 9 chords. Ends under 10 apart give no chords and a length of 0.
            int iteration = (int)((mEndPosition - mStartPosition).magnitude * 0.1f);
            Vector3 point0 = mStartPosition;
            for (int i = 1; i <= iteration; ++i)
            {
                float t = (float)i / iteration;
                Vector3 point1 = EvaluateCurve(t);
                length += (point1 - point0).magnitude;
                point0 = point1;
            }

            mLength = length;
        }

        public void OnDrawGizmosSelected()
        {
            // Nothing to draw until Initialize has built the tables.
            if (mTSample == null || mTSample.Length == 0)
            {
                return;
            }

            // Yellow chords join consecutive sampled parameters, showing the lookup table's
            // resolution.
            for (int iSample = 0; iSample < (mSampleSize - 1); ++iSample)
            {
                Vector3 sampleStart = EvaluateCurve(mTSample[iSample]);
                Vector3 sampleNext = EvaluateCurve(mTSample[iSample + 1]);                
                Gizmos.color = Color.yellow;
                Gizmos.DrawLine(sampleStart, sampleNext);
            }
            
            Gizmos.color = Color.red;
            // Red marks the start direction and green the end direction, each drawn 100 units
            // long.
            Gizmos.DrawLine(StartPosition ,StartPosition + StartDirection * 100.0f);
            
            Gizmos.color = Color.green;
            Gizmos.DrawLine(EndPosition, EndPosition + EndDirection * 100.0f);
        }
    }

    public Bezier[] mCurves;
    
    public int NumCurves
    {
        get { return mCurves != null ? mCurves.Length : 0; }
    }

    private float mLength = 0;
    public float Length
    {
        get { return mLength; }
    }

    void Awake()
    {
        for (int iPoint = 0; iPoint < mCurves.Length; ++iPoint)
        {
            mCurves[iPoint].Initialize();

            if (iPoint != 0)
            {
                // Changes only the stored direction, not the control points, so the curve's shape
                // is unchanged.
                mCurves[iPoint].StartDirection = mCurves[iPoint - 1].EndDirection;
            }

            mLength += mCurves[iPoint].Length;
        }
    }

    public Bezier GetCurve(int index)
    {
        if (index < 0 || index >= mCurves.Length)
        {
            Debug.LogError("Index out of range!");
            // Out-of-range indices log an error and return null, so callers must check for null.
            return null;
        }

        return mCurves[index];
    }

    void OnDrawGizmosSelected()
    {          
        if (mCurves == null)
        {
            return;
        }

        for (int iPoint = 0; iPoint < mCurves.Length; ++iPoint)
        {
            Bezier curve = mCurves[iPoint];
            curve.OnDrawGizmosSelected();
        }
    }
}
