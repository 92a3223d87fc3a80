/*
 * Plays the assigned clip on this object's AudioSource while a collider tagged Player is inside
 * the trigger. It stops the clip when that collider leaves, when Reset is called or when the
 * object is destroyed.
 */
using UnityEngine;

public class AmbientAudioController : MonoBehaviour, IMustReset {

	public AudioClip mAmbientClip;
    public bool mDebug = false;

    AudioSource mAudioSource;
		
	void Start () {
		mAudioSource = GetComponent<AudioSource>();
		
		mAudioSource.clip = mAmbientClip;
		mAudioSource.volume = 1;

	}
	
    protected void OnTriggerEnter( Collider other ) {
		if ( other.CompareTag( "Player" ) ) {
			Play();
		}
    }

    protected void OnTriggerExit( Collider other ) {
		if ( other.CompareTag( "Player" ) ) {
			Stop();
		}
    }

	void Play() {
		// Play and Stop do nothing until Start has fetched the AudioSource, or while no clip is
		// assigned.
		if ( mAudioSource != null && mAudioSource.clip != null ) {
			if ( mDebug ) { Debug.Log( "Starting ambient audio: " + mAudioSource.clip.name ); }
			mAudioSource.Play();
		}
	}
	
	void Stop() {
		if ( mAudioSource != null && mAudioSource.clip != null ) {
			if ( mDebug ) { Debug.Log( "Stopping ambient audio: " + mAudioSource.clip.name ); }
			mAudioSource.Stop();
		}
	}

    public void Reset() {
        Stop();
    }

    void OnDestroy() {
        Reset();
    }
}
