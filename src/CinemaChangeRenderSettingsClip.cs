using UnityEngine;

// This is the implementation of the 'Change Render Settings' clip.
// A derived clip must be serializable to persist its data.
[System.Serializable]
public class CinemaChangeRenderSettingsClip : CinemaClipBase
{
	public bool Fog;
	public Color FogColor = Color.gray;
	public Color AmbientLight = Color.gray;

	static CinemaChangeRenderSettingsClip()
	{
		CinemaClipDescriptor descriptor = CreateDescriptor<CinemaChangeRenderSettingsClip>();
		descriptor.UiName = "Change Render Settings";
		descriptor.Tooltip = "Sets the fog and ambient light";

		CinemaClipRegistry.RegisterClipType(descriptor);
	}

	// The settings change once at the start, in skip mode too.
	protected override void OnStartClip(CinemaMode mode)
	{
		RenderSettings.fog = Fog;
		RenderSettings.fogColor = FogColor;
		RenderSettings.ambientLight = AmbientLight;
	}

	protected override bool OnUpdateClip(CinemaMode mode)
	{
		return true;
	}
}
