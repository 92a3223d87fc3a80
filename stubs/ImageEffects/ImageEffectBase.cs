// Renderer stand-in for the image-effect scripts' ImageEffectBase: its material is made from its shader field.
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class ImageEffectBase : MonoBehaviour
{
	public Shader shader;
	private Material mMaterial;

	protected Material material
	{
		get
		{
			if (mMaterial == null) mMaterial = new Material(shader);
			return mMaterial;
		}
	}
}
