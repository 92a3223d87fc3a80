/*
 * Copies colour, detail, attenuation, parallax and texture properties from sourceMaterial onto
 * this renderer's shared material once, at start.
 */
using UnityEngine;

public class CopyMaterialProperties : MonoBehaviour {
	public Material sourceMaterial;
	// Use this for initialization
	void Start () {
		// Does nothing when the object has no renderer or its shared material is unset.
		if(GetComponent<Renderer>() && GetComponent<Renderer>().sharedMaterial)
		{
			// Writing to sharedMaterial changes the material asset itself. Every renderer using
			// that material sees the copied values, not just this object.
			Material material = GetComponent<Renderer>().sharedMaterial;
			material.SetColor("_Color", sourceMaterial.GetColor("_Color"));
			material.SetVector("DetailNScaleIntensity", sourceMaterial.GetVector("DetailNScaleIntensity"));
			material.SetVector("DetailDScaleIntensityBrightness", sourceMaterial.GetVector("DetailDScaleIntensityBrightness"));
			material.SetVector("GlobalAttenHeightScaleMin", sourceMaterial.GetVector("GlobalAttenHeightScaleMin"));
			material.SetVector("GlobalAttenHeight2Bounds", sourceMaterial.GetVector("GlobalAttenHeight2Bounds"));
			material.SetFloat("_Parallax", sourceMaterial.GetFloat("_Parallax"));
			material.SetTexture("_DiffuseTextureCube", sourceMaterial.GetTexture("_DiffuseTextureCube"));
            material.SetTexture("_DetailBumpMap", sourceMaterial.GetTexture("_DetailBumpMap"));
		}
	}
}
