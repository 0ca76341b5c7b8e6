// Stand-in for Unity's renderer, audio, particle and 2D physics components (UnityEngine: Camera,
// SpriteRenderer, TextMesh, AudioSource, AudioClip, ParticleSystem, Collider2D): plain state, no drawing or
// sound. Colliders give axis-aligned bounds, which Host uses for trigger contacts.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize = 5;
		public Color backgroundColor;

		/// <summary>The active camera on an object tagged MainCamera.</summary>
		public static Camera main { get { GameObject g = GameObject.FindGameObjectWithTag("MainCamera"); return g ? g.GetComponent<Camera>() : null; } }

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float unit = orthographicSize * 2 / Screen.height;
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width / 2f) * unit, c.y + (p.y - Screen.height / 2f) * unit, c.z + p.z);
		}
	}

	public class SpriteRenderer : Behaviour
	{
		public Color color = Color.white;
	}

	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
	}

	public class AudioClip : Object { }

	/// <summary>Plays nothing: it keeps its state, records what was played and logs when a sound starts, pauses or stops.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public bool loop;
		public bool isPlaying { get; private set; }
		public List<AudioClip> played = new List<AudioClip>();

		public void Play() { isPlaying = true; PlayOneShot(clip); }
		public void Pause() { Halt("paused"); }
		public void Stop() { Halt("stopped"); }
		public void PlayOneShot(AudioClip c) { played.Add(c); Debug.Log("[Audio] " + gameObject.name + (c ? ": " + c.name : "")); }
		void Halt(string how) { if (isPlaying) Debug.Log("[Audio] " + gameObject.name + ": " + how); isPlaying = false; }
		internal override void Cloned() { played = new List<AudioClip>(); isPlaying = false; }
	}

	/// <summary>Plays when its object is activated; it is alive for its duration after it plays.</summary>
	public class ParticleSystem : Component
	{
		public float duration = 1;
		float end = -1;
		public void Play() { end = Time.time + duration; }
		public void Stop() { end = -1; }
		public bool IsAlive() { return Time.time < end; }
	}

	public abstract class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 offset;
		protected abstract Vector2 Size { get; }
		public Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				Vector2 size = Size;
				return new Bounds(transform.position + Vector3.Scale(s, offset), new Vector3(size.x * Mathf.Abs(s.x), size.y * Mathf.Abs(s.y)));
			}
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1, 1);
		protected override Vector2 Size { get { return size; } }
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;
		protected override Vector2 Size { get { return new Vector2(radius * 2, radius * 2); } }
	}
}
