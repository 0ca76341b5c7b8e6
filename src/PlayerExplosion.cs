/*
 * A pooled particle effect that returns itself to ObjectPoolManager once its particles have
 * finished.
 */
using UnityEngine;

public class PlayerExplosion : MonoBehaviour {
	public const string Type = "player_explosion";

	private ParticleSystem ps;

	public void Start () {
		ps = GetComponent <ParticleSystem>();
	}

	public void Update () {
		if (ps && !ps.IsAlive ()) {
			ObjectPoolManager.Instance.Despawn (Type, gameObject);
		}
	}
}
