/*
 * Finds the Static, Animated and Game objects by name and skips any that are missing. Under Game,
 * the true argument makes GetComponentsInChildren include inactive particle systems as well.
 */
using UnityEngine;

// Turns off shadows on the static, animated and particle renderers at startup

public class RunTimeSettings : MonoBehaviour
{
    public RunTimeSettings()
    {
    }

    void Start()
    {
        GameObject root = GameObject.Find("Static");
        if (root)
        {
            // Without the includeInactive flag, only the mesh renderers of active children are
            // changed here.
            foreach (MeshRenderer mr in root.GetComponentsInChildren<MeshRenderer>())
            {
                mr.castShadows = false;
            }
        }

        root = GameObject.Find("Animated");
        if (root)
        {
            foreach (MeshRenderer mr in root.GetComponentsInChildren<MeshRenderer>())
            {
                mr.castShadows = false;
            }
        }

        root = GameObject.Find("Game");
        if (root)
        {
            foreach (ParticleSystem ps in root.GetComponentsInChildren<ParticleSystem>(true))
            {
                ps.GetComponent<Renderer>().castShadows = false;
                ps.GetComponent<Renderer>().receiveShadows = false;
            }
        }
    }
}
