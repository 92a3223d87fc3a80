/*
 * Draws a full-screen colour overlay whose alpha ramps over the clip, either toward the colour
 * (FadeTo) or away from it (FadeFrom), with FadeHold frames during which it stays fixed.
 * OnStartClip builds the overlay and sets its first alpha, and OnUpdateClip recomputes it on every
 * non-skip update. The overlay object is destroyed when the clip reports done or is aborted.
 */
using System;
using UnityEngine;

[Serializable]
public class CinemaFadeScreenClip : CinemaClipBase
{
    public enum FadeType
    {
        FadeTo = 0,
        FadeFrom = 1,
    }

    public FadeType FadeMode;
    public Color FadeColor = Color.black;
    public int FadeHold;

    private GameObject mFadeObject;
    private GUITexture mFadeTexture;    // we use a gui texture as it displays last and on top of everything currently

    static CinemaFadeScreenClip()
    {
        CinemaClipDescriptor descriptor = CreateDescriptor<CinemaFadeScreenClip>();
        descriptor.UiName = "Fade Screen";
        descriptor.Tooltip = "Fades the screen in/out";

        CinemaClipRegistry.RegisterClipType(descriptor);
    }

    protected override void OnStartClip(CinemaMode mode)
    {
        InitFadeResources();

        // Sets the starting alpha at once, since InitFadeResources leaves it at zero and FadeFrom
        // must begin covered.
        UpdateFade();
    }

    protected override bool OnUpdateClip(CinemaMode mode)
    {
        bool clipDone = base.OnUpdateClip(mode);

        if (clipDone == false)
        {
            if (mode != CinemaMode.Skip)    // in skip mode don't update
            {
                UpdateFade();
            }
        }
        else
        {
            UnityEngine.Object.Destroy(mFadeObject);
        }

        return clipDone;
    }

    private void UpdateFade()
    {
        Color color = new Color(FadeColor.r, FadeColor.g, FadeColor.b, 1.0f);

        // Alpha never exceeds 0.5. Example: a 2 s clip whose hold converts to 0.5 s gives a
        // fadeTime of 1.5 s; FadeTo at ClipTime 0.75 gives t 0.5 and alpha 0.25, reaching 0.5 at
        // 1.5 s; FadeFrom stays at 0.5 until 0.5 s, then reaches 0 at 2 s.
        float fadeMax = 0.5f;
        float fadeHold = Cinema.FramesToSeconds(FadeHold);
        float fadeTime = DurationInSeconds - fadeHold;

        switch (FadeMode)
        {
            case FadeType.FadeFrom:
                {
                    float t = (ClipTime - fadeHold) / fadeTime;
                    float fade = Mathf.Clamp(t, 0.0f, 1.0f) * fadeMax;
                    color.a = fadeMax - fade;
                }
                break;

            case FadeType.FadeTo:
                {
                    float t = (ClipTime / fadeTime);
                    float fade = Mathf.Clamp(t, 0.0f, 1.0f) * fadeMax;
                    color.a = fade;
                }
                break;
        }

        mFadeTexture.color = color;
    }

    private void InitFadeResources()
    {
        // @note: we use a gui texture as it displays last and on top of everything currently

        mFadeObject = new GameObject("CinemaFadeScreen");
        mFadeObject.transform.parent = this.CinemaController.transform;
        // A GUITexture is placed in viewport coordinates, so (0.5, 0.5) centres it, and with the
        // new object's unit scale it spans the screen.
        mFadeObject.transform.position = new Vector3(0.5f, 0.5f, 0.0f);
        mFadeTexture = mFadeObject.AddComponent<GUITexture>();
        mFadeTexture.texture = CinemaManager.GetFadeTexture();
        mFadeTexture.color = new Color(FadeColor.r, FadeColor.g, FadeColor.b, 0.0f);
        mFadeTexture.pixelInset = new Rect(0f, 0f, 1.0f, 1.0f);
    }

    protected override void OnResetClip()
    {
        base.OnResetClip();
    }

    protected override void OnAbortClip()
    {
        base.OnAbortClip();
        UnityEngine.Object.Destroy(mFadeObject);
    }
}
