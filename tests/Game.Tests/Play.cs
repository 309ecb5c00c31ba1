using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts a level of the example's scenes on a clean engine, as the program does.
static class Play
{
	static bool registered;
	static readonly (FieldInfo, object)[] statics = typeof(CarMain).Assembly.GetTypes()
		.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
		.Where(f => !f.IsLiteral && !f.IsInitOnly).Select(f => (f, f.GetValue(null))).ToArray();

	public static void Level(int level = 0, params (string key, object value)[] prefs)
	{
		Load(level, prefs);
		Host.Frame();
	}

	// A fresh start of the game, up to the level's first frame.
	public static void Load(int level = 0, params (string key, object value)[] prefs)
	{
		if (!registered) { Scenes.Register(); registered = true; }
		// The game's static fields as a fresh process has them; lists start empty.
		foreach (var (field, value) in statics)
			field.SetValue(null, value is System.Collections.IList && value.GetType().IsGenericType ? System.Activator.CreateInstance(value.GetType()) : value);
		Time.frameCount = 0;
		Time.time = 0;
		Debug.Echo = false;
		Debug.Lines.Clear();
		PlayerPrefs.DeleteAll();
		Input.Reset();
		Moga_Input.Reset();
		Application.platform = RuntimePlatform.WindowsPlayer;
		Time.timeScale = 1;
		foreach (var (key, value) in prefs)
			if (value is float f) PlayerPrefs.SetFloat(key, f); else PlayerPrefs.SetInt(key, (int)value);
		Host.LoadLevel(level);
	}

	public static T Find<T>(string name) where T : Component { return GameObject.Find(name).GetComponent<T>(); }
	public static CarMain Main { get { return Find<CarMain>("CarMain"); } }
	public static CarControl Car { get { return Main.getSelectedCar(); } }
	public static MissionControl Mission { get { return Find<MissionControl>("_Main"); } }
	public static CameraControl Camera { get { return Find<CameraControl>("_MainCamera"); } }
	public static CopCar Cop(string name) { return Find<CopCar>(name); }
	public static bool Shows(string text) { return GUI.Items.Any(i => i.text == text); }
	public static bool Logged(string text) { return Debug.Lines.Any(l => l.Contains(text)); }

	public static void Press(KeyCode key, int frames = 2) { Input.Press(key); Host.Frames(frames); }
	// Past the first second, while the spawned car is held.
	public static void PastStartup() { Host.Frames(65); }
}

// The engine only logs a script's exception and goes on: a test fails on it all the same.
public abstract class Played : System.IDisposable
{
	public void Dispose() { Assert.DoesNotContain(Debug.Lines, l => l.StartsWith("Error: ")); }
}
