/*
 * Keeps one static reference to the track, parents it under the game object and, on Start, copies
 * mFlyableHeightMax into every plane's height limit.
 */
using UnityEngine;

public class Track : MonoBehaviour 
{

    private static Track mInstance = null;

    // Runtime properties
    public float mFlyableHeightMax = 80;

    public static Track Instance
    {
        get
        {
            return mInstance;
        }
    }

    void Awake()
    {
        if (!Game.Instance)
        {
            Debug.LogError("Game must be started from the main scene!");
            // In the editor Application.Quit has no effect, so the return is what keeps the track
            // from registering itself.
            Application.Quit();
            return;
        }

        // A second track only logs an error; the newest one still replaces the stored reference.
        if (mInstance)
        {
            Debug.LogError("There are more than one Track instances in the game! Only one instance of the track component allowed!");
        }

        mInstance = this;

        if (Game.Instance)
        {
            transform.parent = Game.Instance.transform;
        }
    }

	void Start ()
    {
        if(PlaneManager.Instance)
        {
            // Slots for which GetPlaneAtIndex returns false are skipped.
            for (int i = 0; i < PlaneManager.Instance.PlaneCount; i++)
            {
                PlaneController plane = null;
                if (PlaneManager.Instance.GetPlaneAtIndex(i, out plane))
                {
                    plane.HeightLimit = mFlyableHeightMax;
                }
            }
        }
    }

    void OnDestroy()
    {
        mInstance = null;
    }
}
