// Stand-in for the Unity engine's object model and runtime (UnityEngine: Object, GameObject, Component,
// MonoBehaviour, Transform, the lifecycle and the frame loop). Unity is not rebuilt: this plain stand-in only
// lets the game's scripts run. Host is the part a real engine does unseen: the example and tests call it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool destroyed;

		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
		public static bool operator ==(Object a, Object b) { bool la = a, lb = b; return la && lb ? ReferenceEquals(a, b) : la == lb; }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name; }

		public static T Instantiate<T>(T original) where T : Object { return (T)Host.Clone(original); }
		/// <summary>
		/// Destroy here takes effect at once, marking the object destroyed and calling OnDestroy
		/// during the call, unlike Unity, which defers destruction to the end of the current frame.
		/// </summary>
		public static void Destroy(Object o) { Host.Destroy(o); }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		public Transform transform;
		public string tag = "Untagged";
		bool active = true;

		public GameObject(string name = "GameObject", params Type[] types)
		{
			this.name = name;
			transform = Array.IndexOf(types, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
			transform.gameObject = this;
			components.Add(transform);
			Host.objects.Add(this);
			foreach (Type t in types)
				if (t != typeof(RectTransform)) AddComponent(t);
		}

		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		/// <summary>
		/// Activating an object in this stub only runs pending Awakes and plays particle systems;
		/// OnEnable and OnDisable are never sent, unlike Unity, which calls them when an object
		/// becomes active or inactive.
		/// </summary>
		public void SetActive(bool value)
		{
			if (active == value) return;
			active = value;
			if (value && activeInHierarchy) Host.Activate(this);
		}

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			Host.Added(c);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
		public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>() { return Host.Tree(this).SelectMany(g => g.components.OfType<T>()).ToArray(); }

		public void SendMessage(string method) { foreach (Component c in components.ToArray()) Host.Call(c, method); }
		public void SendMessage(string method, object value) { foreach (Component c in components.ToArray()) Host.Call(c, method, value); }

		public static GameObject FindGameObjectWithTag(string tag) { return Host.objects.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy); }
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public string tag { get { return gameObject.tag; } }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
		internal bool awoken, started;
		/// <summary>Called on a fresh copy made by Instantiate, to drop state that must not be shared.</summary>
		internal virtual void Cloned() { }
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		public void Invoke(string methodName, float time) { Host.invokes.Add(new Host.Pending { target = this, method = methodName, time = Time.time + time }); }
	}

	public class Transform : Component, IEnumerable
	{
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition { get; set; }
		public Vector3 localScale { get; set; } = Vector3.one;
		public Vector3 eulerAngles { get; set; }

		public Vector3 lossyScale { get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); } }
		public Vector3 position
		{
			// World position here is scaled by the parents but ignores eulerAngles, unlike Unity,
			// where a parent's rotation also turns the child's offset.
			get { return parentTransform == null ? localPosition : parentTransform.position + Vector3.Scale(parentTransform.lossyScale, localPosition); }
			set
			{
				if (parentTransform == null) { localPosition = value; return; }
				Vector3 s = parentTransform.lossyScale, d = value - parentTransform.position;
				localPosition = new Vector3(d.x / s.x, d.y / s.y, d.z / s.z);
			}
		}
		/// <summary>Setting the parent keeps the world position, as in Unity.</summary>
		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				Vector3 p = position;
				if (parentTransform != null) parentTransform.children.Remove(this);
				parentTransform = value;
				if (value != null) value.children.Add(this);
				position = p;
				if (gameObject.activeInHierarchy) Host.Activate(gameObject);
			}
		}
		/// <summary>
		/// Rotate only adds to the Euler angles, unlike Unity, which composes the rotation as a
		/// quaternion about the local axes.
		/// </summary>
		public void Rotate(Vector3 eulers) { eulerAngles += eulers; }
		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
	}

	public class RectTransform : Transform
	{
		public Vector2 anchoredPosition;
		public Vector2 sizeDelta;
	}

	/// <summary>
	/// The engine's own work: scene loading, the frame step, Invoke, SendMessage, Instantiate and Destroy,
	/// trigger contacts, keys and clicks.
	/// </summary>
	public static class Host
	{
		internal class Pending { public MonoBehaviour target; public string method; public float time; }

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Pending> invokes = new List<Pending>();
		static readonly List<Action> nextFrame = new List<Action>();
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
		internal static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();
		static List<Component> loading;
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

		/// <summary>Every live object, prefabs included.</summary>
		public static IEnumerable<GameObject> Objects { get { return objects.ToList(); } }

		/// <summary>Builds a scene as Unity loads one: the Awakes of the objects made by build run once it is built.</summary>
		public static void Load(Action build)
		{
			loading = new List<Component>();
			build();
			List<Component> added = loading;
			loading = null;
			foreach (Component c in added)
				if (c.gameObject.activeInHierarchy) Awake(c);
		}

		/// <summary>Destroys every object and forgets all pending work, for a new scene.</summary>
		public static void Reset()
		{
			foreach (GameObject g in objects.ToList()) if (g.transform.parent == null) Destroy(g);
			objects.Clear();
			invokes.Clear();
			nextFrame.Clear();
			keys.Clear();
			contacts.Clear();
			Time.Reset();
			Application.Reset();
			LeanTween.Reset();
			EasyTouch.Reset();
			ServiceStubs.Reset();
		}

		/// <summary>Runs action at the start of the next frame step.</summary>
		public static void NextFrame(Action action) { nextFrame.Add(action); }

		/// <summary>Holds a key down for the next frame step.</summary>
		public static void PressKey(KeyCode key) { keys.Add(key); }

		/// <summary>Clicks a button or toggle the way a finger would: only when it is shown, enabled and interactable.</summary>
		public static bool Click(UI.Selectable s)
		{
			if (!s || !s.enabled || !s.interactable || !s.gameObject.activeInHierarchy) return false;
			if (s is UI.Toggle t) t.isOn = !t.isOn;
			else ((UI.Button)s).onClick.Invoke();
			return true;
		}

		/// <summary>Runs frames of dt seconds for the given time.</summary>
		public static void Wait(float seconds, float dt = 1f / 60)
		{
			for (int i = (int)Math.Round(seconds / dt); i > 0; i--) Step(dt);
		}

		/// <summary>One frame: touches, Start, Update, LateUpdate, due Invokes, tweens, then 2D triggers.</summary>
		public static void Step(float dt)
		{
			Time.deltaTime = dt * Time.timeScale;
			Time.time += Time.deltaTime;
			keysDown = new HashSet<KeyCode>(keys);
			keys.Clear();
			foreach (Action a in nextFrame.ToList()) { nextFrame.Remove(a); a(); }
			EasyTouch.Step();
			List<Behaviour> live = objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Behaviour>().ToList();
			foreach (Behaviour b in live)
				if (b.enabled && b.awoken && !b.started && b.gameObject.activeInHierarchy) { b.started = true; Call(b, "Start"); }
			foreach (Behaviour b in live)
				if (b.enabled && b.started && b.gameObject.activeInHierarchy) Call(b, "Update");
			foreach (Behaviour b in live)
				if (b.enabled && b.started && b.gameObject.activeInHierarchy) Call(b, "LateUpdate");
			foreach (Pending p in invokes.Where(p => p.time <= Time.time).ToList())
			{
				invokes.Remove(p);
				if (p.target) Call(p.target, p.method);
			}
			LeanTween.Step(Time.deltaTime);
			Triggers();
			keysDown.Clear();
		}

		static void Triggers()
		{
			List<Collider2D> all = objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Collider2D>().Where(c => c.enabled).ToList();
			var now = new HashSet<(Collider2D, Collider2D)>();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
				{
					Collider2D a = all[i], b = all[j];
					// A contact is any overlap of bounds between two enabled colliders on
					// different roots where either one is a trigger, and no Rigidbody2D is needed,
					// unlike Unity, which sends trigger messages only when one side has a
					// Rigidbody2D.
					if ((a.isTrigger || b.isTrigger) && Root(a) != Root(b) && a.bounds.Intersects(b.bounds)) now.Add((a, b));
				}
			// Exits first, then each contact is in its trigger this frame: entering ones get Enter, then all Stay.
			foreach (var p in contacts) if (!now.Contains(p)) Contact(p, "OnTriggerExit2D");
			foreach (var p in now)
			{
				if (!contacts.Contains(p)) Contact(p, "OnTriggerEnter2D");
				Contact(p, "OnTriggerStay2D");
			}
			contacts = now;
		}

		static Transform Root(Component c)
		{
			Transform t = c.transform;
			while (t.parent != null) t = t.parent;
			return t;
		}

		static void Contact((Collider2D a, Collider2D b) p, string message)
		{
			if (p.a && p.a.gameObject.activeInHierarchy) p.a.gameObject.SendMessage(message, p.b);
			if (p.b && p.b.gameObject.activeInHierarchy) p.b.gameObject.SendMessage(message, p.a);
		}

		internal static IEnumerable<GameObject> Tree(GameObject g)
		{
			yield return g;
			foreach (Transform t in g.transform.children.ToList())
				foreach (GameObject c in Tree(t.gameObject)) yield return c;
		}

		internal static void Added(Component c)
		{
			if (loading != null) loading.Add(c);
			else if (c.gameObject.activeInHierarchy) Awake(c);
		}

		/// <summary>An object that became active: Awake for components that never ran it, particle systems play.</summary>
		internal static void Activate(GameObject g)
		{
			if (loading != null) return;
			foreach (GameObject o in Tree(g).Where(o => o.activeInHierarchy).ToList())
				foreach (Component c in o.components.ToList())
				{
					if (!c.awoken) Awake(c);
					if (c is ParticleSystem ps) ps.Play();
				}
		}

		static void Awake(Component c)
		{
			if (c.awoken) return;
			c.awoken = true;
			Call(c, "Awake");
		}

		internal static Object Clone(Object original)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>();
			List<Component> made = new List<Component>();
			GameObject copy = CloneTree(source, null, map, made);
			foreach (Component c in made)
				for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						object v = f.GetValue(c);
						if (v is Object o && map.TryGetValue(o, out Object m)) f.SetValue(c, m);
					}
			if (copy.activeInHierarchy) Activate(copy);
			return original is GameObject ? copy : map[original];
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map, List<Component> made)
		{
			GameObject copy = new GameObject(source.name + "(Clone)", source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
			copy.tag = source.tag;
			copy.SetActive(source.activeSelf);
			map[source] = copy;
			map[source.transform] = copy.transform;
			Transform tr = copy.transform;
			tr.localPosition = source.transform.localPosition;
			tr.localScale = source.transform.localScale;
			tr.eulerAngles = source.transform.eulerAngles;
			if (tr is RectTransform r) { r.anchoredPosition = ((RectTransform)source.transform).anchoredPosition; r.sizeDelta = ((RectTransform)source.transform).sizeDelta; }
			if (parent != null) { tr.parent = parent; tr.localPosition = source.transform.localPosition; }
			foreach (Component c in source.components)
			{
				if (c is Transform) continue;
				// MemberwiseClone shares every reference field with the source, lists and arrays
				// included, unlike Unity's Instantiate, which gives the copy its own serialized
				// arrays and lists; Cloned is where a component splits such state.
				Component n = (Component)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, null);
				n.gameObject = copy;
				n.awoken = n.started = false;
				n.Cloned();
				copy.components.Add(n);
				map[c] = n;
				made.Add(n);
			}
			foreach (Transform child in source.transform.children.ToList())
				CloneTree(child.gameObject, tr, map, made);
			return copy;
		}

		internal static void Destroy(Object o)
		{
			if (!o) return;
			if (o is Component c)
			{
				c.destroyed = true;
				c.gameObject.components.Remove(c);
				if (c.awoken) Call(c, "OnDestroy", null, true);
				return;
			}
			GameObject g = (GameObject)o;
			foreach (GameObject d in Tree(g).ToList())
			{
				d.destroyed = true;
				foreach (Component k in d.components)
				{
					k.destroyed = true;
					if (k.awoken) Call(k, "OnDestroy", null, true);
				}
				objects.Remove(d);
			}
			if (g.transform.parent != null) g.transform.parent.children.Remove(g.transform);
			invokes.RemoveAll(p => !p.target);
		}

		/// <summary>Calls a method by name, private ones too, as SendMessage and Invoke do; an exception is logged as Unity does.</summary>
		internal static void Call(Component c, string name, object arg = null, bool evenDestroyed = false)
		{
			int n = arg == null ? 0 : 1;
			var key = (c.GetType(), name, n);
			if (!methods.TryGetValue(key, out MethodInfo m))
			{
				for (Type t = c.GetType(); m == null && t != null; t = t.BaseType)
					m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == n);
				methods[key] = m;
			}
			// A missing method is skipped silently here, unlike Unity's SendMessage, which by
			// default logs an error when nothing receives the message.
			if (m == null || (!evenDestroyed && c.destroyed)) return;
			try { m.Invoke(c, arg == null ? null : new[] { arg }); }
			catch (TargetInvocationException e) { Console.Error.WriteLine("Exception in " + c.GetType().Name + "." + name + ": " + e.InnerException); }
		}
	}
}
