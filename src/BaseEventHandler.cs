/*
 * Base for components that receive named events carrying a clip or an effect name. It forwards
 * them to the AudioManager and EffectManager found on the parent object. Start must run before any
 * event arrives, because it is where both managers are looked up. Subclasses that override Start
 * keep these lookups only by calling the base version.
 */
using UnityEngine;

public class BaseEventHandler : MonoBehaviour {

    protected AudioManager mAudioManager;    
    protected EffectManager mEffectManager;

    protected virtual void Start() {
        // Requires a parent transform; on a root object transform.parent is null and Start throws.
        mAudioManager = ( transform.parent.gameObject.GetComponent<AudioManager>() );
        mEffectManager = ( transform.parent.gameObject.GetComponent<EffectManager>() );
    }

    protected void OnAudioEvent(AudioClip clip ) {

        if ( mAudioManager == null ) {
            Debug.LogError( string.Format( "GameObject '{0}' does not contain an AudioManager component", transform.parent.gameObject.name ) );
        }
        
		mAudioManager.PlayOneShotRandPitchVol( clip );
	}
	
	/// <summary>
	/// OnFootstep and OnSpawnObjectEvent do nothing here; subclasses override them.
	/// </summary>
	protected virtual void OnFootstep( int foot ) {
		
	}

    /// <summary>
    /// The start and one-shot events differ only in the flag passed to Emit. The two end events
    /// likewise differ only in the flag passed to Stop.
    /// </summary>
    void OnEffectOneShotEvent(string effect) {

        if ( mEffectManager == null ) {
            Debug.LogError( string.Format( "GameObject '{0}' does not contain an EffectManager component", transform.parent.gameObject.name ) );
        }
        
        mEffectManager.Emit( effect, false );
    }

    void OnEffectStartEvent(string effect) {

        if ( mEffectManager == null ) {
            Debug.LogError( string.Format( "GameObject '{0}' does not contain an EffectManager component", transform.parent.gameObject.name ) );
        }
        
        mEffectManager.Emit( effect, true );
    }

    void OnEffectEndEvent(string effect) {

        if ( mEffectManager == null ) {
            Debug.LogError( string.Format( "GameObject '{0}' does not contain an EffectManager component", transform.parent.gameObject.name ) );
        }
        
        mEffectManager.Stop( effect, false );
    }

    void OnEffectEndImmediateEvent( string effect ) {

        if ( mEffectManager == null ) {
            Debug.LogError( string.Format( "GameObject '{0}' does not contain an EffectManager component", transform.parent.gameObject.name ) );
        }
        
        mEffectManager.Stop( effect, true );
    }

	void OnEffectDetachEvent(string effect) {
        if ( mEffectManager == null ) {
            Debug.LogError( string.Format( "GameObject '{0}' does not contain an EffectManager component", transform.parent.gameObject.name ) );
        }
		
		// Detach takes no flag, unlike the Emit and Stop calls above.
		mEffectManager.Detach(effect);
	}
	
	protected virtual void OnSpawnObjectEvent( string objectName ) {
		
	}
}
