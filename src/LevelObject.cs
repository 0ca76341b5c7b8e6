/*
 * Moves a scene object every frame. It can spin about the z axis, and it can move around the local
 * position captured in Awake, either on a circle or back and forth along a line at movingAngle
 * degrees.
 */
using UnityEngine;

public class LevelObject : MonoBehaviour {
	public bool rotating;
	public bool rotatingClockwise;

	public float rotatingSpeed = 100f;

	public bool moving;
	public bool movingInCircle;
	public bool movingInCircleClockwise;
	public bool movingInverse;

	public float movingSpeed = 100f;
	public float movingRange = 1f;
	public float movingAngle;
	public bool angleFixed;

	Vector2 position = new Vector2 ();
	Vector2 movedPosition = new Vector2 ();
	float angle;
	float offset;
	float angleInRad;

	void Awake () {
		position.Set (transform.localPosition.x, transform.localPosition.y);

		if(!angleFixed) {
			transform.eulerAngles = new Vector3(0, 0, movingAngle);
		}
	}

	void Update () {
		if(rotating) {
			transform.Rotate((rotatingClockwise ? Vector3.back : Vector3.forward) * Time.deltaTime * rotatingSpeed);
		}

		if(moving) {
			// angle is a phase in degrees that grows without wrapping. At movingSpeed 100, one
			// full cycle takes 3.6 seconds.
			angle += movingSpeed * Time.deltaTime;

			if(movingInCircle) {
				angleInRad = angle * Mathf.Deg2Rad;
				// Clockwise starts at the top (angle 0 gives y+range) and reaches the right at 90.
				// Otherwise the path starts at the right and reaches the top at 90.
				movedPosition.Set(
					position.x + (movingInCircleClockwise? Mathf.Sin (angleInRad) * movingRange: Mathf.Cos (angleInRad) * movingRange),
					position.y + (movingInCircleClockwise? Mathf.Cos (angleInRad) * movingRange: Mathf.Sin (angleInRad) * movingRange));
			} else {
				// The 180 shift sets the start direction: at angle 90 the default gives offset
				// -range, while movingInverse gives +range.
				offset = Mathf.Sin ((movingInverse? angle: angle+180) * Mathf.Deg2Rad) * movingRange;
				angleInRad = movingAngle * Mathf.Deg2Rad;
				movedPosition.Set(
					position.x + Mathf.Cos (angleInRad)*offset,
					position.y + Mathf.Sin (angleInRad)*offset);
			}
			transform.localPosition = movedPosition;
		}

	}
}
