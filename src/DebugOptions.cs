/*
 * Draws four 100-pixel buttons along the top left of the screen. Each button toggles the enabled
 * flag of one component on this object.
 */
using UnityEngine;

public class DebugOptions : MonoBehaviour {
    void OnGUI()
    {
        // The buttons sit 110 pixels apart, leaving 10-pixel gaps. Each button expects its
        // component to be present on this GameObject.
        if (GUI.Button(new Rect(0, 0, 100, 100), "RealBloom"))
            GetComponent<RealBloom>().enabled = !GetComponent<RealBloom>().enabled;

        if (GUI.Button(new Rect(110, 0, 100, 100), "AA"))
            GetComponent<AA>().enabled = !GetComponent<AA>().enabled;

        if (GUI.Button(new Rect(220, 0, 100, 100), "GlobalFog"))
            GetComponent<GlobalFog>().enabled = !GetComponent<GlobalFog>().enabled;

        if (GUI.Button(new Rect(330, 0, 100, 100), "Tonemapping"))
            GetComponent<Tonemapping>().enabled = !GetComponent<Tonemapping>().enabled;
    }
}
