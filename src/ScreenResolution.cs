using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class ScreenResolution : MonoBehaviour
{ 
    public int mWidth = 1280;
    public int mHeight = 720;

    void Awake()
    {
        StartCoroutine(SetResolution());
    }

    //Reduce the resolution to get rid of as much noise as possible 
    //Although the noise will always be present, it's a limitation from our android builds (we are using the deferred lighting rendering path with no antialiasing so that will be mandatory )

    IEnumerator SetResolution()
    {
        Debug.Log("Platform detected: " + Application.platform.ToString() );

        // Only Android builds change resolution. Other platforms leave the coroutine at once.
        if (Application.platform != RuntimePlatform.Android)
        {
            yield break;
        }         

        Texture2D black = new Texture2D(1, 1);
        black.SetPixel(0, 0, Color.black);
        black.Apply();

        Screen.SetResolution(mWidth, mHeight, true);

        // Drawing outside OnGUI or a render pass may have no visible effect. The one-second wait
        // lets the mode change settle before the log.
        Graphics.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), black);

        yield return new WaitForSeconds(1);

        Debug.Log("Resolution changed to: " + Screen.width + " x " + Screen.height );
    }
}
