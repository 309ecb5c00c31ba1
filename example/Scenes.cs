// The host's part: the two levels and the prefabs, built in code as the scenes and assets that
// the engine would load (no engine scene files are written).
using System.Collections.Generic;
using UnityEngine;

public static class Scenes
{
	public static readonly string[] Vehicles = { "Ambulance1", "Ambulance2", "AudiA6", "Chrysler", "BusMercedes", "SportCoupe", "PlayerCop", "BMW", "ChryslerBiturbo", "Dodge" };

	public static void Register()
	{
		// Each level is registered as a builder that creates its objects on load. Level 0 is the
		// drive level and level 1 the fire level.
		Host.RegisterLevel(0, () => Level(false));
		Host.RegisterLevel(1, () => Level(true));
		foreach (string name in Vehicles)
			Host.RegisterAsset("Prefabs/" + name, () => Vehicle(name, name == "PlayerCop", true).gameObject);
		Host.RegisterAsset("Effects/WaterBall", () => { GameObject ball = new GameObject("WaterBall"); ball.AddComponent<Rigidbody>(); return ball; });
	}

	static GameObject Part(GameObject parent, string name, float x, float y, float z)
	{
		// Every part gets a MeshRenderer, so Lamp and any code that reaches a part's renderer will
		// find one.
		GameObject part = new GameObject(name);
		part.AddComponent<MeshRenderer>();
		part.transform.parent = parent.transform;
		// The position is set after parenting, so it counts from the parent: a part at (0, 1, 0)
		// sits 1 m above its car.
		part.transform.localPosition = new Vector3(x, y, z);
		return part;
	}

	static GameObject Lamp(GameObject parent, string name, float x, float y, float z)
	{
		GameObject lamp = Part(parent, name, x, y, z);
		lamp.renderer.enabled = false;
		return lamp;
	}

	static void Lights(CopCar cop)
	{
		GameObject car = cop.gameObject;
		cop.StopLightRL = Lamp(car, "StopLightRL", -0.7f, 0.8f, -2.2f);
		cop.StopLightRR = Lamp(car, "StopLightRR", 0.7f, 0.8f, -2.2f);
		cop.RotationLight1 = Lamp(car, "RotationLight1", -0.4f, 1.6f, 0);
		cop.RotationLight2 = Lamp(car, "RotationLight2", 0.4f, 1.6f, 0);
		cop.FrontLight1 = Lamp(car, "FrontLight1", -0.7f, 0.8f, 2.2f);
		cop.FrontLight2 = Lamp(car, "FrontLight2", 0.7f, 0.8f, 2.2f);
		cop.Sirene = Part(car, "Sirene", 0, 1.6f, 0);
		cop.sirenesound = cop.Sirene.AddComponent<AudioSource>();
		// The siren starts inactive; Show reports its activeSelf as the siren state.
		cop.Sirene.SetActive(false);
	}

	static CarControl Vehicle(string name, bool police, bool player)
	{
		GameObject car = new GameObject(name);
		car.AddComponent<Rigidbody>();
		CarControl control = car.AddComponent<CarControl>();
		car.AddComponent<CarSettings>();
		CarCameras cameras = car.AddComponent<CarCameras>();
		cameras.CameraLookAtPoint = Part(car, "LookAtPoint", 0, 1, 0).transform;
		// View 0 of CameraControl puts the camera at these points, starting with the driver's.
		cameras.FixedCameras = new[] { Part(car, "DriverCamera", -0.4f, 1.2f, 0.2f).transform, Part(car, "HoodCamera", 0, 1.1f, 1.8f).transform };
		car.AddComponent<CarSound>();
		// Damage starts disabled, so collisions add nothing until the component is enabled.
		car.AddComponent<CarDamage>().enabled = false;
		car.AddComponent<BrakeLights>();
		Lamp(car, "LightBack", -0.7f, 0.8f, -2.3f);
		Lamp(car, "LightBack", 0.7f, 0.8f, -2.3f);
		// Only player vehicles get a CopCar, so the fire level's truck and second car have none.
		if (player)
		{
			CopCar cop = car.AddComponent<CopCar>();
			cop.IsPlayer = 1;
			cop.IsPolice = police ? 1 : 0;
			Lights(cop);
		}
		return control;
	}

	static void Cop(string name, Vector3 position, float yaw, int index)
	{
		GameObject car = new GameObject(name);
		car.AddComponent<Rigidbody>();
		CopCar cop = car.AddComponent<CopCar>();
		cop.VehicleIndex = index;
		WheelCollider[] wheels = new WheelCollider[4];
		string[] names = { "FL", "FR", "RL", "RR" };
		for (int i = 0; i < 4; i++)
		{
			// Even indexes lie on the left at x -0.8, and the first two are in front at z 1.4. So
			// FL is at (-0.8, 0.3, 1.4) and RR at (0.8, 0.3, -1.4); the field assignments below
			// follow this order.
			GameObject wheel = Part(car, names[i], i % 2 == 0 ? -0.8f : 0.8f, 0.3f, i < 2 ? 1.4f : -1.4f);
			wheels[i] = wheel.AddComponent<WheelCollider>();
			cop.Wheels.Add(wheel);
		}
		cop.FL = wheels[0]; cop.FR = wheels[1]; cop.RL = wheels[2]; cop.RR = wheels[3];
		Lights(cop);
		// The car is placed after its parts, which move with it because their positions are local.
		car.transform.position = position;
		car.transform.rotation = Quaternion.Euler(0, yaw, 0);
	}

	static GameObject At(string name, float x, float y, float z)
	{
		GameObject g = new GameObject(name);
		g.transform.position = new Vector3(x, y, z);
		return g;
	}

	static GameObject View(string name)
	{
		GameObject view = new GameObject(name);
		view.AddComponent<Camera>();
		// Map and mirror cameras start inactive until CameraControl's toggles turn them on.
		view.SetActive(false);
		return view;
	}

	// Level 0 starts the saved vehicle at _StartLocation; level 1 is a fire level with its own cars.
	static void Level(bool fire)
	{
		// Program and the scripts find _MainCamera, _Scene, CarMain, _MogaManager and others by
		// name, so these names must stay as they are.
		GameObject camera = new GameObject("_MainCamera");
		camera.AddComponent<Camera>();
		CameraControl cameraControl = camera.AddComponent<CameraControl>();
		camera.AddComponent<CamSmoothFollow>();
		cameraControl.MapView = View("_MapCamera");
		cameraControl.MirrorView = View("_MirrorCamera");

		new GameObject("_Main").AddComponent<MissionControl>();
		RoadManager road = new GameObject("_Roads").AddComponent<RoadManager>();
		// This builds 60 segments of 10 m along +z at x 100, from z 0 to 600, each ending where
		// the next starts.
		for (int i = 0; i < 60; i++)
		{
			road.SortedCenterFrom.Add(new Vector3(100, 0, 10 * i));
			road.SortedCenterTo.Add(new Vector3(100, 0, 10 * i + 10));
		}
		new GameObject("_Scene").AddComponent<WorldGenerator>();
		new GameObject("Skidmarks");
		// Only level 0 has a start location.
		if (!fire) At("_StartLocation", 100, 0.5f, 100);
		new GameObject("_TouchPadCamera").AddComponent<JoystickCamera>();
		GameObject moga = new GameObject("_MogaManager");
		moga.AddComponent<Moga_ControllerManager>();
		moga.AddComponent<Moga_Input>();
		Light sun = new GameObject("MainLight").AddComponent<Light>();
		sun.shadows = LightShadows.Soft;

		GameObject hook = At("Hook", 100, 6, 130);
		GameObject box = At("Box", 100, 4, 130);
		box.AddComponent<BoxCollider>();
		// The box hangs as a child of the hook, 2 m below it, and its Rigidbody becomes CarMain's
		// payload.
		box.transform.parent = hook.transform;
		Rigidbody payload = box.AddComponent<Rigidbody>();
		box.AddComponent<WorldTouch>();

		CarMain carMain = new GameObject("CarMain").AddComponent<CarMain>();
		carMain.BigTextStyle = new GUIStyle();
		carMain.TextStyle = new GUIStyle();
		carMain.BoxStyle = new GUIStyle();
		carMain.MainLight = sun;
		carMain.MainCamera = cameraControl;
		carMain.Payload = payload;
		carMain.PreferedVehicle = 1;
		carMain.gameObject.AddComponent<CarTelemetry>();

		// Both cops face yaw 180, toward -z and the start at z 100. The roadblock lies between
		// them at z 320.
		Cop("Cop1", new Vector3(104, 0.5f, 250), 180, 0);
		Cop("Cop2", new Vector3(96, 0.5f, 400), 180, 1);
		At("RoadBlock1", 106, 0.5f, 320).AddComponent<RoadBlockLocation>();

		if (fire)
		{
			CarControl truck = Vehicle("FireTruck", false, false);
			truck.transform.position = new Vector3(100, 0.5f, 100);
			truck.fireGun = 1;
			truck.FiregunSide = Part(truck.gameObject, "FiregunSide", 0, 2.5f, 0);
			// FiregunSide, FiregunUp and FiregunHead form a chain, each a child of the one before,
			// so turning one turns those after it.
			truck.FiregunUp = Part(truck.FiregunSide, "FiregunUp", 0, 0.3f, 0);
			truck.FiregunHead = Part(truck.FiregunUp, "FiregunHead", 0, 0, 3);
			Part(truck.gameObject, "FireCamPos1", 8, 5, 8);
			Part(truck.gameObject, "FireCamPos2", 0, 8, 1);
			Part(truck.gameObject, "FireCamPos3", 10, 2, 0);
			Part(truck.gameObject, "FireCamTarget1", 0, 2, 4);
			CarControl car = Vehicle("Car2", false, false);
			car.transform.position = new Vector3(96, 0.5f, 90);
			// Cars is set only in the fire level.
			carMain.Cars = new[] { truck, car };
			carMain.IsFireVehicle = 1;
			At("FireC", 110, 0, 150);
		}
	}

	// A finger on the touch widget of that name, at (dx, dy) from its centre, in -1..1.
	public static void Touch(string name, float dx, float dy)
	{
		Rect r = GameObject.Find(name).guiTexture.GetScreenRect();
		List<Touch> touches = new List<Touch>(Input.touches);
		// The finger lands at the centre plus dx and dy times half the size. For a rect at x 10
		// that is 101 wide, the centre is 60.5, and dx 0.5 gives 85.75. The finger is added to
		// those already down.
		touches.Add(new Touch { position = new Vector2(r.center.x + dx * r.width * 0.5f, r.center.y + dy * r.height * 0.5f) });
		Input.touches = touches.ToArray();
	}
}
