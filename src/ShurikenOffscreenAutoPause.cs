/*
 * Every 30th frame, lowers this particle system's emission toward zero as the main camera moves
 * away, starting from the rate read in Awake. Stopped systems are skipped.
 */
using UnityEngine;


public class ShurikenOffscreenAutoPause : MonoBehaviour {

    public bool mDebug;

    const float kActiveDistance = 500;

    ParticleSystem mParticleSystem;
    float mEmissionRate;
    Bounds mBounds;

    private float mActiveDistanceSqrd = (kActiveDistance * kActiveDistance); //Squared
    private int mCheckDistanceInterval = 30;

    void Awake()
    {
        mParticleSystem = GetComponent<ParticleSystem>();
        mEmissionRate = mParticleSystem.emissionRate;
    }

    void Update()
    {
        if (Time.frameCount % mCheckDistanceInterval != 0 || mParticleSystem.isStopped )
        {
            return;
        }

        //Smooth transition from current emission rate to 0

        float dist = (transform.position - Camera.main.transform.position).sqrMagnitude;
        float t = dist / mActiveDistanceSqrd;

        //Fade it out when t > c
        float c = 0.1f;
        // t is the squared distance divided by 500 squared. Emission starts to fade past t = 0.1,
        // about 158 units, and reaches zero at t = 1.1, about 524 units.
        mParticleSystem.emissionRate = Mathf.Lerp(mEmissionRate, 0, Mathf.Clamp( t - c, 0, 1));

        if (mDebug)
        {
            Debug.Log("Emission rate: " + mParticleSystem.emissionRate.ToString()  );
        }
    }
}
