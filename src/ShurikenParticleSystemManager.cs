using UnityEngine;
using System.Collections.Generic;

public class ShurikenParticleSystemManager : MonoBehaviour
{
	// disable particle emitters after this distance from main camera
	private const float kActiveDistance = 500.0f;
	
	// check particle emitters distance once in this many frames
	private const int kCheckParticleDistanceFramesTotal = 10;

	// sqrd active distance used in optimize calculations for better performance
	private float mActiveDistanceSqrd = kActiveDistance * kActiveDistance;
	
	// number of particles to check every frame (limit to reduce the current frame cpu overhead)
	private int mCheckNumParticlesPerFrame = 0;

	// total particle emitters in this scene
	List<ShurikenOffscreenAutoPause> mParticleSystems = new List<ShurikenOffscreenAutoPause>(128);

	void Start()
	{
		// Includes inactive children so emitters already turned off can later be turned back on.
		ShurikenOffscreenAutoPause[] lParticleSystems = gameObject.GetComponentsInChildren<ShurikenOffscreenAutoPause>(true);
		
		if (null != lParticleSystems) 
		{
			mParticleSystems.AddRange(lParticleSystems);
		}

		if (mParticleSystems.Count > 0)
		{
			// Ceiling of Count / 10 so all emitters are covered in 10 frames, e.g. 25 emitters
			// gives 3 per frame, with frames 0-8 doing work and frame 9 none.
			mCheckNumParticlesPerFrame = (mParticleSystems.Count / kCheckParticleDistanceFramesTotal) + ((mParticleSystems.Count % kCheckParticleDistanceFramesTotal) != 0 ? 1 : 0); 
			mCheckNumParticlesPerFrame = (0 == mCheckNumParticlesPerFrame) ? mParticleSystems.Count : mCheckNumParticlesPerFrame;
		}
		else
		{
			// With no emitters Update never runs, which also keeps the slice size at zero from
			// mattering.
			enabled = false;
		}
	}

	void Update()
	{
		// Each frame handles one slice chosen by frameCount mod 10, so every emitter is checked
		// once per 10 frames.
		int lCurrentFrameTick = Time.frameCount % kCheckParticleDistanceFramesTotal;

		int lStartParticleSystemIndex = lCurrentFrameTick * mCheckNumParticlesPerFrame;
		int lLastParticleSystemIndex = Mathf.Min((lCurrentFrameTick + 1) * mCheckNumParticlesPerFrame, mParticleSystems.Count);

		// Distance is measured from a point kActiveDistance ahead of the camera, not from the
		// camera itself, so emitters behind the camera fall out of range sooner.
		Vector3 lCenterScreen = Camera.main.transform.position + (Camera.main.transform.forward * kActiveDistance);

		for (int lParticleIndex = lStartParticleSystemIndex ; lParticleIndex < lLastParticleSystemIndex; ++lParticleIndex)
		{
			GameObject lGameObject = mParticleSystems[lParticleIndex].gameObject;

			if (null != lGameObject)
			{
                float lDistSqrd = (lGameObject.transform.position - lCenterScreen).sqrMagnitude;
				
				if (lGameObject.activeSelf)
				{
                    if (lDistSqrd > mActiveDistanceSqrd)
                    {			
						lGameObject.SetActive(false);
					}
				}
				else
				{
                    // Strict comparisons on both sides leave an emitter exactly at the boundary in
                    // whatever state it already has.
                    if (lDistSqrd < mActiveDistanceSqrd)
                    {
						lGameObject.SetActive(true);
					}
				}
			}
		}
	}

	void OnDrawGizmosSelected()
	{
		Gizmos.DrawWireSphere(Camera.main.transform.position + (Camera.main.transform.forward * kActiveDistance) , kActiveDistance);
	}
}
