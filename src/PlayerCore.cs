/*
 * Relays the collider's 2D trigger callbacks to delegates that Player assigns in its Awake, so
 * Player reacts to its child's collisions.
 */
using UnityEngine;

public class PlayerCore : MonoBehaviour {
	public delegate void Trigger (Collider2D collider);

	public Trigger triggerEnter2D;
	public Trigger triggerStay2D;
	public Trigger triggerExit2D;

	void OnTriggerEnter2D (Collider2D collider) {
		triggerEnter2D(collider);
	}

	void OnTriggerStay2D (Collider2D collider) {
		triggerStay2D(collider);
	}

	void OnTriggerExit2D (Collider2D collider) {
		triggerExit2D(collider);
	}
}
