using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from nothing: an empty engine scene, no listeners on GameController's static events,
/// no GameData or pool instance, and empty PlayerPrefs in a folder of its own.
/// </summary>
public abstract class Fresh : IDisposable
{
	protected Fresh()
	{
		Host.Reset();
		foreach (FieldInfo f in typeof(GameController).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
			if (typeof(Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(null, null);
		typeof(GameData).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		typeof(ObjectPoolManager).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic)?.SetValue(null, null);
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests");
		PlayerPrefs.DeleteAll();
	}

	public void Dispose() { Host.Reset(); }

	protected static GameData Data { get { return GameData.Instance; } }
}
