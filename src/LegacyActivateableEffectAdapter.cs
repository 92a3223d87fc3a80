using UnityEngine;

/// <summary>
/// Allows the reuse of legacy particle systems in IActivateableEffect based architectures.
/// </summary>
public class LegacyActivateableEffectAdapter : IActivateableEffect
{
	/// <summary>
	/// Wraps a legacy ParticleEmitter and its child emitters so they can be played and stopped as
	/// one effect.
	/// </summary>
	private ParticleEmitter mLegacyParticleSystem;
	private ParticleEmitter[] mChildren;
	
	public LegacyActivateableEffectAdapter( ParticleEmitter legacySystem )
	{
		mLegacyParticleSystem = legacySystem;
		mChildren = legacySystem.GetComponentsInChildren<ParticleEmitter>();
	}
	
	/// <summary>
	/// Activate the particle system.
	/// </summary>
	/// <param name="loop"> enable/disable looping( if a non looping particle system is already playing it stops then starts again) </param>
	public void Activate( bool loop = false )
	{
		// Emit() fires a single burst. Continuous emission is switched on only when looping.
		mLegacyParticleSystem.Emit();
		if( loop )
			mLegacyParticleSystem.emit = true;
		
		if( mChildren != null )
		{
			for( int i = 0; i < mChildren.Length; ++i)
			{
				// Children are re-enabled before emitting. The root emitter, also in the list, is
				// skipped, so its enabled flag is not touched.
				if( mChildren[i] == mLegacyParticleSystem )
					continue;
				mChildren[i].enabled = true;
				mChildren[i].Emit();
				
				if( loop )
				    mChildren[i].emit = true;
			}
		}
	}
	
	/// <summary>
	/// Deactivates the particle effect.
	/// </summary>
	/// <param name="clear"> turns emission false and clears the particle system</param>
	public void Deactivate( bool clear = false )
	{
		// Existing particles stay alive unless clear is set.
		mLegacyParticleSystem.emit = false;
		
		if( clear )
			mLegacyParticleSystem.ClearParticles();
	
		if( mChildren != null )
		{
			for( int i = 0; i < mChildren.Length; ++i)
			{
				mChildren[i].emit = false;
				
				if( clear )
					mChildren[i].ClearParticles();
			}
		}
	}
	
	public void Detach()
	{
		mLegacyParticleSystem.transform.parent = null;
	}
}
