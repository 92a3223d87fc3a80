using UnityEngine;

public class PropellerController : MonoBehaviour
{
    private Color mTintColor;

    // Use this for initialization
    void Start ()
    {
        // Instantiates a per-renderer material copy to read its tint.
        mTintColor = GetComponent<Renderer>().material.GetColor("_TintColor");
    }

    private float Luminance(Color c)
    {
        return (c.r + c.g + c.b) / 3.0f;
    }

    // Update is called once per frame
    void Update ()
    {
    }
}
