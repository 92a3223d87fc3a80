/*
 * At start, gives mNewMaterial to every renderer under the Game instance whose shared material is
 * mOldMaterial, and logs each match. Assigning sharedMaterial replaces the renderer's shared
 * reference without creating a per-renderer copy.
 */
using UnityEngine;

public class ReplaceMaterial : MonoBehaviour {

    public Material mOldMaterial;
    public Material mNewMaterial;

    void Start()
    {
        Renderer[] renderers = Game.Instance.GetComponentsInChildren<Renderer>();

        if (renderers != null)
        {
            for (int i = 0; i < renderers.Length; ++i)
            {
                Renderer r = renderers[i];

                if(r && r.sharedMaterial == mOldMaterial )
                {
                    Debug.Log("Material name: " + r.sharedMaterial.name);
                    r.sharedMaterial = mNewMaterial;
                }
            }
        }
    }
}
