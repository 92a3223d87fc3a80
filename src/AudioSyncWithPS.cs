/*
 * Each time the object is enabled, starts its AudioSource at a random pitch after the particle
 * system's start delay.
 */
using UnityEngine;

public class AudioSyncWithPS : MonoBehaviour {

	void OnEnable () {

		ParticleSystem particleSystem = gameObject.GetComponent<ParticleSystem>();
		AudioSource audioSource = GetComponent<AudioSource>();

		if ( particleSystem != null && audioSource != null ) {
			audioSource.pitch = Random.Range( -2.5f, 2.5f );
			audioSource.PlayDelayed( particleSystem.startDelay );
		}
	}
}
