// Stand-in for the EasyTouch plugin (touch input; the device is not rebuilt): the host presses, moves and
// lifts a finger at a screen position, and each frame step raises the plugin's static events.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Gesture
{
	public int fingerIndex;
	public Vector2 position;
	/// <summary>The object whose collider is under the finger; a plain collider before a trigger.</summary>
	public GameObject pickedObject;

	/// <summary>The finger's screen position through the main camera, at z in front of it.</summary>
	public Vector3 GetTouchToWorldPoint(float z) { return Camera.main.ScreenToWorldPoint(new Vector3(position.x, position.y, z)); }
}

public static class EasyTouch
{
	public delegate void TouchHandler(Gesture gesture);
	public static event TouchHandler On_TouchStart, On_TouchDown, On_Drag, On_TouchUp;

	class Finger { public Vector2 position, last; public bool started, lifted; }
	static readonly Dictionary<int, Finger> fingers = new Dictionary<int, Finger>();

	public static void Press(int finger, float x, float y) { fingers[finger] = new Finger { position = new Vector2(x, y), last = new Vector2(x, y) }; }
	public static void Move(int finger, float x, float y) { if (fingers.ContainsKey(finger)) fingers[finger].position = new Vector2(x, y); }
	public static void Lift(int finger) { if (fingers.ContainsKey(finger)) fingers[finger].lifted = true; }

	internal static void Reset() { fingers.Clear(); On_TouchStart = On_TouchDown = On_Drag = On_TouchUp = null; }

	internal static void Step()
	{
		foreach (var f in fingers.ToList())
		{
			Finger finger = f.Value;
			Gesture g = new Gesture { fingerIndex = f.Key, position = finger.position };
			if (Camera.main) g.pickedObject = Pick(g.GetTouchToWorldPoint(0));
			if (!finger.started) { finger.started = true; On_TouchStart?.Invoke(g); }
			else if (finger.lifted) { fingers.Remove(f.Key); On_TouchUp?.Invoke(g); }
			else
			{
				On_TouchDown?.Invoke(g);
				if (finger.position.x != finger.last.x || finger.position.y != finger.last.y) On_Drag?.Invoke(g);
			}
			finger.last = finger.position;
		}
	}

	static GameObject Pick(Vector3 p)
	{
		Collider2D hit = Host.Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<Collider2D>()
			.Where(c => c.enabled && c.bounds.Contains(p)).OrderBy(c => c.isTrigger).FirstOrDefault();
		return hit ? hit.gameObject : null;
	}
}
