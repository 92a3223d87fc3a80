/*
 * Destroys its own game object immediately when Unity calls Reset on the component.
 */
using UnityEngine;

public class ResetController : MonoBehaviour
{
    public ResetController()
    {
    }

    void Reset()
    {
        DestroyImmediate(gameObject);
    }
}
