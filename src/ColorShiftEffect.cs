/*
 * Passes each rendered frame through the effect material, with _Intensity set from intensity.
 */
using UnityEngine;

public class ColorShiftEffect : ImageEffectBase
{
	public float intensity;

	void OnRenderImage (RenderTexture source, RenderTexture destination)
	{
		material.SetFloat("_Intensity", intensity);
		Graphics.Blit(source, destination, material);
	}
}
