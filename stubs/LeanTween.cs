// Stand-in for the LeanTween tweening library: a small working tween engine with only the calls
// the game's scripts make. The engine's frame step drives it through LeanTween.Step.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public enum LeanTweenType
{
	linear,
	easeOutQuad,
	easeOutSine,
	easeOutExpo,
	easeOutElastic,
	// Shakes and ends back where it started.
	easeShake
}

/// <summary>
/// One running tween. The set... calls are chainable.
/// </summary>
public class LTDescr
{
	internal enum Loop { None, PingPong, Clamp }

	// cancel, pause and resume find the tween by this object.
	internal GameObject gameObject;
	// The thing that is changed; the tween is dropped once it is destroyed.
	internal UnityEngine.Object target;
	internal float time;
	internal float delay;
	internal float passed;
	internal LeanTweenType ease = LeanTweenType.linear;
	internal Loop loop = Loop.None;
	// Runs wanted when looping (a ping-pong run is there and back); 0 or less is forever.
	internal int loops;
	internal int legsDone;
	internal bool backwards;
	internal bool started;
	internal bool paused;
	internal bool removed;
	// Reads the "from" value when the tween starts, after its delay.
	internal Action onStart;
	// Sets the value for an eased ratio: 0 is the from value, 1 the target.
	internal Action<float> apply;
	internal Action onComplete;

	public LTDescr setEase(LeanTweenType type)
	{
		ease = type;
		return this;
	}

	public LTDescr setDelay(float seconds)
	{
		delay = seconds;
		return this;
	}

	/// <summary>There and back forever.</summary>
	public LTDescr setLoopPingPong()
	{
		loop = Loop.PingPong;
		loops = 0;
		return this;
	}

	/// <summary>There and back n times, then it completes on the start value.</summary>
	public LTDescr setLoopPingPong(int n)
	{
		loop = Loop.PingPong;
		loops = n;
		return this;
	}

	/// <summary>Each run restarts from the start value; forever unless setRepeat says otherwise.</summary>
	public LTDescr setLoopClamp()
	{
		loop = Loop.Clamp;
		return this;
	}

	/// <summary>Number of runs (loops) before the tween completes.</summary>
	public LTDescr setRepeat(int n)
	{
		loops = n;
		if (loop == Loop.None) {
			loop = Loop.Clamp;
		}
		return this;
	}

	/// <summary>Called once the tween finishes; never for endless loops.</summary>
	public LTDescr setOnComplete(Action action)
	{
		onComplete = action;
		return this;
	}
}

public static class LeanTween
{
	static readonly List<LTDescr> tweens = new List<LTDescr>();

	// anchoredPosition of the RectTransform.
	public static LTDescr move(RectTransform rt, Vector2 to, float time)
	{
		Vector2 from = default(Vector2);
		return Add(OwnerOf(rt), rt, time,
			() => from = rt.anchoredPosition,
			e => rt.anchoredPosition = Lerp(from, to, e));
	}

	public static LTDescr moveLocal(GameObject go, Vector3 to, float time)
	{
		Vector3 from = default(Vector3);
		return Add(go, go, time,
			() => from = go.transform.localPosition,
			e => go.transform.localPosition = Lerp(from, to, e));
	}

	// position.y only; x and z are left as they are each frame.
	public static LTDescr moveY(GameObject go, float to, float time)
	{
		float from = 0f;
		return Add(go, go, time,
			() => from = go.transform.position.y,
			e => {
				Vector3 p = go.transform.position;
				go.transform.position = new Vector3(p.x, Lerp(from, to, e), p.z);
			});
	}

	public static LTDescr scale(GameObject go, Vector3 to, float time)
	{
		Vector3 from = default(Vector3);
		return Add(go, go, time,
			() => from = go.transform.localScale,
			e => go.transform.localScale = Lerp(from, to, e));
	}

	// Alpha of the object's SpriteRenderer, or of the first one among its children.
	public static LTDescr alpha(GameObject go, float to, float time)
	{
		SpriteRenderer sr = null;
		float from = 0f;
		return Add(go, go, time,
			() => {
				sr = go.GetComponent<SpriteRenderer>();
				if ((object)sr == null) {
					sr = go.GetComponentInChildren<SpriteRenderer>();
				}
				if ((object)sr != null) {
					from = sr.color.a;
				}
			},
			e => {
				if (IsAlive(sr)) {
					Color c = sr.color;
					sr.color = new Color(c.r, c.g, c.b, Lerp(from, to, e));
				}
			});
	}

	// Alpha of the Image on the RectTransform's object.
	public static LTDescr alpha(RectTransform rt, float to, float time)
	{
		Image img = null;
		float from = 0f;
		return Add(OwnerOf(rt), rt, time,
			() => {
				img = rt.GetComponent<Image>();
				if ((object)img != null) {
					from = img.color.a;
				}
			},
			e => {
				if (IsAlive(img)) {
					Color c = img.color;
					img.color = new Color(c.r, c.g, c.b, Lerp(from, to, e));
				}
			});
	}

	public static LTDescr value(GameObject go, Action<float> callback, float from, float to, float time)
	{
		return Add(go, go, time, null, e => {
			if (callback != null) {
				callback(Lerp(from, to, e));
			}
		});
	}

	public static LTDescr value(GameObject go, Action<Color> callback, Color from, Color to, float time)
	{
		return Add(go, go, time, null, e => {
			if (callback != null) {
				callback(Lerp(from, to, e));
			}
		});
	}

	// eulerAngles = start + axis * degrees * eased ratio.
	public static LTDescr rotateAroundLocal(GameObject go, Vector3 axis, float degrees, float time)
	{
		Vector3 start = default(Vector3);
		return Add(go, go, time,
			() => start = go.transform.eulerAngles,
			e => {
				float d = degrees * e;
				go.transform.eulerAngles = new Vector3(start.x + axis.x * d, start.y + axis.y * d, start.z + axis.z * d);
			});
	}

	public static void cancel(GameObject go)
	{
		for (int i = tweens.Count - 1; i >= 0; i--) {
			if ((object)tweens[i].gameObject == (object)go) {
				tweens[i].removed = true;
				tweens.RemoveAt(i);
			}
		}
	}

	public static void pause(GameObject go)
	{
		SetPaused(go, true);
	}

	public static void resume(GameObject go)
	{
		SetPaused(go, false);
	}

	/// <summary>
	/// Host hook: advances every tween by dt seconds. Called by the engine's frame step.
	/// </summary>
	internal static void Step(float dt)
	{
		// Callbacks may start or cancel tweens, so this walks over a copy.
		LTDescr[] copy = tweens.ToArray();
		foreach (LTDescr tw in copy) {
			if (tw.removed) {
				continue;
			}
			if (!IsAlive(tw.gameObject) || !IsAlive(tw.target)) {
				Remove(tw);
				continue;
			}
			if (tw.paused) {
				continue;
			}
			Advance(tw, dt);
		}
	}

	/// <summary>Host hook: drops all tweens.</summary>
	internal static void Reset()
	{
		foreach (LTDescr tw in tweens) {
			tw.removed = true;
		}
		tweens.Clear();
	}

	static LTDescr Add(GameObject go, UnityEngine.Object target, float time, Action onStart, Action<float> apply)
	{
		LTDescr tw = new LTDescr();
		tw.gameObject = go;
		tw.target = target;
		tw.time = time;
		tw.onStart = onStart;
		tw.apply = apply;
		tweens.Add(tw);
		return tw;
	}

	static void Advance(LTDescr tw, float dt)
	{
		if (!tw.started) {
			if (dt < tw.delay) {
				tw.delay -= dt;
				return;
			}
			dt -= tw.delay;
			tw.delay = 0f;
			tw.started = true;
			if (tw.onStart != null) {
				tw.onStart();
			}
		}

		tw.passed += dt;
		if (tw.passed < tw.time) {
			float r = tw.passed / tw.time;
			tw.apply(Ease(tw.ease, tw.backwards ? 1f - r : r));
			return;
		}

		// The leg is over: it ends on its exact end value.
		tw.apply(Ease(tw.ease, tw.backwards ? 0f : 1f));
		tw.legsDone++;
		if (IsFinished(tw)) {
			Remove(tw);
			if (tw.onComplete != null) {
				tw.onComplete();
			}
			return;
		}
		tw.passed -= tw.time;
		if (tw.loop == LTDescr.Loop.PingPong) {
			tw.backwards = !tw.backwards;
		}
	}

	static bool IsFinished(LTDescr tw)
	{
		if (tw.loop == LTDescr.Loop.None) {
			return true;
		}
		if (tw.loops <= 0) {
			return false;
		}
		int legsPerRun = tw.loop == LTDescr.Loop.PingPong ? 2 : 1;
		return tw.legsDone >= tw.loops * legsPerRun;
	}

	static void Remove(LTDescr tw)
	{
		tw.removed = true;
		tweens.Remove(tw);
	}

	static void SetPaused(GameObject go, bool paused)
	{
		foreach (LTDescr tw in tweens) {
			if ((object)tw.gameObject == (object)go) {
				tw.paused = paused;
			}
		}
	}

	static GameObject OwnerOf(Component c)
	{
		return (object)c == null ? null : c.gameObject;
	}

	static bool IsAlive(UnityEngine.Object o)
	{
		return (object)o != null && (bool)o;
	}

	// Eased ratio for t in 0..1: exactly 0 at the start and exactly 1 at the end (0 for a shake).
	static float Ease(LeanTweenType type, float t)
	{
		if (type == LeanTweenType.easeShake) {
			if (t <= 0f || t >= 1f) {
				return 0f;
			}
			// Two swings each way, dying out.
			return MathF.Sin(t * MathF.PI * 4f) * (1f - t);
		}
		if (t <= 0f) {
			return 0f;
		}
		if (t >= 1f) {
			return 1f;
		}
		switch (type) {
		case LeanTweenType.easeOutQuad:
			return 1f - (1f - t) * (1f - t);
		case LeanTweenType.easeOutSine:
			return MathF.Sin(t * MathF.PI * 0.5f);
		case LeanTweenType.easeOutExpo:
			return 1f - MathF.Pow(2f, -10f * t);
		case LeanTweenType.easeOutElastic:
			return MathF.Pow(2f, -10f * t) * MathF.Sin((t * 10f - 0.75f) * (2f * MathF.PI / 3f)) + 1f;
		default:
			return t;
		}
	}

	// Unclamped (elastic overshoots), with exact ends so a finished tween sits on its target.
	static float Lerp(float a, float b, float e)
	{
		if (e == 0f) {
			return a;
		}
		if (e == 1f) {
			return b;
		}
		return a + (b - a) * e;
	}

	static Vector2 Lerp(Vector2 a, Vector2 b, float e)
	{
		return new Vector2(Lerp(a.x, b.x, e), Lerp(a.y, b.y, e));
	}

	static Vector3 Lerp(Vector3 a, Vector3 b, float e)
	{
		return new Vector3(Lerp(a.x, b.x, e), Lerp(a.y, b.y, e), Lerp(a.z, b.z, e));
	}

	static Color Lerp(Color a, Color b, float e)
	{
		return new Color(Lerp(a.r, b.r, e), Lerp(a.g, b.g, e), Lerp(a.b, b.b, e), Lerp(a.a, b.a, e));
	}
}
