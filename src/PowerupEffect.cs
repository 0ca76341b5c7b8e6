/*
 * A pooled particle effect: Init restarts the particles, and 1.5 seconds later Despawn stops them
 * and pools the object.
 */
using UnityEngine;

public class PowerupEffect : MonoBehaviour {
	public const string Type = "powerup_effect";

	ParticleSystem ps;

	void Awake () {
		ps = GetComponent <ParticleSystem>();
	}

	void Init () {
		if (ps != null) {
			ps.Play ();
		}

		Invoke ("Despawn", 1.5f);
	}

	void Despawn () {
		if (ps != null) {
			ps.Stop ();
		}

		ObjectPoolManager.Instance.Despawn (Type, gameObject);
	}
}
