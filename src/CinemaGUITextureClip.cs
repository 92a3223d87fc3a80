/*
 * Draws a texture at a fixed screen position and at its native pixel size while the clip runs.
 * OnStartClip builds the rectangle from position and the texture's width and height, and OnGUI
 * draws it on each GUI pass.
 */
using System;
using UnityEngine;

[Serializable]
public class CinemaGUITextureClip : CinemaClipBase
{
    public Texture2D texture;
    public Vector2 position;

    /// <summary>
    /// Stays an empty rectangle until OnStartClip runs with a texture assigned.
    /// </summary>
    private Rect mRect = new Rect();

    static CinemaGUITextureClip()
    {
        CinemaClipDescriptor descriptor = CreateDescriptor<CinemaGUITextureClip>();
        descriptor.UiName = "GUI Texture";
        descriptor.Tooltip = "Places a GUI Texture";

        CinemaClipRegistry.RegisterClipType(descriptor);
    }

    public override void OnGUI(CinemaMode mode)
    {
        if (texture != null)
        {
            GUI.DrawTexture(mRect, texture);
        }
    }

    protected override void OnStartClip(CinemaMode mode)
    {
        if (texture != null)
        {
            int width = texture.width;
            int height = texture.height;

            mRect = new Rect(position.x, position.y, width, height);
        }
    }
}
