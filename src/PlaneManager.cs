/*
 * Keeps a list of PlaneController components that other code adds and removes, reached through a
 * static instance that is looked up on first use. Callers get planes by their position in that
 * list, and the player plane is picked from the list by its Player tag and cached.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlaneManager : MonoBehaviour
{
    private static PlaneManager mInstance;
    public static PlaneManager Instance
    {
        get
        {
            // The lookup runs only while nothing is cached. If no object has the PlaneManager tag,
            // it logs and returns null, and the search runs again on the next access.
            if(mInstance == null)
            {
                GameObject gameObjectInstance = GameObject.FindGameObjectWithTag("PlaneManager");
                if (gameObjectInstance)
                {
                    mInstance = gameObjectInstance.GetComponent<PlaneManager>();
                }
                else
                {
                    Debug.LogError("PlaneManager gameobject not found!");
                }
            }

            return mInstance;
        }
    }

    public int PlaneCount
    {
        get { return mPlaneList.Count; }
    }

    private List<PlaneController> mPlaneList = new List<PlaneController>();

    private PlaneController mPlayer;
    public PlaneController Player
    {
        get
        {
            // The cache is refilled only when it is empty or its plane was destroyed. If no plane
            // in the list is tagged Player, this returns null and scans again on the next access.
            if (!mPlayer)
            {
                for(int i = 0; i < mPlaneList.Count; ++i)
                {
                    if(mPlaneList[i].CompareTag("Player"))
                    {
                        mPlayer = mPlaneList[i];
                        break;
                    }
                }
            }

            return mPlayer;
        }
    }

    void OnDestroy()
    {
        // Clears the static reference so the next Instance access searches the scene again.
        mInstance = null;
    }

    public void Add(PlaneController controller)
    {
        mPlaneList.Add(controller);
    }

    public bool Remove(PlaneController controller)
    {
        return mPlaneList.Remove(controller);
    }

    public bool GetPlaneAtIndex(int index, out PlaneController planeController)
    {
        planeController = null;

        if (index >= mPlaneList.Count)
        {
            Debug.LogError("Index is out of range!");
            return false;
        }

        planeController = mPlaneList[index];
        return true;
    }
}
