using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from nothing: an empty engine scene, no listeners on GameController's static events,
/// no GameData or pool instance, and empty PlayerPrefs in a folder of its own. The helpers play the game the
/// way the example does: through the scene it builds, a finger, clicks and keys.
/// </summary>
public abstract class Fresh : IDisposable
{
	protected Fresh()
	{
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests");
		PlayerPrefs.DeleteAll();
		Forget();
	}

	public void Dispose() { Forget(); }

	/// <summary>What a restart of the program forgets: everything but PlayerPrefs.</summary>
	static void Forget()
	{
		Host.Reset();
		foreach (FieldInfo f in typeof(GameController).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
			if (typeof(Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(null, null);
		typeof(GameData).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		typeof(ObjectPoolManager).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
	}

	protected static GameData Data { get { return GameData.Instance; } }

	/// <summary>Starts the game and waits until the home screen is in and the ball is ready.</summary>
	protected static void Start() { Scene.Build(); Host.Wait(1); }

	/// <summary>Quits and starts again: only PlayerPrefs are kept.</summary>
	protected static void Restart() { Forget(); Start(); }

	protected static GameObject Ball { get { return GameObject.FindGameObjectWithTag("Player"); } }

	protected static T Find<T>() where T : Component { return Host.Objects.Select(g => g.GetComponent<T>()).First(c => c != null); }

	/// <summary>The UI object of that field name ("field" or "Panel.field"), as the example finds it.</summary>
	protected static T UI<T>(string name) where T : Component { return Scene.Find<T>(name); }

	protected static bool Click(string name) { bool clicked = Host.Click(Scene.Find<UnityEngine.UI.Selectable>(name)); Host.Step(1f / 60); return clicked; }

	protected static void Back() { Host.PressKey(KeyCode.Escape); Host.Step(1f / 60); }

	protected static string Screen { get { return Scene.Screen(); } }

	/// <summary>A finger on the ball at its start; the first touch starts the run.</summary>
	protected static void Touch() { Scene.Press(360, 480); }

	/// <summary>The held finger slides to screen x over a fifth of a second, and the ball follows it.</summary>
	protected static void Steer(float x) { Scene.Glide(x, 480); }

	/// <summary>Ends a held run by steering off the line.</summary>
	protected static void Fall() { Steer(650); Host.Wait(0.2f); }

	/// <summary>A private field of the game's code.</summary>
	protected static T Field<T>(object o, string name)
	{
		return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
	}

	/// <summary>Makes the saved bonus expire now, so the next home screen makes a new one.</summary>
	protected static void ExpireBonus() { PlayerPrefs.SetString("bonus_end_time", DateTime.Now.AddSeconds(-1).ToString()); }
}
