/*
 * A floating pooled label for a power-up. Init sets the colour and localized text, lifts the label
 * 2 units and pools it after 1.5 seconds. Meanwhile LateUpdate keeps it over the Ball.
 */
using UnityEngine;

public class PowerupText : MonoBehaviour {
	public const string Type = "powerup_text";

	GameObject ball;
	TextMesh textMesh;

	Vector3 position = new Vector3();
	Color color1 = new Color32(140, 100, 0, 255);
	Color color2 = new Color32(0, 140, 0, 255);
	Color color3 = new Color32(0, 100, 140, 255);

	void Awake () {
		ball = GameObject.FindGameObjectWithTag ("Ball");
		textMesh = gameObject.GetComponent <TextMesh>();
	}

	void LateUpdate () {
		if (ball != null) {
			// Takes x and z from the ball but keeps its own y, so the upward tween still shows.
			position.Set(ball.transform.position.x, transform.position.y, ball.transform.position.z);
			transform.position = position;
		}
	}

	/// <summary>
	/// A state other than 1, 2 or 3 keeps the text and colour left from the previous use.
	/// </summary>
	void Init (int state) {
		if (state == 1) {
			textMesh.color = color1;
			textMesh.text = Localization.Instance.GetText("speed") + " +20%";
		} else if (state == 2) {
			textMesh.color = color2;
			textMesh.text = Localization.Instance.GetText("size") + " +20%";
		} else if (state == 3) {
			textMesh.color = color3;
			textMesh.text = Localization.Instance.GetText("size") + " -20%";
		}

		LeanTween.moveY (gameObject, transform.position.y + 2f, 0.8f).setEase (LeanTweenType.easeOutElastic);
		Invoke ("Despawn", 1.5f);
	}

	void Despawn () {
		ObjectPoolManager.Instance.Despawn (Type, gameObject);
	}
}
