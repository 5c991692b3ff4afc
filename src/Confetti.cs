/*
 * Plays the ParticleSystem on its own GameObject whenever Play is called.
 */
using UnityEngine;

public class Confetti : MonoBehaviour {
	public void Play() {
		GetComponent<ParticleSystem>().Play();
	}
}
