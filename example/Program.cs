// The start: does the engine's part for the game's scripts. Builds level 0, then reads commands
// from standard input, one a line (see README), runs frames and shows what the screen shows.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Program
{
	/// <summary>
	/// Numbers are parsed with the invariant culture, so "0.5" means one half on any machine. "0,5"
	/// throws a FormatException, which Main prints.
	/// </summary>
	static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	public static void Main()
	{
		// Both the default for new threads and the current thread are set, so ToString("0.00") in
		// Show and any number formatting in the game's scripts write a dot.
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Debug.Echo = false;
		// Levels and prefabs must be registered before LoadLevel(0) asks for level 0. One frame
		// then runs before the first command is read.
		Scenes.Register();
		Host.LoadLevel(0);
		Host.Frame();
		Console.WriteLine("Level 0 started. Type help for the commands.");
		string line;
		while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
		{
			// RemoveEmptyEntries drops the empty words that runs of spaces would make. Any
			// exception a command throws is printed, and the next line is read; examples are a
			// missing argument, a number that will not parse, or an object that is not there.
			try { Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries)); }
			catch (Exception e) { Console.WriteLine("error: " + e.Message); }
		}
	}

	static void Run(string[] a)
	{
		if (a.Length == 0) return;
		// This lookup runs for every command with a second word, even where that word is a number
		// or a key name. Commands that do not use target ignore the result.
		GameObject target = a.Length > 1 ? GameObject.Find(a[1]) : null;
		switch (a[0])
		{
			// A value containing a dot is stored as a float, any other as an int. So pref Speed 3
			// stores int 3, and pref Speed 3.0 stores float 3.
			case "pref": if (a[2].Contains('.')) PlayerPrefs.SetFloat(a[1], F(a[2])); else PlayerPrefs.SetInt(a[1], int.Parse(a[2])); break;
			case "level": Host.LoadLevel(int.Parse(a[1])); break;
			case "press": Input.Press(Key(a[1])); break;
			case "hold": Input.Hold(Key(a[1])); break;
			case "release": Input.Release(Key(a[1])); break;
			case "axis": Input.SetAxis(a[1], F(a[2])); break;
			case "tilt": Input.acceleration = new Vector3(F(a[1]), 0, 0); break;
			// The offsets count only when both are given; with just one, the finger goes to the
			// widget's centre. Each touch adds a finger until untouch lifts them all.
			case "touch": Scenes.Touch(a[1], a.Length > 3 ? F(a[2]) : 0, a.Length > 3 ? F(a[3]) : 0); break;
			case "untouch": Input.touches = new Touch[0]; break;
			case "platform": Application.platform = a[1] == "android" ? RuntimePlatform.Android : RuntimePlatform.WindowsPlayer; break;
			case "moga": Moga(a); break;
			case "place":
				target.transform.position = new Vector3(F(a[2]), F(a[3]), F(a[4]));
				// Yaw and roll are optional, and pitch is always 0. For example, place OBJ 0 0 0
				// 90 faces the object along +x.
				if (a.Length > 5) target.transform.rotation = Quaternion.Euler(0, F(a[5]), a.Length > 6 ? F(a[6]) : 0);
				break;
			case "push": target.rigidbody.velocity = new Vector3(F(a[2]), F(a[3]), F(a[4])); break;
			// The relative velocity points along z, at 5 m/s unless a speed is given. The trigger
			// command passes zero velocity and the true flag instead.
			case "contact": Host.Contact(target, GameObject.Find(a[2]), new Vector3(0, 0, a.Length > 3 ? F(a[3]) : 5)); break;
			case "trigger": Host.Contact(target, GameObject.Find(a[2]), Vector3.zero, true); break;
			case "frames": Host.Frames(int.Parse(a[1])); break;
			case "show": Show(); break;
			case "enemy": target.GetComponent<CopCar>().EnemyMode = int.Parse(a[2]); break;
			case "mode": target.GetComponent<CopCar>().Mode = int.Parse(a[2]); break;
			case "damage": CopCar.AddDamage(a[1], F(a[2])); break;
			case "wanted": CopCar.SetWantedLevel(int.Parse(a[1])); break;
			case "terminate": CopCar.Terminate(); break;
			case "cubic": Console.WriteLine(new Cubic(F(a[1]), F(a[2]), F(a[3]), F(a[4])).eval(F(a[5]))); break;
			case "finalize": Finalize(int.Parse(a[1])); break;
			case "flatten": Flatten(F(a[1])); break;
			default:
				Console.WriteLine("commands: pref KEY VALUE | level N | press/hold/release KEY | axis NAME V | tilt X | touch WIDGET [DX DY] | untouch");
				Console.WriteLine("  platform android|desktop | moga connect|disconnect|press|hold|release BUTTON|axis NAME V");
				Console.WriteLine("  place OBJ X Y Z [YAW [ROLL]] | push OBJ VX VY VZ | contact A B [SPEED] | trigger A B | frames N | show | quit");
				Console.WriteLine("  enemy COP MODE | mode COP N | damage COP VALUE | wanted N | terminate | cubic A B C D U | finalize MATERIAL | flatten HEIGHT");
				break;
		}
	}

	// Keys take the engine's names only (Alpha1, not 1, which Enum.Parse would read as the key with that index).
	static KeyCode Key(string name)
	{
		// Checking the names first rejects numbers and comma lists such as "A, B", which
		// Enum.Parse alone would turn into a key value.
		if (!Enum.GetNames<KeyCode>().Contains(name)) throw new ArgumentException("no key named " + name + " (keys take the engine's names: Alpha1, Return, LeftShift...)");
		return Enum.Parse<KeyCode>(name);
	}

	static void Moga(string[] a)
	{
		if (a[1] == "connect" || a[1] == "disconnect") { Moga_ControllerManager.Connected = a[1] == "connect"; return; }
		if (a[1] == "axis") { Moga_Input.SetAxis(a[2], F(a[3])); return; }
		Moga_ControllerManager manager = GameObject.Find("_MogaManager").GetComponent<Moga_ControllerManager>();
		// The button is read by reflection from the manager field named p1Button plus the third
		// word, so moga press A reads p1ButtonA. An unknown name gives no field, and the command
		// ends in an error.
		KeyCode key = (KeyCode)typeof(Moga_ControllerManager).GetField("p1Button" + a[2]).GetValue(manager);
		if (a[1] == "press") Moga_Input.Press(key);
		else if (a[1] == "hold") Moga_Input.Hold(key);
		else Moga_Input.Release(key);
	}

	// One road triangle of a material baked into its own mesh object under _Scene.
	static void Finalize(int material)
	{
		MaterialBufferx buffer = new MaterialBufferx(material, 1, 0, "Materials/1014) Road");
		buffer.vectorlist.AddRange(new[] { new Vector3(0, 0, 0), new Vector3(0, 0, 10), new Vector3(10, 0, 10) });
		buffer.uvlist.AddRange(new[] { new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1) });
		GameObject scene = GameObject.Find("_Scene");
		// Children are counted before baking, so whatever Finalize adds sits at indexes from
		// before onward. Each such child is listed with its components' type names.
		int before = scene.transform.childCount;
		buffer.Finalize(scene, Vector3.zero);
		if (scene.transform.childCount == before) Console.WriteLine("nothing built for material " + material);
		for (int i = before; i < scene.transform.childCount; i++)
		{
			GameObject built = scene.transform.GetChild(i).gameObject;
			Console.WriteLine(built.name + ": " + string.Join(", ", built.GetComponentsInChildren<Component>().Select(c => c.GetType().Name)));
		}
	}

	// A road triangle at the given height over a 32 m terrain of height 0.5 (of 600 m): the rows of the heightmap.
	static void Flatten(float height)
	{
		Terrain terrain = new GameObject("Terrain").AddComponent<Terrain>();
		float[,] heights = new float[33, 33];
		// Every sample starts at 0.5, half of the terrain's 600 m height, so values that Flatten
		// changes stand out from 0.50.
		for (int z = 0; z < 33; z++) for (int x = 0; x < 33; x++) heights[z, x] = 0.5f;
		// The PolySimple is built with zero corners only to reach Flatten, which gets the triangle
		// (2,2), (12,2), (2,12) in metres. On the 32 m, 33-sample terrain one sample is 1 m, so
		// the triangle spans samples 2 to 12.
		new PolySimple(0, Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero, Vector2.zero, Vector2.zero, Vector2.zero, Vector2.zero, 0, 0, 0, 0, 0)
			.Flatten(new Vector3(2, height, 2), new Vector3(12, height, 2), new Vector3(2, height, 12), terrain, heights);
		UnityEngine.Object.Destroy(terrain.gameObject);
		// The first 15 rows and columns cover the triangle with a margin. Rows print from z 14
		// down, so larger z is at the top.
		for (int z = 14; z >= 0; z--)
			Console.WriteLine(string.Join(" ", Enumerable.Range(0, 15).Select(x => heights[z, x].ToString("0.00"))));
	}

	static void Show()
	{
		Console.WriteLine("== screen");
		foreach (GUIItem item in GUI.Items) Console.WriteLine("  " + item);
		// A widget is listed only if it is active and has an enabled GUITexture with a texture.
		foreach (GameObject g in Host.Objects.Where(g => g.activeInHierarchy && g.guiTexture && g.guiTexture.enabled && g.guiTexture.texture))
			Console.WriteLine("  widget " + g.name + " " + g.guiTexture.GetScreenRect() + " " + g.guiTexture.texture.name);
		Console.WriteLine("== log");
		// These are the last eight log lines; Math.Max keeps the skip at 0 when there are fewer.
		foreach (string l in Debug.Lines.Skip(Math.Max(0, Debug.Lines.Count - 8))) Console.WriteLine("  " + l);
		// Show needs CarMain, its selected car, and that car's CarSettings and CarDamage. If any
		// is missing, the command ends in an error that Main prints.
		CarMain carMain = GameObject.Find("CarMain").GetComponent<CarMain>();
		CarControl car = carMain.getSelectedCar();
		CarSettings settings = car.GetComponent<CarSettings>();
		Console.WriteLine("== car " + car.name + " at " + car.transform.position + " speed " + car.rigidbody.velocity.magnitude.ToString("0.0")
			+ " steer " + car.steerInput.ToString("0.00") + " motor " + car.motorInput.ToString("0.00") + " brake " + car.brakeInput.ToString("0.00")
			+ " handbrake " + car.handbrakeInput.ToString("0.00") + " gearInput " + car.gearInput + " gear " + car.getGear()
			+ " abs " + settings.abs + " tc " + settings.tc + " esp " + settings.esp + " axle " + settings.tractionAxle + " suspension " + settings.stabilizerMode
			+ " externalInput " + settings.externalInput + " cannon " + car.RotX.ToString("0") + "/" + car.RotY.ToString("0")
			+ " damage " + car.GetComponent<CarDamage>().damage.ToString("0") + " siren " + (car.GetComponent<CopCar>() && car.GetComponent<CopCar>().Sirene.activeSelf));
		// The bool conversion skips objects without a MissionControl; if there are none, First
		// throws.
		MissionControl mission = Host.Objects.Select(g => g.GetComponent<MissionControl>()).First(m => m);
		Console.WriteLine("== mission status " + mission.MissionStatus + " menu " + mission.MenuIndex + " wanted " + CopCar.WantedLevel + " trigger count " + CarMain.IsInTrigger);
		CameraControl view = GameObject.Find("_MainCamera").GetComponent<CameraControl>();
		Console.WriteLine("== camera view " + view.m_currCamera + " fire view " + view.m_currFireCamera + " map " + view.MapView.activeSelf + " mirrors " + view.MirrorView.activeSelf
			+ " far clip " + view.camera.farClipPlane.ToString("0") + " fog " + RenderSettings.fog + " time scale " + Time.timeScale + " at " + view.transform.position);
		// Only cars with IsPlayer 0 are listed, which leaves out the player's car.
		foreach (CopCar cop in CopCar.Cars.Where(c => c.IsPlayer == 0))
			Console.WriteLine("== cop " + cop.name + " mode " + cop.Mode + " enemy " + cop.EnemyMode + " siren " + cop.Sirene.activeSelf + " health " + cop.Health.ToString("0") + " at " + cop.transform.position
				+ " FL motor " + cop.FL.motorTorque.ToString("0") + " brake " + cop.FL.brakeTorque.ToString("0") + " steer " + cop.FL.steerAngle.ToString("0"));
		WorldGenerator world = GameObject.Find("_Scene").GetComponent<WorldGenerator>();
		Console.WriteLine("== world cells built " + world.Status.Cast<int>().Count(s => s == 1) + ", objects under _Scene " + world.transform.childCount
			+ ", water balls " + Host.Objects.Count(g => g.name == "WaterBall(Clone)"));
	}
}
