/*
 * Passes Camera.main to the reflection and refraction components when the water is about to
 * render, only while a collider tagged MainCamera is inside this object's trigger, apart from the
 * first render, which always goes through.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(WaterRefraction))]
[RequireComponent(typeof(WaterReflection))]
public class WaterBase : MonoBehaviour
{
	private WaterReflection reflection;
	private WaterRefraction refraction;
	bool mRenderEnabled;
	private bool mIsRenderedOnce;
#region MonoBehaviour

	public void Start()
	{
		AcquireComponents();
	}

	private void AcquireComponents()
	{
		if (!reflection)
		{
			reflection = transform.GetComponent<WaterReflection>();
		}

		if (!refraction)
		{
			refraction = transform.GetComponent<WaterRefraction>();
		}

		if (!reflection)
		{
			Debug.LogError("Reflection not found!");
		}

		if (!refraction)
		{
			Debug.LogError("Refraction not found!");
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if (false == other.CompareTag("MainCamera"))
		{
			return;
		}

		mRenderEnabled = true;
	}

	void OnTriggerExit(Collider other)
	{
		if (false == other.CompareTag("MainCamera"))
		{
			return;
		}

		mRenderEnabled = false;
	}

	public void OnWillRenderObject()
	{
		// The first call always passes, so both components run at least once before the camera
		// enters the trigger.
		if(!mRenderEnabled && mIsRenderedOnce)
			return;

		Camera currentCam = Camera.main;
		
		if (refraction && refraction.enabled)
		{
			// Camera.main is passed on every call, whichever camera is rendering the mesh.
			refraction.WaterMeshBeingRendered(currentCam);
		}
		
		if (reflection && reflection.enabled)
		{
			reflection.WaterMeshBeingRendered(currentCam);
		}

		mIsRenderedOnce = true;
	}

#endregion
}
