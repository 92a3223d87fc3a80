using UnityEngine;

// Turns off shadows on the static, animated and particle renderers at startup

public class RunTimeSettings : MonoBehaviour
{
    /// <summary>
    /// Nothing happens here. Unity creates components itself, so setup belongs in Start.
    /// </summary>
    public RunTimeSettings()
    {
    }

    void Start()
    {
        // Looks objects up by exact name. If an object is missing, that group is skipped.
        GameObject g = GameObject.Find("Static");
        if (g)
        {
            foreach (MeshRenderer mr in g.GetComponentsInChildren<MeshRenderer>())
            {
                mr.castShadows = false;
            }
        }

        g = GameObject.Find("Animated");
        if (g)
        {
            foreach (MeshRenderer mr in g.GetComponentsInChildren<MeshRenderer>())
            {
                mr.castShadows = false;
            }
        }

        g = GameObject.Find("Game");
        if (g)
        {
            // Passing true includes inactive particle systems as well. This assumes each one has a
            // Renderer.
            foreach (ParticleSystem ps in g.GetComponentsInChildren<ParticleSystem>(true))
            {
                ps.GetComponent<Renderer>().castShadows = false;
                ps.GetComponent<Renderer>().receiveShadows = false;
            }
        }
    }
}
