using UnityEngine;

/// <summary>
/// Renders the given camera's view into a texture, set on the water's material as its refraction
/// texture.
/// </summary>
public class WaterRefraction : MonoBehaviour
{
	public int mTextureSize = 256;

	private Camera mRefractionCamera;
	private RenderTexture mRefractionTexture;

	public void WaterMeshBeingRendered(Camera currentCamera)
	{
		if (!currentCamera)
			return;

		if (!mRefractionCamera)
			mRefractionCamera = CreateCamera("WaterRefractionCamera", mTextureSize, out mRefractionTexture);

		mRefractionCamera.transform.position = currentCamera.transform.position;
		mRefractionCamera.transform.rotation = currentCamera.transform.rotation;
		mRefractionCamera.fieldOfView = currentCamera.fieldOfView;
		mRefractionCamera.Render();

		GetComponent<Renderer>().sharedMaterial.SetTexture("_RefractionTex", mRefractionTexture);
	}

	/// <summary>
	/// A disabled camera, rendered by hand, that draws into a new square texture.
	/// </summary>
	public static Camera CreateCamera(string name, int textureSize, out RenderTexture texture)
	{
		Camera camera = new GameObject(name).AddComponent<Camera>();
		camera.enabled = false;
		texture = new RenderTexture(textureSize, textureSize, 16);
		camera.targetTexture = texture;
		return camera;
	}

	void OnDisable()
	{
		if (mRefractionCamera)
			DestroyImmediate(mRefractionCamera.gameObject);
	}
}
