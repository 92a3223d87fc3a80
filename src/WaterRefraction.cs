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

	public RenderTexture RefractionTexture
	{
		get { return mRefractionTexture; }
	}

	public void WaterMeshBeingRendered(Camera currentCamera)
	{
		if (!currentCamera)
			return;

		if (!mRefractionCamera)
		{
			GameObject go = new GameObject("WaterRefractionCamera");
			mRefractionCamera = go.AddComponent<Camera>();
			mRefractionCamera.enabled = false;
			mRefractionTexture = new RenderTexture(mTextureSize, mTextureSize, 16);
			mRefractionCamera.targetTexture = mRefractionTexture;
		}

		mRefractionCamera.transform.position = currentCamera.transform.position;
		mRefractionCamera.transform.rotation = currentCamera.transform.rotation;
		mRefractionCamera.fieldOfView = currentCamera.fieldOfView;
		mRefractionCamera.Render();

		GetComponent<Renderer>().sharedMaterial.SetTexture("_RefractionTex", mRefractionTexture);
	}

	void OnDisable()
	{
		if (mRefractionCamera)
			DestroyImmediate(mRefractionCamera.gameObject);
	}
}
