using UnityEngine;

public class AudioSyncWithPS : MonoBehaviour {

	void OnEnable () {

		ParticleSystem particleSystem = gameObject.GetComponent<ParticleSystem>();
		AudioSource audioSource = GetComponent<AudioSource>();

		if ( particleSystem != null && audioSource != null ) {
			float pitch = Random.Range( -2.5f, 2.5f );
			audioSource.pitch = pitch;
			// The sound waits twice the effect's start delay, so 0.5 s gives 1 s.
			audioSource.PlayDelayed( particleSystem.startDelay * 2 );
		}
	}
}
