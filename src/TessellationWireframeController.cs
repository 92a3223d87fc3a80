/*
 * Animates four shader values on the wireframe materials found under the game object: wireframe
 * threshold, colour-to-texture threshold, parallax height and tessellation amount. A coroutine
 * collects the materials and records each one's starting height and tessellation. Each frame, key
 * releases flip a per-effect state, and the update methods move the values toward a bound at
 * mTransitionSpeed using unscaled time, so Time.timeScale does not change the speed. On destroy
 * the recorded height and tessellation are written back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TessellationWireframeController : MonoBehaviour 
{
	/// <summary>
	/// Enabling and Disabling mean the value is moving toward its upper or lower bound; Enabled and
	/// Disabled mean it rests there and the update methods write nothing.
	/// </summary>
	enum eState
	{
		Enabled,
		Enabling,
		Disabling,
		Disabled
	}

	/// <summary>
	/// These three lists stay parallel: index i in each refers to the same material.
	/// </summary>
	List<Material> mWireframeMaterials = new List<Material>();
	List<float> mTessellationHeightPerMaterial = new List<float>();
	List<Vector2> mTessellationAmountPerMaterial = new List<Vector2>();

	eState mCurrentWireframeState = eState.Disabled;
	/// <summary>
	/// Never given a start value, so this and the height state start at the first member, Enabled,
	/// matching a colour threshold of 1 and the saved heights.
	/// </summary>
	eState mCurrentColorToTextureState;
	eState mCurrentTessellationHeightState;
	/// <summary>
	/// Also starts as Enabled, matching the saved tessellation, the upper end of each amount.
	/// </summary>
	eState mCurrentTessellationState = eState.Enabled;

	/// <summary>
	/// Fraction of a full transition per second; at 4 a complete swing takes a quarter of a second.
	/// </summary>
	public float mTransitionSpeed = 4.0f;

	float mCurrentWireframeThreshold;
	float mCurrentColorToTextureThreshold;

	void Start()
	{
		mCurrentWireframeThreshold = 0.0f;
		mCurrentColorToTextureThreshold = 1.0f;
		// Materials may not exist on the first frame, so collection runs as a coroutine that
		// retries.
		StartCoroutine(CollectWireframeMaterials());
	}

	IEnumerator CollectWireframeMaterials()
	{
		while(true)
		{
			// Without the game object there is nothing to search, so the coroutine ends with all
			// lists empty and every update loops over nothing.
			if(!Game.Instance)
			{
				Debug.LogError("Game instance does not exist! Run the game from the main scene.");
				yield break;
			}

			Renderer[] renderers = Game.Instance.GetComponentsInChildren<Renderer>();

			if(null != renderers)
			{
				for (int i = 0; i < renderers.Length; i++)
				{
					Renderer renderer = renderers[i];
					// The Contains check records a shared material once even when many renderers
					// use it, so the lists hold no duplicates.
					if(renderer && renderer.sharedMaterial && renderer.sharedMaterial.name.Contains("Wireframe") && !mWireframeMaterials.Contains(renderer.sharedMaterial))

					{
						mTessellationHeightPerMaterial.Add(renderer.sharedMaterial.GetFloat("_Parallax"));
						// x is the lowest tessellation the transitions drop to, y the saved value
						// they rise back to.
						mTessellationAmountPerMaterial.Add(new Vector2(1.0f, renderer.sharedMaterial.GetFloat("_Tessellation")));

						renderer.sharedMaterial.SetFloat("_WireframeThreshold", mCurrentWireframeThreshold);
						renderer.sharedMaterial.SetFloat("_ColorToTextureThreshold", mCurrentColorToTextureThreshold);

						mWireframeMaterials.Add(renderer.sharedMaterial);
					}
				}

				// Stops after the first poll that finds any material, so ones that appear later
				// are not collected; otherwise it polls again every 0.1 s.
				if(mWireframeMaterials.Count > 0)
				{
					yield break;
				}
			}

			yield return new WaitForSeconds(0.1f);
		}
	}

	void Update()
	{
		// Input runs first so a key released this frame already moves the values in the same
		// frame.
		ProcessInput();
		UpdateWireframeMode();
		UpdateColorToTextureMode();
		UpdateTessellationHeight();
		UpdateTessellationAmount();
	}

	void ProcessInput()
	{
		// Keys act on release. Pressing again mid-transition reverses direction from the current
		// value rather than restarting from a bound.
		if(Input.GetKeyUp(KeyCode.W))
		{
			switch(mCurrentWireframeState)
			{
				case eState.Enabled:
				case eState.Enabling:
					mCurrentWireframeState = eState.Disabling;
					break;

				case eState.Disabled:
				case eState.Disabling:
					mCurrentWireframeState = eState.Enabling;
					break;
			}
		}

		if(Input.GetKeyUp(KeyCode.C))
		{
			switch(mCurrentColorToTextureState)
			{
				case eState.Enabled:
				case eState.Enabling:
					mCurrentColorToTextureState = eState.Disabling;
					break;
					
				case eState.Disabled:
				case eState.Disabling:
					mCurrentColorToTextureState = eState.Enabling;
					break;
			}
		}

		if(Input.GetKeyUp(KeyCode.H))
		{
			switch(mCurrentTessellationHeightState)
			{
				case eState.Enabled:
				case eState.Enabling:
					mCurrentTessellationHeightState = eState.Disabling;
					break;
					
				case eState.Disabled:
				case eState.Disabling:
					mCurrentTessellationHeightState = eState.Enabling;
					break;
			}
		}

		if(Input.GetKeyUp(KeyCode.E))
		{
			switch(mCurrentTessellationState)
			{
				case eState.Enabled:
				case eState.Enabling:
					mCurrentTessellationState = eState.Disabling;
					break;
					
				case eState.Disabled:
				case eState.Disabling:
					mCurrentTessellationState = eState.Enabling;
					break;
			}
		}
	}

	void UpdateWireframeMode()
	{
		bool bWireframeApplied = false;

		if(mCurrentWireframeState == eState.Enabling)
		{
			// At speed 4 and 0.02 s per frame the threshold rises 0.08 per frame and reaches 1
			// after about 13 frames, when the state becomes Enabled.
			mCurrentWireframeThreshold += mTransitionSpeed * Time.unscaledDeltaTime;
			mCurrentWireframeThreshold = Mathf.Min(mCurrentWireframeThreshold, 1.0f);
			mCurrentWireframeState = mCurrentWireframeThreshold >= 1.0f 
				? eState.Enabled : mCurrentWireframeState;

			bWireframeApplied = true;
		}
		else if(mCurrentWireframeState == eState.Disabling)
		{
			mCurrentWireframeThreshold -= mTransitionSpeed * Time.unscaledDeltaTime;
			mCurrentWireframeThreshold = Mathf.Max(mCurrentWireframeThreshold, 0.0f);
			mCurrentWireframeState = mCurrentWireframeThreshold <= 0.0f 
				?  eState.Disabled : mCurrentWireframeState;

			bWireframeApplied = true;
		}


		if(bWireframeApplied)
		{
			for (int i = 0; i < mWireframeMaterials.Count; i++) 
			{
				mWireframeMaterials[i].SetFloat("_WireframeThreshold", mCurrentWireframeThreshold);
			}
		}

	}

	void UpdateColorToTextureMode()
	{
		bool bColorToTextureApplied = false;

		if(mCurrentColorToTextureState == eState.Enabling)
		{
			mCurrentColorToTextureThreshold += mTransitionSpeed * Time.unscaledDeltaTime;
			mCurrentColorToTextureThreshold = Mathf.Min(mCurrentColorToTextureThreshold, 1.0f);
			mCurrentColorToTextureState = mCurrentColorToTextureThreshold >= 1.0f 
				? eState.Enabled : mCurrentColorToTextureState;

			bColorToTextureApplied = true;
		}
		else if(mCurrentColorToTextureState == eState.Disabling)
		{
			mCurrentColorToTextureThreshold -= mTransitionSpeed * Time.unscaledDeltaTime;
			mCurrentColorToTextureThreshold = Mathf.Max(mCurrentColorToTextureThreshold, 0.0f);
			mCurrentColorToTextureState = mCurrentColorToTextureThreshold <= 0.0f 
				? eState.Disabled : mCurrentColorToTextureState;
			
			bColorToTextureApplied = true;
		}
		
		
		if(bColorToTextureApplied)
		{
			for (int i = 0; i < mWireframeMaterials.Count; i++) 
			{
				mWireframeMaterials[i].SetFloat("_ColorToTextureThreshold", mCurrentColorToTextureThreshold);
			}
		}
		
	}

	void UpdateTessellationHeight()
	{
		bool bTessellationHeightNotApplied = true;

		for (int i = 0; i < mWireframeMaterials.Count; i++) 
		{
			// Resting states skip every material, leaving the flag true.
			if(mCurrentTessellationHeightState == eState.Disabled || mCurrentTessellationHeightState == eState.Enabled)
				continue;

			bool bHeightApplied = false;

			float height = mWireframeMaterials[i].GetFloat("_Parallax");
			float targetHeightDiff = (mTessellationHeightPerMaterial[i] - 0.0f);
			float minHeight = 0.0f;
			float maxHeight = mTessellationHeightPerMaterial[i];
				
			if(mCurrentTessellationHeightState == eState.Enabling)
			{
				// The step scales by the saved height, so a full swing takes 1/mTransitionSpeed
				// seconds whatever that height is: a saved height of 0.08 at speed 4 and 0.02 s
				// per frame moves 0.0064 per frame.
				height += mTransitionSpeed * Time.unscaledDeltaTime * targetHeightDiff;
				// Clamping keeps the value between 0 and the saved height, so further frames in
				// the same state hold it at the bound.
				height = Mathf.Min(height, maxHeight);
				bHeightApplied = true;
			}
			else if(mCurrentTessellationHeightState == eState.Disabling)
			{
				height -= mTransitionSpeed * Time.unscaledDeltaTime * targetHeightDiff;
				height = Mathf.Max(height, minHeight);
				bHeightApplied = true;
			}


			if(bHeightApplied)
			{
				mWireframeMaterials[i].SetFloat("_Parallax", height);
				bTessellationHeightNotApplied = false;
			}

		}

		// Reached with a moving state only when no material was written this frame, which happens
		// when the list is empty.
		if(bTessellationHeightNotApplied)
		{
			if(mCurrentTessellationHeightState == eState.Enabling)
			{
				mCurrentTessellationHeightState = eState.Enabled;
			}
			else if(mCurrentTessellationHeightState == eState.Disabling)
			{
				mCurrentTessellationHeightState = eState.Disabled;
			}
		}

	}

	void UpdateTessellationAmount()
	{
		bool bTessellationAmountNotApplied = true;
		
		for (int i = 0; i < mWireframeMaterials.Count; i++) 
		{
			if(mCurrentTessellationState == eState.Disabled || mCurrentTessellationState == eState.Enabled)
				continue;
			
			bool bTessellationAmountApplied = false;
			
			float tessellationAmount = mWireframeMaterials[i].GetFloat("_Tessellation");
			// With a saved tessellation of 16 the range is 15; at speed 4 and 0.02 s per frame
			// each step is 1.2, clamped to 1 and 16.
			float tessellationAmountRange = (mTessellationAmountPerMaterial[i].y - mTessellationAmountPerMaterial[i].x);
			float minTessellationAmount = mTessellationAmountPerMaterial[i].x;
			float maxTessellationAmount = mTessellationAmountPerMaterial[i].y;
			
			if(mCurrentTessellationState == eState.Enabling)
			{
				tessellationAmount += mTransitionSpeed * Time.unscaledDeltaTime * tessellationAmountRange;
				tessellationAmount = Mathf.Min(tessellationAmount, maxTessellationAmount);
				bTessellationAmountApplied = true;
			}
			else if(mCurrentTessellationState == eState.Disabling)
			{
				tessellationAmount -= mTransitionSpeed * Time.unscaledDeltaTime  * tessellationAmountRange;
				tessellationAmount = Mathf.Max(tessellationAmount, minTessellationAmount);
				bTessellationAmountApplied = true;
			}
			
			
			if(bTessellationAmountApplied)
			{
				mWireframeMaterials[i].SetFloat("_Tessellation", tessellationAmount);
				bTessellationAmountNotApplied = false;
			}
			
		}
		
		if(bTessellationAmountNotApplied)
		{
			if(mCurrentTessellationState == eState.Enabling)
			{
				mCurrentTessellationState = eState.Enabled;
			}
			else if(mCurrentTessellationState == eState.Disabling)
			{
				mCurrentTessellationState = eState.Disabled;
			}
		}


	}

	// Reset to original values on destroy
	void OnDestroy()
	{
		// The edits go to shared materials, so they outlive this component; writing back the saved
		// height and tessellation undoes those two.
		for (int i = 0; i < mWireframeMaterials.Count; i++) 
		{
			mWireframeMaterials[i].SetFloat("_Parallax", mTessellationHeightPerMaterial[i]);
			mWireframeMaterials[i].SetFloat("_Tessellation", mTessellationAmountPerMaterial[i].y);
		}
		
	}


	void EnableWireframeMode()
	{
		mCurrentWireframeState = eState.Enabling;
	}

	void DisableWireframeMode()
	{
		mCurrentWireframeState = eState.Disabling;
	}

	void EnableColorToTextureMode()
	{
		mCurrentColorToTextureState = eState.Enabling;
	}

	void DisableColorToTextureMode()
	{
		mCurrentColorToTextureState = eState.Disabling;
	}

	void EnableTessellationHeight()
	{
		mCurrentTessellationHeightState = eState.Enabling;
	}

	void DisableTessellationHeight()
	{
		mCurrentTessellationHeightState = eState.Disabling;
	}

	void EnableTessellationEdgeLength()
	{
		mCurrentTessellationState = eState.Enabling;
	}

	void DisableTessellationEdgeLength()
	{
		mCurrentTessellationState = eState.Disabling;
	}

	void EnableTessellation()
	{
		mCurrentTessellationState = eState.Enabling;
	}
	
	void DisableTessellation()
	{
		mCurrentTessellationState = eState.Disabling;
	}
	
}
