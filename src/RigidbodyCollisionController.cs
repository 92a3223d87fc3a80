/*
 * Saves the object's local position and rotation in Awake and restores them each time the
 * component is disabled; it also records the time of each enable.
 */
using UnityEngine;

public class RigidbodyCollisionController : MonoBehaviour
{
    public bool mDebug;

    private Vector3 mStartLocalPosition;
    private Quaternion mStartLocalRotation;

    private float mOnEnableTime;

    public RigidbodyCollisionController()
    {
    }

    void Awake()
    {
        mStartLocalPosition = transform.localPosition;
        mStartLocalRotation = transform.localRotation;
    }

    void OnEnable()
    {
        mOnEnableTime = Time.time;
    }
    
    void OnDisable()
    {
        transform.localPosition = mStartLocalPosition;
        transform.localRotation = mStartLocalRotation;
    }
}
