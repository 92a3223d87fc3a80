using UnityEngine;

/// <summary>
/// Allows the reuse of shuriken particle systems in IActivateableEffect based architectures.
/// </summary>
public class ShurikenActivateableEffectAdapter : IActivateableEffect
{
	/// <summary>
	/// Wraps a Shuriken ParticleSystem and its child systems so they can be played and stopped as
	/// one effect.
	/// </summary>
	private ParticleSystem mShurikenParticleSystem;
	private ParticleSystem[] mChildren;

	public ShurikenActivateableEffectAdapter( GameObject go )
	{
		mShurikenParticleSystem = go.GetComponent<ParticleSystem>();
		// GetComponentsInChildren includes the object itself, so the root system is also in
		// mChildren. Play(false) and Stop(false) act on one system only, so each child is driven
		// by the loops below.
		mChildren = go.GetComponentsInChildren<ParticleSystem>();
	}
	
	public ShurikenActivateableEffectAdapter( ParticleSystem shurikenSystem )
	{
		mShurikenParticleSystem = shurikenSystem;
		mChildren = shurikenSystem.GetComponentsInChildren<ParticleSystem>();
	}
	
	/// <summary>
	/// Activate the particle system.
	/// </summary>
	/// <param name="loop"> enable/disable looping( if a non looping particle system is already playing it stops then starts again) </param>
	public void Activate( bool loop = false )
	{
		if( mShurikenParticleSystem != null )
		{
			mShurikenParticleSystem.enableEmission = true;
			mShurikenParticleSystem.Play( false );
			mShurikenParticleSystem.loop = loop;
		}

		if( mChildren != null )
		{
			for( int i = 0; i < mChildren.Length; ++i )
			{
				mChildren[i].enableEmission = true;
				mChildren[i].Play( false );
				mChildren[i].loop = loop;
			}
		}
	}
	
	/// <summary>
	/// Deactivates the particle effect.
	/// </summary>
	/// <param name="clear"> turns emission false and clears the particle system</param>
	public void Deactivate( bool clear = false )
	{
		if( mShurikenParticleSystem != null )
		{
			// Without clear, live particles finish their lifetime. With clear, they are removed at
			// once and emission stays off until the next Activate.
			mShurikenParticleSystem.Stop( false );
	
			if( clear )
			{
				mShurikenParticleSystem.Clear( false );
				mShurikenParticleSystem.enableEmission = false;
			}
		}
		
		if( mChildren != null )
		{
			for( int i = 0; i < mChildren.Length; ++i )
			{
				if( mChildren[i] != null )
				{
					mChildren[i].Stop( false );
				
					if( clear )
					{
						mChildren[i].Clear( false );
						mChildren[i].enableEmission = false;
					}
				}
			}
		}
	}
	
	public void Detach()
	{
		// Unparents the root only. Its world position is kept, so it no longer follows the attach
		// point.
		mShurikenParticleSystem.transform.parent = null;
	}
}
