using UnityEngine;

/// <summary>
/// Renders the view mirrored through the water's plane (this object's position and up) into a
/// texture, set on the water's material as its reflection texture.
/// </summary>
public class WaterReflection : MonoBehaviour
{
	public int mTextureSize = 256;

	private Camera mReflectionCamera;
	private RenderTexture mReflectionTexture;

	public void WaterMeshBeingRendered(Camera currentCamera)
	{
		if (!currentCamera)
			return;

		if (!mReflectionCamera)
			mReflectionCamera = WaterRefraction.CreateCamera("WaterReflectionCamera", mTextureSize, out mReflectionTexture);

		// Mirror the camera's position and view through the plane.
		Vector3 normal = transform.up;
		Transform cameraTransform = currentCamera.transform;
		Vector3 position = cameraTransform.position;
		position -= 2.0f * Vector3.Dot(position - transform.position, normal) * normal;
		Vector3 forward = cameraTransform.forward - 2.0f * Vector3.Dot(cameraTransform.forward, normal) * normal;
		Vector3 up = cameraTransform.up - 2.0f * Vector3.Dot(cameraTransform.up, normal) * normal;

		mReflectionCamera.transform.position = position;
		mReflectionCamera.transform.rotation = Quaternion.LookRotation(forward, up);
		mReflectionCamera.fieldOfView = currentCamera.fieldOfView;
		mReflectionCamera.Render();

		GetComponent<Renderer>().sharedMaterial.SetTexture("_ReflectionTex", mReflectionTexture);
	}

	void OnDisable()
	{
		if (mReflectionCamera)
			DestroyImmediate(mReflectionCamera.gameObject);
	}
}
