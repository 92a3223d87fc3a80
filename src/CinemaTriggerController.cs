/*
 * Starts the linked cinematic whenever any collider enters this object's trigger volume.
 */
using UnityEngine;

public class CinemaTriggerController : MonoBehaviour {
    public CinemaController mCinematic;
    void OnTriggerEnter()
    {
        mCinematic.PlayCinema();
    }

    struct CheckPointData
    {
        public bool mTriggered;
        public bool mSaved;
    };
}
