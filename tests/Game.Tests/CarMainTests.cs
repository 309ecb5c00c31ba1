/*
 * Drives whole levels through the Play helpers: each test starts a level with chosen saved
 * preferences, feeds keys, axes, touches or controller input, steps frames through Host, and reads
 * back car inputs, camera state, HUD text and saved values. Play.Load restores the game's static
 * fields, preferences, input and platform before every level, so tests share no state; parallel
 * runs are turned off because that state is static. Deriving from Played makes any logged script
 * error fail the test when it is disposed. A test that must change the scene before the level's
 * first frame calls Play.Load, makes the change, and only then runs Host.Frame.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The level controller CarMain, then the rules its jobs rest on.
public class CarMainTests : Played
{
	/// <summary>
	/// Every transform named LightBack anywhere under the selected car, so a test can check that
	/// all the rear lamps light together.
	/// </summary>
	static Transform[] BackLights() { return Play.Car.GetComponentsInChildren<Transform>().Where(t => t.name == "LightBack").ToArray(); }

	[Fact]
	public void LevelStartSpawnsTheSavedVehicleAtTheStartLocation()
	{
		// A saved VehicleIndex of 1 makes the start spawn BusHybrid where _StartLocation stood,
		// then remove that marker and leave the wanted level at -1.
		Play.Level(0, ("MissionMode", 3), ("VehicleIndex", 1));
		GameObject car = GameObject.Find("BusHybrid");
		Assert.Same(car.GetComponent<CarControl>(), Play.Car);
		Assert.Equal(new Vector3(100, 0.5f, 100), car.transform.position);
		Assert.Equal(1, car.GetComponent<CopCar>().IsPolice);
		Assert.Null(GameObject.Find("_StartLocation"));
		Assert.Equal(-1, CopCar.WantedLevel);
	}

	[Fact]
	public void WithoutStartLocationTheSceneCarsAreDrivenAndTheOthersDisabled()
	{
		// Level 1 has no start location, so the cars already in the scene are used: the first is
		// driven and every other one is held with full brake and no user input.
		Play.Level(1);
		CarControl other = Play.Main.Cars[1];
		Assert.Equal("FireTruck", Play.Car.name);
		Assert.Equal(1f, other.brakeInput);
		Assert.False(other.readUserInput);
		Assert.True(Play.Car.GetComponent<CarCameras>().showFixedCams);

		// PageDown moves control to the next car, brakes the one left behind and points the
		// camera's second target at the new car's look-at point.
		Play.Press(KeyCode.PageDown);
		Assert.Same(other, Play.Car);
		Assert.Equal(1f, Play.Main.Cars[0].brakeInput);
		Assert.Same(Play.Main.Cars[0].GetComponent<CarCameras>().CameraLookAtPoint, Play.Camera.Target2);

		// A start location whose vehicle number names no prefab (0) keeps the scene's cars.
		Play.Load(1);
		// Made between Load and the first frame, so the start sees the marker; a PreferedVehicle
		// of 0 then keeps the scene cars instead of spawning one.
		new GameObject("_StartLocation");
		Play.Main.PreferedVehicle = 0;
		Host.Frame();
		Assert.Equal("FireTruck", Play.Car.name);
		Assert.Null(GameObject.Find("BusHybrid"));
	}

	[Fact]
	public void SavedOptionsAreAppliedAtStart()
	{
		// With DoAutoDetect at 0 the saved RenderingDistance of 300 becomes the far clip plane as
		// it stands.
		Play.Level(0, ("RenderingDistance", 300), ("DoAutoDetect", 0), ("DoRenderFog", 0), ("DoRenderSkidmarks", 0), ("OptionDamage", 1), ("MissionMode", 2));
		Assert.Equal(300f, Play.Camera.camera.farClipPlane);
		Assert.False(RenderSettings.fog);
		Assert.Null(GameObject.Find("Skidmarks"));
		Assert.True(Play.Car.GetComponent<CarDamage>().enabled);
		Assert.Null(GameObject.Find("_CamButton"));
		// MissionMode 2 drops the camera button, and C then leaves camera 0 in place.
		Play.Press(KeyCode.C);
		Assert.Equal(0, Play.Camera.m_currCamera);
	}

	[Fact]
	public void StartReadsTheSavedDistanceOfTheMissionLevelAndFogLevelsOverrideIt()
	{
		// The saved distance is looked up under a key built from two-digit mission and level
		// numbers: LastMission 2 and LastLevel 3 give RenDist02_03, and the defaults give
		// RenDist00_00.
		Play.Level(0, ("LastMission", 2), ("LastLevel", 3), ("RenDist02_03", 420f));
		Assert.Equal(420f, Play.Camera.camera.farClipPlane);

		Play.Load(0, ("RenDist00_00", 420f));
		// Set before the first frame so the start sees it: a fog level forces a far plane of 100
		// and fog on, whatever distance is saved.
		Play.Main.IsFoglevel = true;
		Host.Frame();
		Assert.Equal(100f, Play.Camera.camera.farClipPlane);
		Assert.True(RenderSettings.fog);
	}

	[Fact]
	public void OptionsDefaultOnlyWhenTheKeyIsAbsent()
	{
		PlayerPrefs.DeleteAll();
		// An absent key gives the default, but a stored 2 reads as false; only a stored 1 reads as
		// true.
		Assert.True(CarMain.GetBool("DoRenderFog", true));
		PlayerPrefs.SetInt("DoRenderFog", 2);
		Assert.False(CarMain.GetBool("DoRenderFog", true));
		PlayerPrefs.SetInt("DoRenderFog", 1);
		Assert.True(CarMain.GetBool("DoRenderFog", false));
	}

	[Fact]
	public void SetupJoysticksBuildsTheChosenControlsAndHudSlots()
	{
		// SteeringControl 3 builds the wheel pad and EngineControl 2 the motor pad with its
		// gearbox, and not the left-hand wheel pad.
		Play.Level(0, ("SteeringControl", 3), ("EngineControl", 2));
		Assert.NotNull(GameObject.Find("_TouchPadWheel"));
		Assert.NotNull(GameObject.Find("_TouchPadMotor"));
		Assert.NotNull(GameObject.Find("_Gearbox2"));
		Assert.Null(GameObject.Find("_TouchPadWheelL"));
		// time, health, compass, target, siren, camera, wanted, then the camera pad
		Assert.Equal(Joystick.SlotRect(4).x, Play.Find<GUITexture>("_SireneButton").GetScreenRect().x);
		Rect pad = Play.Find<GUITexture>("_TouchPadCamera").GetScreenRect();
		// Slots are numbered in the order of the list above, so the camera pad sits in slot 7 once
		// all seven HUD widgets are present.
		Assert.Equal(Joystick.SlotRect(7).x, pad.x, 2);
		Assert.Equal(Joystick.SlotRect(7).y, pad.y, 2);
	}

	[Fact]
	public void SetupJoysticksCountsTheCameraSlotWithoutItsButton()
	{
		Play.Level(0, ("SteeringControl", 1), ("EngineControl", 1), ("MissionMode", 2));
		foreach (string name in new[] { "_TouchPadLeft", "_Gas", "_Brake", "_Gearbox", "_Handbrake" })
			Assert.NotNull(GameObject.Find(name));
		// MissionMode 2 leaves out the time widget, which moves the camera pad back one slot, from
		// 7 to 6, while the missing camera button's slot still counts.
		Assert.Null(GameObject.Find("_Time"));
		Assert.Equal(Joystick.SlotRect(6).x, Play.Find<GUITexture>("_TouchPadCamera").GetScreenRect().x, 2);
	}

	[Fact]
	public void DesktopAxesDriveTheCarAndBrakingLightsTheBackLights()
	{
		Play.Level();
		Input.SetAxis("Vertical", 1);
		Input.SetAxis("Horizontal", -0.5f);
		Play.PastStartup();
		// Forward on a stopped car selects gear 1 with full throttle, and the horizontal axis
		// passes straight to steering.
		Assert.Equal(1, Play.Car.gearInput);
		Assert.Equal(1f, Play.Car.motorInput);
		Assert.Equal(-0.5f, Play.Car.steerInput);
		Assert.Equal(0f, Play.Car.handbrakeInput);

		// Rolling forward at 10 while the axis says back turns the pedal into a full brake and
		// lights every rear lamp.
		Play.Car.rigidbody.velocity = new Vector3(0, 0, 10);
		Input.SetAxis("Vertical", -1);
		Host.Frame();
		Assert.Equal(1f, Play.Car.brakeInput);
		Assert.Equal(0f, Play.Car.motorInput);
		Assert.All(BackLights(), t => Assert.True(t.renderer.enabled));
	}

	[Fact]
	public void TheCarIsHeldForTheFirstSecondAndWhileTheMissionHasEnded()
	{
		Play.Level();
		Input.SetAxis("Vertical", 1);
		// The first frame falls inside the first second, so full throttle is ignored and the
		// handbrake holds the car.
		Host.Frame();
		Assert.Equal(0f, Play.Car.motorInput);
		Assert.Equal(1f, Play.Car.handbrakeInput);

		Play.PastStartup();
		// After a failed mission the car is held again two frames later, and the steering rests at
		// -1.
		Play.Mission.FailLevel("test");
		Host.Frames(2);
		Assert.Equal(0f, Play.Car.motorInput);
		Assert.Equal(1f, Play.Car.handbrakeInput);
		Assert.Equal(-1f, Play.Car.steerInput);
	}

	[Fact]
	public void ReversingNeedsTheCarStoppedAndInReverseThePedalsSwap()
	{
		Play.Level();
		Play.PastStartup();
		// Back on a stopped car selects gear -1 and drives it with throttle, not brake.
		Input.SetAxis("Vertical", -1);
		Host.Frame();
		Assert.Equal(-1, Play.Car.gearInput);
		Assert.Equal(1f, Play.Car.motorInput);

		// Rolling backward at 5 keeps reverse, and forward now brakes: in reverse the pedals swap
		// roles.
		Play.Car.rigidbody.velocity = new Vector3(0, 0, -5);
		Input.SetAxis("Vertical", 1);
		Host.Frame();
		Assert.Equal(-1, Play.Car.gearInput);
		Assert.Equal(0f, Play.Car.motorInput);
		Assert.Equal(1f, Play.Car.brakeInput);
	}

	[Fact]
	public void TouchPedalsAndGearboxOfEngineControlOne()
	{
		Play.Level(0, ("EngineControl", 1));
		// Set after the level has loaded, because Play.Load puts the platform back to
		// WindowsPlayer.
		Application.platform = RuntimePlatform.Android;
		Play.PastStartup();
		// CarMain names the gearbox widget after the direction it shows.
		Scenes.Touch("1", 0, 0);
		Host.Frames(2);
		Assert.Equal(-1, Play.Car.gearDir);
		Assert.NotNull(GameObject.Find("-1"));
		// Touches are emptied so the gearbox touch is not read again and flipped back.
		Input.touches = new Touch[0];
		Scenes.Touch("_Gas", 0, 0);
		Host.Frames(2);
		Assert.Equal(-1, Play.Car.gearInput);
		// The gas widget gives 0.8 throttle, here in the reverse gear picked above.
		Assert.Equal(0.8f, Play.Car.motorInput);
	}

	[Theory]
	[InlineData(0.35f, 0.5f, 0f, 0f)]
	[InlineData(-0.2f, 0f, 0.6f, 0f)]
	[InlineData(-0.4f, 0f, 1f, 0f)]
	[InlineData(-0.6f, 0f, 0f, 1f)]
	public void TheMotorPadMapsItsHeightToThrottleBrakeAndHandbrake(float y, float motor, float brake, float handbrake)
	{
		Play.Level(0, ("EngineControl", 2));
		Application.platform = RuntimePlatform.Android;
		Play.PastStartup();
		Scenes.Touch("_TouchPadMotor", 0, y);
		Host.Frames(2);
		Assert.Equal(motor, Play.Car.motorInput, 3);
		Assert.Equal(brake, Play.Car.brakeInput, 3);
		Assert.Equal(handbrake, Play.Car.handbrakeInput, 3);
	}

	[Fact]
	public void AndroidTouchWheelAndTiltSteer()
	{
		Play.Level(0, ("SteeringControl", 3));
		Application.platform = RuntimePlatform.Android;
		// A touch 0.5 right of the wheel pad's centre steers -0.5: the sign is turned over.
		Scenes.Touch("_TouchPadWheel", 0.5f, 0);
		Host.Frames(2);
		Assert.Equal(-0.5f, Play.Car.steerInput, 3);

		PlayerPrefs.SetInt("SteeringControl", 2);
		// R reloads the level with tilt steering, and the platform is set to Android once more
		// before the next frame reads it.
		Play.Press(KeyCode.R, 3);
		Application.platform = RuntimePlatform.Android;
		Input.acceleration = new Vector3(-0.3f, 0, 0);
		Host.Frame();
		// The expected -0.36 is 1.2 times the sideways tilt of -0.3.
		Assert.Equal(-0.36f, Play.Car.steerInput, 3);
	}

	[Fact]
	public void MogaControllerSteersDrivesAndOpensTheMenu()
	{
		Play.Level();
		Application.platform = RuntimePlatform.Android;
		// With a connected controller the look axes steer and drive: LookVertical -1 gives full
		// throttle.
		Moga_ControllerManager.Connected = true;
		Moga_Input.SetAxis("LookHorizontal", 0.5f);
		Moga_Input.SetAxis("LookVertical", -1);
		Play.PastStartup();
		Assert.Equal(0.5f, Play.Car.steerInput);
		Assert.Equal(1f, Play.Car.motorInput);

		Moga_ControllerManager buttons = Play.Find<Moga_ControllerManager>("_MogaManager");
		// B held pulls the handbrake and cuts throttle; a press of A picks camera 2, and Start
		// opens menu entry 1.
		Moga_Input.Hold(buttons.p1ButtonB);
		Moga_Input.Press(buttons.p1ButtonA);
		Host.Frames(2);
		Assert.Equal(1f, Play.Car.handbrakeInput);
		Assert.Equal(0f, Play.Car.motorInput);
		Assert.Equal(2, Play.Camera.m_currCamera);
		Moga_Input.Press(buttons.p1ButtonStart);
		Host.Frames(2);
		Assert.Equal(1, Play.Mission.MenuIndex);
	}

	[Fact]
	public void KeysSwitchCamerasMirrorsAidsAndSuspensionWithLabels()
	{
		Play.Level();
		Play.Press(KeyCode.C);
		Assert.Equal(2, Play.Camera.m_currCamera);
		// Labels number cameras from one, so camera index 2 shows as "3. Orbit camera".
		Assert.True(Play.Shows("3. Orbit camera"));
		Play.Press(KeyCode.F5);
		Assert.Equal(4, Play.Camera.m_currCamera);
		Play.Press(KeyCode.Z);
		Assert.Equal(1, Play.Camera.m_currCamera);
		Play.Press(KeyCode.N);
		Play.Press(KeyCode.M);
		Assert.True(Play.Camera.MirrorView.activeSelf);
		Assert.True(Play.Camera.MapView.activeSelf);
		// Keys 1, 4 and 5 turn off ABS, set the traction axle to 1 and the stabilizer mode to 1,
		// labelled as the offroad suspension.
		Play.Press(KeyCode.Alpha1);
		Play.Press(KeyCode.Alpha4);
		Play.Press(KeyCode.Alpha5);
		CarSettings settings = Play.Car.GetComponent<CarSettings>();
		Assert.False(settings.abs);
		Assert.Equal(1, settings.tractionAxle);
		Assert.Equal(1, settings.stabilizerMode);
		Assert.True(Play.Shows("Suspension: Offroad"));
		Play.Press(KeyCode.T);
		// T slows game time to a quarter.
		Assert.Equal(0.25f, Time.timeScale);
	}

	[Fact]
	public void TelemetryFollowsTheSelectedCarAndShowsItsInputs()
	{
		Play.Level();
		CarTelemetry telemetry = Play.Main.GetComponent<CarTelemetry>();
		Assert.Same(Play.Car, telemetry.Target);
		Play.Press(KeyCode.B);
		Assert.True(telemetry.Enabled);
		Assert.True(Play.Shows("Gear N"));
		// Shift with B turns on the curves as well, while the panel stays shown.
		Input.Hold(KeyCode.LeftShift);
		Play.Press(KeyCode.B);
		Assert.True(telemetry.Curves);
		Assert.True(Play.Shows("Speed 0.0 m/s"));
	}

	[Fact]
	public void KeysResetRepairLiftAndReload()
	{
		Play.Level(0, ("OptionDamage", 1));
		// Return lifts a car rolled to 170 degrees to a height of 2.1 and sets it upright.
		Play.Car.transform.rotation = Quaternion.Euler(0, 40, 170);
		Play.Press(KeyCode.Return);
		Assert.Equal(2.1f, Play.Car.transform.position.y, 3);
		Assert.True(Play.Car.transform.up.y > 0.999f);

		// With damage on, a contact at 12 along z adds 12 damage, and Shift with R clears it.
		Host.Contact(Play.Car.gameObject, GameObject.Find("Cop1"), new Vector3(0, 0, 12));
		Assert.Equal(12f, Play.Car.GetComponent<CarDamage>().damage);
		Input.Hold(KeyCode.LeftShift);
		Play.Press(KeyCode.R);
		Assert.Equal(0f, Play.Car.GetComponent<CarDamage>().damage);
		Input.Release(KeyCode.LeftShift);

		Play.Press(KeyCode.E);
		Assert.Equal(6f, Play.Main.Payload.velocity.y);
		Play.Press(KeyCode.I);
		Assert.True(Play.Car.GetComponent<CarSettings>().externalInput);
		Play.Press(KeyCode.F12);
		Assert.Equal(LightShadows.None, Play.Main.MainLight.shadows);
		Assert.False(Play.Camera.enableImageEffects);

		CarMain before = Play.Main;
		// R without Shift reloads the level, so a new CarMain takes over.
		Play.Press(KeyCode.R);
		Assert.NotSame(before, Play.Main);
	}

	[Fact]
	public void WaterCannonModeSwapsControlsAimsAndFires()
	{
		Play.Level(1);
		// J swaps to the water cannon: camera 5, the sprinkler texture on the fourth right pad,
		// and its mode label.
		Play.Press(KeyCode.J);
		Assert.Equal(5, Play.Camera.m_currCamera);
		Assert.Equal("Textures/Sprinkler", GameObject.Find("_TouchPadRight4").guiTexture.texture.name);
		Assert.True(Play.Shows("Mode: Watergun"));

		Input.Hold(KeyCode.Home);
		Input.Hold(KeyCode.H);
		Host.Frames(10);
		// Home turns the cannon at 22 degrees a second against the sign, 10 frames of 1/60 s
		// giving about -3.67, while H keeps firing balls at 20.
		Assert.Equal(-22f * 10 / 60, Play.Car.RotY, 2);
		GameObject[] balls = Host.Objects.Where(g => g.name == "WaterBall(Clone)").ToArray();
		Assert.NotEmpty(balls);
		Assert.Equal(20f, balls[0].rigidbody.velocity.magnitude, 3);

		// In cannon mode C steps the fire cameras instead of the driving cameras; J restores
		// camera 1 and the handbrake texture.
		Play.Press(KeyCode.C);
		Assert.Equal(1, Play.Camera.m_currFireCamera);
		Assert.Equal("FireCamPos2", Play.Camera.m_scrSmoothLookAtFromPos.pos.name);
		Play.Press(KeyCode.J);
		Assert.Equal(1, Play.Camera.m_currCamera);
		Assert.Equal("Textures/HandBrake", GameObject.Find("_TouchPadRight4").guiTexture.texture.name);
	}

	[Fact]
	public void FireCamerasCycleAndTheLastLooksAtTheFire()
	{
		Play.Level(1);
		Play.Press(KeyCode.J);
		Play.Press(KeyCode.C);
		Play.Press(KeyCode.C);
		Play.Press(KeyCode.C);
		// Three presses go 0 to 1, 2, 3; camera 3 looks at FireC, and a fourth press wraps to 0
		// viewed from FireCamPos3.
		Assert.Equal(3, Play.Camera.m_currFireCamera);
		Assert.Equal("FireC", Play.Camera.m_scrSmoothLookAtFromPos.target.name);
		Play.Press(KeyCode.C);
		Assert.Equal(0, Play.Camera.m_currFireCamera);
		Assert.Equal("FireCamPos3", Play.Camera.m_scrSmoothLookAtFromPos.pos.name);
	}

	[Fact]
	public void RenderingDistanceAdaptsToTheFrameRateAndIsSaved()
	{
		Play.Level();
		// At the frame rate these frames give, the distance settles at 550 and is saved under
		// RenDist00_00, so a reload starts at 550.
		Host.Frames(200);
		Assert.Equal(550f, Play.Camera.camera.farClipPlane, 2);
		Assert.Equal(550f, PlayerPrefs.GetFloat("RenDist00_00"), 2);
		Host.LoadLevel(0);
		Host.Frame();
		Assert.Equal(550f, Play.Camera.camera.farClipPlane, 2);
	}

	[Fact]
	public void AdaptedDistanceStaysWithinItsBounds()
	{
		Play.Level(0, ("RenDist00_00", 160f));
		// Ten frames a second push the distance down from 160 to the floor of 150, without turning
		// fog on.
		for (int i = 0; i < 200; i++) Host.Frame(0.1f);
		Assert.Equal(150f, Play.Camera.camera.farClipPlane);
		Assert.False(RenderSettings.fog);

		// From 990 a fast frame rate stops at the ceiling of 1000.
		Play.Level(0, ("RenDist00_00", 990f));
		Host.Frames(200);
		Assert.Equal(1000f, Play.Camera.camera.farClipPlane);
	}

	[Fact]
	public void HudShowsSpeedGearAndFramesAndTurnsTheCompass()
	{
		Play.Level();
		Play.Car.transform.rotation = Quaternion.Euler(0, 90, 0);
		Play.Car.rigidbody.velocity = new Vector3(20, 0, 0);
		Host.Frame();
		// 20 m/s shows as 45 mph, since 20 times 2.237 is 44.7.
		Assert.True(Play.Shows("45"));
		Assert.True(Play.Shows("mph"));
		Assert.True(Play.Shows("N "));
		// The frame counter line ends with the rendering distance, 500 m at the start.
		Assert.Contains(GUI.Items, i => i.text.EndsWith(" fps 500m"));
		// Facing yaw 90, the compass turns to -90.
		Assert.Equal(-90f, GameObject.Find("_Compass").GetComponent<Joystick>().angle, 2);

		Play.Level(0, ("DisplayOptionMiles", 0));
		Play.Car.rigidbody.velocity = new Vector3(0, 0, 20);
		Input.SetAxis("Vertical", 1);
		Play.PastStartup();
		// In km/h the same 20 m/s shows 72, being 20 times 3.6, and the gear shows 3.
		Assert.True(Play.Shows("72"));
		Assert.True(Play.Shows("km/h"));
		Assert.True(Play.Shows("3 "));
	}

	[Fact]
	public void UpsideDownResetAndTriggerCounting()
	{
		Play.Level();
		Transform t = Play.Main.transform;
		// Rolled over at yaw 30, CarMain comes back upright within a frame, keeping the yaw and
		// sitting at 1.6.
		t.rotation = Quaternion.Euler(0, 30, 180);
		Host.Frame();
		Assert.True(t.up.y > 0.999f);
		Assert.Equal(30f, t.eulerAngles.y, 2);
		Assert.Equal(1.6f, t.position.y, 3);

		int before = CarMain.IsInTrigger;
		// A trigger contact with Box adds one to the static count.
		Host.Contact(Play.Main.gameObject, GameObject.Find("Box"), Vector3.zero, true);
		Assert.Equal(before + 1, CarMain.IsInTrigger);
	}

	[Fact]
	public void BrakeLightsLogsItsSetup()
	{
		Play.Level();
		Assert.True(Play.Logged("----------Setup Lights------------------"));
	}
}
