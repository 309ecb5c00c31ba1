/*
 * Runs one driving level: Start picks and spawns the player's vehicle, reads settings from
 * PlayerPrefs and sets up the camera, clip distance, fog, damage and skidmarks. It then launches
 * SetupJoysticks, which builds the on-screen touch widgets that match the chosen steering and
 * engine modes. Each frame, Update polls the external controller, retunes the far clip plane from
 * the measured frame rate, and hands driving input to the static SendInput. It also handles key
 * and touch toggles for the camera, suspension, mirrors and the water gun. OnGUI draws the speed,
 * gear and fps readout and publishes PlayerCarSpeed, which Update reads. Many statics (touch
 * widgets, FireMode, Moga fields) are shared with the static SendInput, so Start and
 * SetupJoysticks must run before input is read.
 */
using UnityEngine;

[System.Serializable]
public class CarMain : MonoBehaviour{
	
	/// <summary>
	/// Cars that can be driven; Start replaces this with a one-element array when it spawns a
	/// prefab, and every index into it assumes at least one entry.
	/// </summary>
	public CarControl[] Cars;
	
	/// <summary>
	/// Index of the car selected first; Start lowers it to the last valid index when it is too
	/// large.
	/// </summary>
	public int startupCar = 0;
	
	/// <summary>
	/// Camera controller used for target, mirror, map and camera switching; Update and SelectCar
	/// read it for almost every camera action.
	/// </summary>
	public CameraControl MainCamera = null;
	[System.NonSerialized]
	static CameraControl MainCameraCopy;
	
	public Light MainLight = null;
	
	/// <summary>
	/// Passed to SendInput; when true and EngineControl is 0, the car must nearly stop before the
	/// gear flips between forward and reverse.
	/// </summary>
	public bool reverseRequiresStop = true;
	public Rigidbody Payload = null;
	
	/// <summary>
	/// Time scale set by the T key; pressing T again restores 1.0. OnGUI draws nothing while the
	/// scale is below 1.
	/// </summary>
	public float slowTime = 0.25f;
	
	public bool showHelp = false;
	
	/// <summary>
	/// Index into Cars of the car now driven; SwitchCar keeps it wrapped into range.
	/// </summary>
	private int m_currentCar = 0;
	private CarControl m_Car = null;
	private CarTelemetry m_CarTelemetry = null;
	private CarSettings m_CarSettings = null;
	private CarCameras m_CarCameras = null;
	private CarSound m_CarSound = null;
	
	/// <summary>
	/// The car that was driven before the last SelectCar call.
	/// </summary>
	private CarControl m_SecondaryCar = null;
	
	public int showCamMenu = 0;
	public bool guiEnabled = true;
	
	/// <summary>
	/// Camera index saved when water-gun mode starts, so that leaving the mode can return to it.
	/// </summary>
	public int LastDrivingCamera = 0;
	public int IsFireVehicle = 0;
	
	/// <summary>
	/// Brake-light state last applied by SendInput; lights are only touched when DoBrake differs
	/// from it.
	/// </summary>
	[System.NonSerialized]
	public static bool BrakeLights = false;
	[System.NonSerialized]
	public static bool DoBrake = false;
	public float BaseAngle = 0;
	[System.NonSerialized]
	public static int ControlType = 1;
	
	public AudioClip GunSound = null;
	
	/// <summary>
	/// Threshold used by SendInput. It is compared with squared forward speed in the
	/// stop-to-reverse logic (0.2 means about 0.45 m/s) and with raw speed or input in the default
	/// branch.
	/// </summary>
	[System.NonSerialized]
	static float GEARSPEEDMIN = 0.2f;

	public bool DoRenderFog = false;
	public bool DoRenderSkidmarks = false;
	public bool DoAutoDetect = false;
	public int RenderingDistance = 999;
	
	public bool OptionVibrate = false;
	public bool OptionDamage = false;
	public bool DisplayOptionTarget = true;
	public bool DisplayOptionCompass = true;
	public bool DisplayOptionMiles = true;
	public bool DisplayOptionFPS = true;
	
	public bool FreeMode = false;
	
	[System.NonSerialized]
	static int SteerTiltSensitivity = 0;
	
	/// <summary>
	/// Ring buffer of water-ball objects that are reused instead of created on every shot; Start
	/// sizes it to ParticlesCount.
	/// </summary>
	public GameObject[] Particles;
	public int ParticlesIndex = 0;
	public int ParticlesCount = 100;
	
	[System.NonSerialized]
	static bool FireMode = false;
	
	/// <summary>
	/// 1 while the external controller reports a connection; Update clears it and sets it again
	/// every frame.
	/// </summary>
	[System.NonSerialized]
	static int MogaConnected;
	[System.NonSerialized]
	static GameObject mogaManagerObject;
	[System.NonSerialized]
	static Moga_ControllerManager mogaManagerScript;
	
	public float MaxVisibilityRange = 1000f;
	
	public virtual CarControl getSelectedCar(){
		return Cars[m_currentCar];
	}
	
	/// <summary>
	/// PlayerPrefs.GetInt returns 0 for a missing key, so this overload gives false when the key
	/// was never saved.
	/// </summary>
	public static bool GetBool(string name) {
		return PlayerPrefs.GetInt(name) == 1;
	}
	/// <summary>
	/// Falls back to defaultValue only when the key is absent; a stored 0 still reads as false.
	/// </summary>
	public static bool GetBool(string name, bool defaultValue) {
		return PlayerPrefs.HasKey (name) ? GetBool(name) : defaultValue;
	}

	public int Units = 0;
	
	public GUIStyle BigTextStyle;
	public GUIStyle TextStyle;
	public GUIStyle BoxStyle;
	
	public GUISkin guiSkin = null;

	[System.NonSerialized]
	public static int SteeringControl = 0;
	[System.NonSerialized]
	public static int EngineControl = 0;
	
	public GameObject CameraObject = null;
	
	/// <summary>
	/// The scene's "_Main" object serves as a channel: its localScale x and y carry MissionStatus
	/// and MissionMenuIndex, and its name is overwritten with status text.
	/// </summary>
	[System.NonSerialized]
	public static GameObject MissionObject;
	[System.NonSerialized]
	public static int MissionStatus;
	[System.NonSerialized]
	public static int MissionMenuIndex;
	
	public Texture BackTexture = null;

	/// <summary>
	/// Horizontal speed of the selected car in m/s, written by OnGUI and read by Update and the
	/// target widget.
	/// </summary>
	[System.NonSerialized]
	public static float PlayerCarSpeed;
	public bool IsFunctionButtonVisible = false;
	public bool IsSwitchCarButtonVisible = false;
	/// <summary>
	/// Counts trigger entries; nothing in this class decreases it.
	/// </summary>
	[System.NonSerialized]
	public static int IsInTrigger;
	
	[System.NonSerialized]
	static GameObject rightTouchPad1;
	[System.NonSerialized]
	static GameObject rightTouchPad2;
	[System.NonSerialized]
	static GameObject rightTouchPad3;
	[System.NonSerialized]
	static GameObject rightTouchPad4;
	[System.NonSerialized]
	static GameObject guiTime;
	[System.NonSerialized]
	static GameObject guiHealth;
	[System.NonSerialized]
	static GameObject guiCompass;
	[System.NonSerialized]
	static GameObject guiTarget;
	[System.NonSerialized]
	static GameObject guiCamera;
	[System.NonSerialized]
	static GameObject guiGearbox;
	[System.NonSerialized]
	static GameObject guiSirene;
	[System.NonSerialized]
	static GameObject guiSuspension;
	[System.NonSerialized]
	static GameObject guiMirror;
	[System.NonSerialized]
	static GameObject guiWanted;
	/// <summary>
	/// Driving widgets hidden while water-gun mode is on; SetupJoysticks fills at most six of the
	/// ten slots and guiNum counts them.
	/// </summary>
	[System.NonSerialized]
	static GameObject[] guiControls;
	[System.NonSerialized]
	static int guiNum;
	[System.NonSerialized]
	static int VersionType;
	[System.NonSerialized]
	public static GameObject wheelTouchPad;
	[System.NonSerialized]
	public static GameObject motorTouchPad;
	[System.NonSerialized]
	static GameObject leftTouchPad;
	[System.NonSerialized]
	static GameObject leftTouchWheelL;
	[System.NonSerialized]
	static GameObject leftTouchWheelR;
	[System.NonSerialized]
	static GameObject cameraJoystick;
	/// <summary>
	/// Previous-frame touch states; each button fires only on the frame its finger goes down, not
	/// while it is held.
	/// </summary>
	[System.NonSerialized]
	static bool camIsLastDown;
	[System.NonSerialized]
	static bool mirrorIsLastDown;
	[System.NonSerialized]
	static bool suspensionIsLastDown;
	[System.NonSerialized]
	static bool gearIsLastDown;
	[System.NonSerialized]
	static bool fireIsLastDown;
	[System.NonSerialized]
	static GameObject fireTouchLeft;
	[System.NonSerialized]
	static GameObject fireTouchRight;
	[System.NonSerialized]
	static GameObject fireTouchUp;
	[System.NonSerialized]
	static GameObject fireTouchDown;
	[System.NonSerialized]
	static GameObject fireTouchSwitch;
	[System.NonSerialized]
	static GameObject fireTouchSprinkle;
	
	/// <summary>
	/// Frame-rate sampling: accum sums per-frame rates over a 200-frame window and frames counts
	/// them; OnGUI turns them into fps.
	/// </summary>
	private float accum;
	private int frames;
	private string sFPS = "";
	private float fps;
	private int FPSCheck;
	/// <summary>
	/// Carries SendInput's brake-release flag from one frame to the next.
	/// </summary>
	private bool m_bBrakeRelease;
	
	public bool IsFoglevel = false;
	public bool showTimeGui = true;
	public bool showHealthGui = true;
	public bool showCompassGui = true;
	public bool showTargetGui = true;
	public bool showSireneGui = false;
	public bool showSuspensionGui = false;
	public bool showMirrorGui = false;
	public bool showFireGui = false;
	public bool showWantedGui = true;
	public int PreferedVehicle = 0;
	public int AllowCameraChange = 1;
	public int MirrorOnAtStartup = 0;
	
	/// <summary>
	/// Mode read from PlayerPrefs; 3 and 4 turn on FreeMode and the VehicleIndex mapping, and 2
	/// fixes the camera.
	/// </summary>
	private int MissionMode;
	private int VehicleIndex;
	/// <summary>
	/// Set to 1 by Start so that the first Update can run one-time camera setup that must wait for
	/// other objects' Start.
	/// </summary>
	private int FirstRun = 1;
	/// <summary>
	/// Far clip distance now in use; the auto-detect logic in Update keeps it between 150 and
	/// MaxVisibilityRange.
	/// </summary>
	private float LocalRenderingDistance = 1000f;
	/// <summary>
	/// PlayerPrefs key under which the tuned clip distance is saved for each mission and level.
	/// </summary>
	private string RenDistKey = "";
	
	[System.NonSerialized]
	static Moga_Input InputX;
	[System.NonSerialized]
	public static float MogaHorizontal;
	[System.NonSerialized]
	public static float MogaVertical;
	[System.NonSerialized]
	public static int MogaHandbrake;

	
	/// <summary>
	/// Order matters here: the vehicle is chosen and spawned first, then cars are disabled and one
	/// is selected, then settings are read and the camera and rendering are set up, and only then
	/// are the joysticks built. Later steps index Cars[m_currentCar], so Cars must not be empty.
	/// </summary>
	public virtual void  Start (){
		guiNum = 0;
		// Cleared here because these are statics that would otherwise carry widgets over from an
		// earlier level.
		guiControls = new GameObject[10];
		for(int i = 0; i < 10; i++) guiControls[i] = null;
		FirstRun = 1;

		Debug.Log("----------LEVEL START----------");
		// Replaces whatever the Inspector held with ParticlesCount empty slots that the water gun
		// fills as needed.
		Particles = new GameObject[ParticlesCount];
		for(int i = 0; i < ParticlesCount; i++) Particles[i] = null;
		
		MissionMode = PlayerPrefs.GetInt("MissionMode", 1);
		VehicleIndex = PlayerPrefs.GetInt("VehicleIndex", 0);
		
		// Seeds from the clock; in the default unchecked context the cast keeps only the low 32
		// bits of Ticks.
		Random.seed = (int)System.DateTime.Now.Ticks;		
		Debug.Log("Seed: " + Random.seed);
		

		// This random pick only survives when no start location exists; otherwise PreferedVehicle
		// replaces it.
		int RandomVehicle = Random.Range(0,5);
		GameObject spawnedCar = null;
		string vehicleToSpawn = "";
		
		FireMode = false;		
		showSireneGui = false;

		GameObject startLocation = GameObject.Find("_StartLocation");
		if(startLocation == null) startLocation = GameObject.Find("Taxi");
			
		if(startLocation != null){
			Debug.Log("VehicleIndex: " + VehicleIndex.ToString());
			
			// Start with the Inspector's vehicle number, which modes 3 and 4 override from
			// VehicleIndex: for example VehicleIndex 2 gives vehicle 6. Indices outside 0–5 keep
			// PreferedVehicle.
			RandomVehicle = PreferedVehicle;
			
			if(MissionMode == 3 || MissionMode == 4) {
				if(VehicleIndex == 0) RandomVehicle = 4;
				if(VehicleIndex == 1) RandomVehicle = 7;
				if(VehicleIndex == 2) RandomVehicle = 6;
				if(VehicleIndex == 3) RandomVehicle = 8;
				if(VehicleIndex == 4) RandomVehicle = 9;
				if(VehicleIndex == 5) RandomVehicle = 10;
			}
			
			
			// The chain is a set of independent ifs, so exactly one number (0–10) matches.
			// Vehicles 1, 2 and 7 show the siren button; numbers outside 0–10 leave vehicleToSpawn
			// empty, like 0.
			IsFireVehicle = 0;
			
			if(RandomVehicle == 0) {
				vehicleToSpawn = "";
				IsFireVehicle = 0;
			} if(RandomVehicle == 1) {
				vehicleToSpawn = "Ambulance1"; 
				IsFireVehicle = 0;
				showSireneGui = true;
				showMirrorGui = false;
			} if(RandomVehicle == 2) {
				vehicleToSpawn = "Ambulance2";
				IsFireVehicle = 0;
				showSireneGui = true;
				showMirrorGui = false;
			} if(RandomVehicle == 3) {
				vehicleToSpawn = "AudiA6";
				IsFireVehicle = 0;
				showSireneGui = false;
				showMirrorGui = false;
			} if(RandomVehicle == 4) {
				vehicleToSpawn = "Chrysler";
				IsFireVehicle = 0;
				showSireneGui = false;
				showMirrorGui = false;
			} if(RandomVehicle == 5) {
				vehicleToSpawn = "BusMercedes";
				IsFireVehicle = 0;
				showSireneGui = false;
				showMirrorGui = false;
			} if(RandomVehicle == 6) {
				vehicleToSpawn = "SportCoupe";
				IsFireVehicle = 0;
				showSireneGui = false;
				showMirrorGui = false;
			} if(RandomVehicle == 7) {
				vehicleToSpawn = "PlayerCop";
				IsFireVehicle = 0;
				showSireneGui = true;
				showMirrorGui = false;
			} if(RandomVehicle == 8) {
				vehicleToSpawn = "BMW";
				IsFireVehicle = 0;
				showSireneGui = false;
				showMirrorGui = false;
			} if(RandomVehicle == 9) {
				vehicleToSpawn = "ChryslerBiturbo";
				IsFireVehicle = 0;
				showSireneGui = false;
				showMirrorGui = false;
			} if(RandomVehicle == 10) {
				vehicleToSpawn = "Dodge";
				IsFireVehicle = 0;
				showSireneGui = false;
				showMirrorGui = false;
			}
			
				
			Debug.Log("Start vehicle: " + vehicleToSpawn);
			// Destroy only takes effect at the end of the frame, so startLocation's transform is
			// still read below for the spawn position and rotation.
			Vector3 spawnPosition = startLocation.transform.position;
				
			Destroy(startLocation);
			
			Debug.Log("Start pos: " + spawnPosition);
				
			// Vehicle 0 names no prefab: the Inspector list of cars stays.
			if(vehicleToSpawn != "") {
				spawnedCar = Instantiate(Resources.Load("Prefabs/" + vehicleToSpawn), startLocation.transform.position, startLocation.transform.rotation) as GameObject; 
				// Whatever prefab was loaded, the spawned object is given the same name.
				spawnedCar.name = "BusHybrid";
				Cars = new CarControl[1];
				Cars[0] = spawnedCar.GetComponent<CarControl>();
				Cars[0].enabled = true;
				Cars[0].GetComponent<Rigidbody>().velocity = Vector3.zero;
			}
		}
	
		// Telemetry is optional; SelectCar and Update check it before use.
		m_CarTelemetry = GetComponent<CarTelemetry>();
		MainCameraCopy = MainCamera;
		m_currentCar = startupCar;
		// Only the upper bound is clamped: with 3 cars, startupCar 7 becomes 2.
		if(m_currentCar >= Cars.Length) m_currentCar = Cars.Length-1;
		
		// Disable every car first so that only the selected one reads input and shows fixed
		// cameras.
		for(int i = 0; i < Cars.Length; i ++){
			DisableCar(Cars[i]);
		}
		SelectCar(Cars[m_currentCar]);

		Screen.orientation = ScreenOrientation.LandscapeLeft;

	
		Debug.Log("!!!!!!!! SOUND SET");

		// Found after the cars are set up; Update reads its scale each frame and the handlers
		// rename it.
		MissionObject = GameObject.Find("_Main");
		
		ControlType = PlayerPrefs.GetInt("ControlType", 1);
		SteeringControl = PlayerPrefs.GetInt("SteeringControl", 0);
		EngineControl = PlayerPrefs.GetInt("EngineControl", 0);
		// Tilt sensitivity is stored as a percent; SendInput multiplies it by 0.01, so the default
		// 200 doubles the tilt.
		SteerTiltSensitivity = PlayerPrefs.GetInt("SteerTiltSensitivity", 200);
		
		// Values below 100 leave the far clip plane untouched in the block below.
		RenderingDistance = PlayerPrefs.GetInt("RenderingDistance", 350);
		DoRenderFog = GetBool("DoRenderFog", true);
		DoRenderSkidmarks = GetBool("DoRenderSkidmarks", true);
		DoAutoDetect = GetBool("DoAutoDetect", true);
		OptionVibrate = GetBool("OptionVibrate", false);
		OptionDamage = GetBool("OptionDamage", false);
		DisplayOptionTarget = GetBool("DisplayOptionTarget", true);
		DisplayOptionCompass = GetBool("DisplayOptionCompass", true);
		DisplayOptionMiles = GetBool("DisplayOptionMiles", true);
		DisplayOptionFPS = GetBool("DisplayOptionFPS", true);
		
		VersionType = PlayerPrefs.GetInt("VersionType", 0);
		FreeMode = false;
		// Modes 3 and 4 run without a mission, so the fire object is removed.
		if(MissionMode == 3 || MissionMode == 4) FreeMode = true;
		
		if(FreeMode == true) {
			GameObject fireObject = GameObject.Find("FireC");
			if(fireObject != null) Destroy(fireObject);
		}
			
		int LastMission = PlayerPrefs.GetInt("LastMission", 0);
		int LastLevel = PlayerPrefs.GetInt("LastLevel", 0);
		// Zero-padded to two digits: LastMission 3 and LastLevel 7 give "RenDist03_07".
		RenDistKey = "RenDist" + LastMission.ToString("00") + "_" + LastLevel.ToString("00");

		
		Debug.Log("DoRenderFog: " + DoRenderFog.ToString());
		Debug.Log("DoRenderSkidmarks: " + DoRenderSkidmarks.ToString());
		Debug.Log("DoAutoDetect: " + DoAutoDetect.ToString());
		Debug.Log("SteeringControl: " + SteeringControl.ToString());
		Debug.Log("EngineControl: " + EngineControl.ToString());
		Debug.Log("OptionVibrate: " + OptionVibrate.ToString());
		Debug.Log("OptionDamage: " + OptionDamage.ToString());
		Debug.Log("DisplayOptionTarget: " + DisplayOptionTarget.ToString());
		Debug.Log("DisplayOptionCompass: " + DisplayOptionCompass.ToString());
		Debug.Log("DisplayOptionMiles: " + DisplayOptionMiles.ToString());
		Debug.Log("DisplayOptionFPS: " + DisplayOptionFPS.ToString());
		Debug.Log("SteerTiltSensitivity: " + SteerTiltSensitivity.ToString());
		Debug.Log("LastMission: " + LastMission.ToString());
		Debug.Log("LastLevel: " + LastLevel.ToString());
		Debug.Log("FreeMode: " + FreeMode.ToString());
		Debug.Log("VersionType: " + VersionType.ToString());

		
		Units = PlayerPrefs.GetInt("Units", 1);		

		CameraObject = GameObject.Find("_MainCamera");
		if(CameraObject == null) Debug.LogError("Cannot find camera");
		
		// Places the camera above the car at the follow script's start height, with low height
		// damping that Update then raises gradually.
		CameraObject.transform.position = Cars[m_currentCar].transform.position + new Vector3(0, CameraObject.GetComponent<CamSmoothFollow>().initialHeight, 0);
		CameraObject.GetComponent<CamSmoothFollow>().heightDamping = 0.5f;

		
		// A set distance is capped: 1500 with MaxVisibilityRange 1000 gives a 1000 m clip plane.
		if(RenderingDistance >= 100) {
			CameraObject.camera.farClipPlane = RenderingDistance;
			if(CameraObject.camera.farClipPlane > MaxVisibilityRange) CameraObject.camera.farClipPlane = MaxVisibilityRange;
			Debug.Log("Clip distance set to " + CameraObject.camera.farClipPlane + " meters");
		}
		
		// With auto-detect the distance saved for this level (default 500) is restored; a value
		// under 150 is lifted to 150 and Update tunes it from there.
		if(DoAutoDetect == true && IsFoglevel == false){
			LocalRenderingDistance = PlayerPrefs.GetFloat(RenDistKey, 500f);
			if(LocalRenderingDistance >= 150f || LocalRenderingDistance < MaxVisibilityRange) CameraObject.camera.farClipPlane = LocalRenderingDistance;
			if(LocalRenderingDistance < 150f) {
				LocalRenderingDistance = 150f;
				RenderSettings.fog = false;
			}
		}
		else LocalRenderingDistance = RenderingDistance;
		
		// Fog is then set from the player's preference; fog levels override everything with a 100
		// m clip and fog on.
		RenderSettings.fog = DoRenderFog;
		if(IsFoglevel == true) {
			CameraObject.camera.farClipPlane = 100f;
			LocalRenderingDistance = 100f;
			RenderSettings.fog = true;
		}
		
		// Damage is enabled only on cars that have a CarDamage component; others are logged and
		// skipped.
		if(OptionDamage == true){
			Debug.Log("Enable damage on cars");
			Debug.Log("Cars num: " + Cars.Length.ToString());
			
			for(int c = 0; c < Cars.Length; c ++){
				Debug.Log(" - Car: " + Cars[c].name);
				if(Cars[c].GetComponent<CarDamage>() != null) {
					Cars[c].GetComponent<CarDamage>().enabled = true;
				}
				Debug.Log("   Car OK");
			}			
		}
		
		// Removes the skidmarks object when the player turned skidmarks off.
		if(!DoRenderSkidmarks) {
			DestroyImmediate(GameObject.Find("Skidmarks"));
			Debug.Log("Skidmarks destroyed");
		}
		
		// Mode 2 forces camera 0 and blocks camera switching, which also stops SetupJoysticks from
		// creating the camera button.
		if(MissionMode == 2){
			Debug.LogWarning("camera mode 1st");
			CameraObject.GetComponent<CameraControl>().DefaultCamera = 0;
			AllowCameraChange = 0;
		}

		// Connection state is decided per frame in Update; here only the manager and its input
		// component are looked up.
		MogaConnected = 0;
		mogaManagerObject = GameObject.Find("_MogaManager");
		if(mogaManagerObject != null) InputX = mogaManagerObject.GetComponent<Moga_Input>();

		// Runs after the settings above, since the widgets built depend on SteeringControl,
		// EngineControl, FreeMode and the display flags.
		StartCoroutine("SetupJoysticks");

		Screen.sleepTimeout = -1; //never sleep

		// Start frames at 1 so that OnGUI never divides by zero before the first Update.
		accum=0;
		frames=1; 

		Debug.Log("----------INIT COMPLETED----------");
	}
	
	/// <summary>
	/// Builds a touch widget from a GUITexture and a Joystick. An empty texture path skips loading.
	/// </summary>
	public virtual GameObject AddInterface (string name, int mode, string textureback, string texturefront, int pos) {		
		// Stays null when textureback is empty, so no background texture is assigned.
		Object textureBackTemp = null;
		
		if(textureback != "") textureBackTemp = Resources.Load(textureback);
		
		GameObject widget = new GameObject(name);
		widget.AddComponent("GUITexture");
		widget.AddComponent("Joystick");
		
		// Zero x/y scale makes the GUITexture size come from pixelInset alone; the 101×101 inset
		// is a default that the Joystick can move.
		widget.transform.localScale = new Vector3(0, 0, 1);
		
		if(textureBackTemp != null) widget.GetComponent<GUITexture>().texture = (Texture)textureBackTemp;
		
		widget.GetComponent<GUITexture>().pixelInset = new Rect(0, 200, 101, 101);

		widget.GetComponent<GUITexture>().enabled = true;
		
		// ControlMode sets the widget's behavior; SetupJoysticks passes 0 for buttons, 1 for the
		// wheel, 2 for the motor stick, 3 compass, 4 mirror and time, 5 health, 6 target and 7
		// gearbox.
		widget.GetComponent<Joystick>().ControlMode = mode;	
		widget.GetComponent<Joystick>().touchPad = true;		
		widget.GetComponent<Joystick>().enabled = true;
		

		Texture2D textureFrontTemp = null;
		if(texturefront != ""){
			textureFrontTemp = (Texture2D)Resources.Load(texturefront, typeof(Texture2D));
			if(textureFrontTemp == null) Debug.Log("!!! TEXTURE NOT FOUND !!!");
		}
				
		// Null when texturefront is empty or the load failed; the Joystick receives it either way.
		widget.GetComponent<Joystick>().texture = textureFrontTemp;
				
		widget.GetComponent<Joystick>().MaxWheelAngle = 180.0f;
		widget.GetComponent<Joystick>().PosIndex = pos;
		// Called last, after ControlMode, texture and PosIndex are set, so the Joystick starts
		// with its final configuration.
		widget.GetComponent<Joystick>().StartGame();
		
		return widget;
	}
	
	/// <summary>
	/// Builds the touch interface in three groups: fire-mode controls (created hidden), driving
	/// controls chosen by SteeringControl and EngineControl (recorded in guiControls so fire mode
	/// can hide them), and status widgets stacked by guiLevel. With the external controller
	/// connected, only the fire switch and status widgets are built.
	/// </summary>
	public virtual void SetupJoysticks() {
		Debug.Log("CREATE INTERFACE: " + SteeringControl.ToString());
		     
		// Created for every vehicle but hidden unless IsFireVehicle is set; Update toggles
		// FireMode with it.
		fireTouchSwitch = AddInterface("_TouchPadRight1", 0, "Textures/FireMode", "", 0);
		if(IsFireVehicle == 0) fireTouchSwitch.active = false;
		
		// MogaConnected was set to 0 in Start and is only refreshed in Update, so on this first
		// pass the touch controls are built.
		if(MogaConnected == 0) {
			fireTouchLeft = AddInterface("_TouchPadWheelL", 0, "Textures/WheelL", "", 0);
			fireTouchRight = AddInterface("_TouchPadWheelR", 0, "Textures/WheelR", "", 0);
			fireTouchUp = AddInterface("_TouchPadRight2", 0, "Textures/Gas", "", 0);
			fireTouchDown = AddInterface("_TouchPadRight3", 0, "Textures/Brake", "", 0);
			fireTouchSprinkle = AddInterface("_TouchPadRight4", 0, "Textures/Sprinkler", "", 0);

			// These water-gun controls stay hidden until FireMode shows them and hides the driving
			// widgets.
			fireTouchLeft.active = false;
			fireTouchRight.active = false;
			fireTouchUp.active = false;
			fireTouchDown.active = false;
			fireTouchSprinkle.active = false;		


			// Steering mode 2 (tilt) needs no widget, so it adds nothing here.
			if(SteeringControl == 0) {
				leftTouchWheelL = AddInterface("_TouchPadWheelL", 0, "Textures/WheelL", "", 0);
				guiControls[guiNum] = leftTouchWheelL;
				guiNum++;
				
				leftTouchWheelR = AddInterface("_TouchPadWheelR", 0, "Textures/WheelR", "", 0);
				guiControls[guiNum] = leftTouchWheelR;
				guiNum++;
			}
			else if(SteeringControl == 1) {
				leftTouchPad = AddInterface("_TouchPadLeft", 0, "Textures/Slider", "", 0);
				guiControls[guiNum] = leftTouchPad;
				guiNum++;
			}
			else if(SteeringControl == 3) {
				wheelTouchPad = AddInterface("_TouchPadWheel", 1, "Textures/wheel_base", "a", 0);
				guiControls[guiNum] = wheelTouchPad;
				guiNum++;
			}
			
			// Mode 0 uses three buttons, mode 1 pedals plus a gearbox and handle, and mode 2 a
			// single motor stick plus a gearbox; SendInput reads the matching fields.
			if(EngineControl == 0) {
				rightTouchPad2 = AddInterface("_TouchPadRight2", 0, "Textures/Gas", "", 0);
				guiControls[guiNum] = rightTouchPad2;
				guiNum++;
				rightTouchPad3 = AddInterface("_TouchPadRight3", 0, "Textures/Brake", "", 0);
				guiControls[guiNum] = rightTouchPad3;
				guiNum++;
				rightTouchPad4 = AddInterface("_TouchPadRight4", 0, "Textures/HandBrake", "", 0);
				guiControls[guiNum] = rightTouchPad4;
				guiNum++;
			}
			else if(EngineControl == 1) {
				rightTouchPad2 = AddInterface("_Gas", 0, "Textures/GasPedal", "", 0);
				guiControls[guiNum] = rightTouchPad2;
				guiNum++;
				
				rightTouchPad3 = AddInterface("_Brake", 0, "Textures/BrakePedal", "", 0);
				guiControls[guiNum] = rightTouchPad3;
				guiNum++;
				
				guiGearbox = AddInterface("_Gearbox", 7, "Textures/Gearbox", "Textures/Stick", 0);
				guiControls[guiNum] = guiGearbox;
				guiNum++;
				
				rightTouchPad4 = AddInterface("_Handbrake", 0, "Textures/HandBrakeHandle", "", 0);
				guiControls[guiNum] = rightTouchPad4;
				guiNum++;
			}
			else if(EngineControl == 2) {
				motorTouchPad = AddInterface("_TouchPadMotor", 2, "Textures/Power", "Textures/Stick", 0);
				guiControls[guiNum] = motorTouchPad;
				guiNum++;
				
				guiGearbox = AddInterface("_Gearbox2", 7, "Textures/Gearbox", "Textures/Stick", 0);
				guiControls[guiNum] = guiGearbox;
				guiNum++;
			}
		}
		
		// Each status widget that is shown takes the next slot, so hidden widgets leave no gap.
		int guiLevel = 0;
		
		if(showMirrorGui == true) {
			guiMirror = AddInterface("_Mirror", 4, "Textures/mirror", "", guiLevel);
			guiLevel++;
		}
		
		if(showTimeGui == true && FreeMode == false && MissionMode != 2) {
			guiTime = AddInterface("_Time", 4, "Textures/time", "Textures/dial", guiLevel);
			guiLevel++;
		}
		
		if(showHealthGui == true && FreeMode == false) {
			guiHealth = AddInterface("_Health", 5, "Textures/health", "Textures/dial", guiLevel);
			guiLevel++;
		}
		
		if(showCompassGui == true && DisplayOptionCompass == true) {
			guiCompass = AddInterface("_Compass", 3, "Textures/wheel_base", "Textures/compass", guiLevel);
			guiLevel++;
		}
		
		if(showTargetGui == true && DisplayOptionTarget == true && FreeMode == false) {
			guiTarget = AddInterface("_Target", 6, "Textures/target", "Textures/pointer", guiLevel);
			guiLevel++;
		}

		if(showSireneGui == true) {
			guiSirene = AddInterface("_SireneButton", 0, "Textures/sirene", "", guiLevel);
			guiLevel++;
		}

		if(showSuspensionGui == true) {
			guiSuspension = AddInterface("_SireneButton", 0, "Textures/SuspensionButton", "", guiLevel);
			guiLevel++;
		}
		
		// The slot is used even when the camera button is not created.
		if(AllowCameraChange == 1) guiCamera = AddInterface("_CamButton", 0, "Textures/camera", "", guiLevel);
		guiLevel++;

		if(showWantedGui == true) {
			guiWanted = AddInterface("_Wanted", 0, "Textures/Wanted", "", guiLevel);
			guiLevel++;
		}
									
		
			// The camera joystick is a scene object, not built here; it takes the slot after all
			// the widgets above.
			cameraJoystick = GameObject.Find("_TouchPadCamera");
			if(cameraJoystick == null)  Debug.LogError("Error finding object");
			else {
				cameraJoystick.transform.position = new Vector3(0.8f, 0.8f, 0);
				cameraJoystick.GetComponent<JoystickCamera>().StartGame(guiLevel);
				guiLevel++;
			}
				
		// The wanted icon is built but starts hidden.
		if(guiWanted != null) guiWanted.guiTexture.enabled = false;

		Debug.Log("CREATE INTERFACE DONE");
	}
	

	/// <summary>
	/// Per-frame flow: refresh controller state, run one-time camera setup, sample frame rate and
	/// retune clip distance, read mission state, send driving input, then handle the toggle keys
	/// and buttons. Most handlers assume m_Car, m_CarSettings and MissionObject are set.
	/// </summary>
	public virtual void  Update (){
		// Reset each frame and set again only when the manager reports a controller, so a
		// disconnect is seen at once.
		MogaConnected = 0;
		if(InputX != null && mogaManagerObject != null) {
			mogaManagerScript = mogaManagerObject.GetComponent<Moga_ControllerManager>();
			if(mogaManagerScript != null && mogaManagerScript.isControllerConnected() == true) {
				MogaConnected = 1;
				Debug.Log("Connected");
			}
		}
		
		// Runs once, on the first frame, after other objects have started and the camera's helpers
		// exist.
		if(FirstRun == 1) {
			FirstRun = 0;
			
			if(MirrorOnAtStartup == 1){
				MainCamera.ActivateMirrors();
				MirrorOnAtStartup = 0;
			}
			
			if(IsFireVehicle == 1 && GameObject.Find("FireCamPos3") != null && GameObject.Find("FireCamTarget1") != null){
				MainCamera.m_scrSmoothLookAtFromPos.pos = GameObject.Find("FireCamPos3").transform;
				MainCamera.m_scrSmoothLookAtFromPos.target = GameObject.Find("FireCamTarget1").transform;
			}
		}
		
		// Adds the frame's rate scaled by timeScale; at 60 fps and timeScale 1 each frame adds 60,
		// so the average OnGUI computes is 60.
		accum+= Time.timeScale / Time.deltaTime;
		++frames;

		// Height damping rises 0.02 per frame from 0.5 and stops at or just above 10, about 475
		// frames later, so the camera starts soft and stiffens.
		if(CameraObject != null && CameraObject.GetComponent<CamSmoothFollow>().heightDamping < 10f) CameraObject.GetComponent<CamSmoothFollow>().heightDamping = CameraObject.GetComponent<CamSmoothFollow>().heightDamping + 0.02f;
		
		// Every 200 frames the clip distance is retuned from fps, then the window resets.
		if(frames == 200) {			
			FPSCheck++;
			
			if(FPSCheck >= 1) {		
				if(CameraObject == null) CameraObject = GameObject.Find("_MainCamera");
				// Skipped in fog levels and in slow motion, where the scaled rate would read low.
				if(DoAutoDetect == true && IsFoglevel == false && Time.timeScale > 0.5f){
					// Steps of 10%: below 20 fps, 500 m becomes 450 m; above 30 fps, 500 m becomes
					// 550 m. Between 20 and 30 the distance holds.
					if(fps < 20 && LocalRenderingDistance > 150f) LocalRenderingDistance = LocalRenderingDistance * 0.9f;
					if(fps > 30 && LocalRenderingDistance < MaxVisibilityRange) LocalRenderingDistance = LocalRenderingDistance * 1.1f;
					if(LocalRenderingDistance < 150f) {
						LocalRenderingDistance = 150f;
						RenderSettings.fog = false;
					}
					
					if(LocalRenderingDistance > MaxVisibilityRange) LocalRenderingDistance = MaxVisibilityRange;
					
					// The clip plane and the saved value change only when the distance moves, so a
					// steady distance is not written each window.
					if(LocalRenderingDistance != CameraObject.camera.farClipPlane) {
						CameraObject.camera.farClipPlane = LocalRenderingDistance;
						Debug.Log("FPS Check: " + fps + " Set dist to:" + LocalRenderingDistance.ToString("0") + "m");

						PlayerPrefs.SetFloat(RenDistKey, LocalRenderingDistance);
					}
				}
			}
			
			accum=0;
			frames = 0; 
		}
		
		// MissionObject's scale doubles as a status channel; the float x and y are truncated, so
		// 1.9 reads as 1.
		if(MissionObject != null) {
			MissionStatus = (int)MissionObject.transform.localScale.x;
			MissionMenuIndex = (int)MissionObject.transform.localScale.y;
		}
		
		// Camera look axes from the controller are only read on Android with a connected
		// controller; otherwise the last values remain.
		if(Application.platform == RuntimePlatform.Android && MogaConnected == 1 && InputX != null) {
			MogaHorizontal = Moga_Input.GetAxis("LookHorizontal");
			MogaVertical = Moga_Input.GetAxis("LookVertical");
		}
		
		// Send input to car controller
		if(m_CarSettings != null && !m_CarSettings.externalInput)
			m_bBrakeRelease = SendInput(m_Car, reverseRequiresStop, m_bBrakeRelease);


		// When this object is upside down (up.y below -0.9) and the car is nearly still, it is set
		// upright on its yaw and lifted 1.6 units.
		if(transform.up.y < -0.9f && PlayerCarSpeed < 0.01f) {
			transform.localEulerAngles = new Vector3(0, transform.localEulerAngles.y, 0);

			transform.position = transform.position + new Vector3(0,1.6f,0);
			
			Debug.Log("Reset My Car");
		}

		
		// Car customs
		bool shift = Input.GetKey(KeyCode.LeftShift);
		if(!shift) {
			shift = Input.GetKey(KeyCode.RightShift);
		}
		
		// Start or Select on the controller renames MissionObject to "Menu".
		if(InputX != null)
		if(mogaManagerScript != null && MogaConnected == 1 && Moga_Input.GetKeyDown(mogaManagerScript.p1ButtonStart) || Moga_Input.GetKeyDown(mogaManagerScript.p1ButtonSelect)) MissionObject.name = "Menu";

		if(Input.GetKeyDown(KeyCode.P))
			Debug.Break();
		
		// T toggles between normal speed and slowTime.
		if(Input.GetKeyDown(KeyCode.T))
			if(Time.timeScale < 1.0f) Time.timeScale = 1.0f;
			else Time.timeScale = slowTime;
			
		// E gives the payload an instant upward velocity change of 6.
		if(Input.GetKeyDown (KeyCode.E) && Payload)        
			Payload.AddForce(new Vector3(0,6,0), ForceMode.VelocityChange);
		
		// R without shift reloads scene 0; with shift, R makes the car bounce instead.
		if(Input.GetKeyDown(KeyCode.R) &&  shift == false) Application.LoadLevel(0);
		
		if(Input.GetKeyDown(KeyCode.PageUp)) SwitchCar(-1);
		if(Input.GetKeyDown(KeyCode.PageDown)) SwitchCar(+1);
		
		
		// Water-gun mode toggles on a new touch, on the J key or on controller Y; it swaps the
		// visible widget sets and switches between camera 5 and the saved driving camera.
		if(IsFireVehicle == 1) {
			bool fireIsDown = fireTouchSwitch.GetComponent<Joystick>().IsFingerDown();			
			// fireTouchSwitch is always created in SetupJoysticks, so a fire vehicle can read it
			// here.
			if((!fireIsLastDown && fireIsDown == true) || Input.GetKeyDown(KeyCode.J) || (MogaConnected == 1 && Moga_Input.GetKeyDown(mogaManagerScript.p1ButtonY)) ) {
				FireMode = !FireMode;
				if(MogaConnected == 0 && fireTouchSprinkle != null) {
					fireTouchSprinkle.active = FireMode;
					fireTouchLeft.active = FireMode;
					fireTouchRight.active = FireMode;
					fireTouchUp.active = FireMode;
					fireTouchDown.active = FireMode;
					for (int i = 0; i < guiNum; i++) guiControls[i].active = !FireMode;
				}
				
				if(FireMode == true) {
					LastDrivingCamera = MainCamera.m_currCamera;
					MainCamera.SwitchTo(5);
					MissionObject.name = "Mode: Watergun";
				}
				
				if(FireMode == false){
					MainCamera.SwitchTo(LastDrivingCamera);
					MissionObject.name = "Mode: Driving";
				}
			}
			fireIsLastDown = fireIsDown;			
		}
		
		// Aiming and firing only work on a car with a gun while water-gun mode is on. Pitch (RotY)
		// moves 22 degrees a second and is kept at about -45 to 0; yaw (RotX) moves 24 degrees a
		// second with no limit.
		if(m_Car.fireGun == 1 && FireMode == true) {
			// Positive pitch steps are only taken while RotY is below 0, so it can overshoot by
			// one frame's step at most.
			if(Input.GetKey(KeyCode.End) || (fireTouchDown != null && fireTouchDown.GetComponent<Joystick>().IsFingerDown()) ) {
				if(m_Car.RotY < 0) m_Car.RotY = m_Car.RotY + 22*Time.deltaTime;
				m_Car.FiregunUp.transform.localRotation = Quaternion.Euler(m_Car.RotY, 0, 0);
			}
			if(Input.GetKey(KeyCode.Home) || (fireTouchUp != null && fireTouchUp.GetComponent<Joystick>().IsFingerDown()) ) {
				if(m_Car.RotY > -45) m_Car.RotY = m_Car.RotY - 22*Time.deltaTime;
				m_Car.FiregunUp.transform.localRotation = Quaternion.Euler(m_Car.RotY, 0, 0);
			}
			
			// The controller's horizontal axis scales the yaw rate, for example full deflection
			// gives 24 degrees a second.
			if(MogaConnected == 1 && InputX != null && Application.platform == RuntimePlatform.Android && Moga_Input.GetAxis("Horizontal") != 0) {
				m_Car.RotX = m_Car.RotX + 24*Moga_Input.GetAxis("Horizontal")*Time.deltaTime;
				m_Car.FiregunSide.transform.localRotation = Quaternion.Euler(0, m_Car.RotX, 0);
			}
			
			if(MogaConnected == 1 && InputX != null && Application.platform == RuntimePlatform.Android && Moga_Input.GetAxis("Vertical") < 0) {
				if(m_Car.RotY > -45) m_Car.RotY = m_Car.RotY + 22*Moga_Input.GetAxis("Vertical")*Time.deltaTime;
				m_Car.FiregunUp.transform.localRotation = Quaternion.Euler(m_Car.RotY, 0, 0);
			}
			
			if(MogaConnected == 1 && InputX != null && Application.platform == RuntimePlatform.Android && Moga_Input.GetAxis("Vertical") > 0) {
				if(m_Car.RotY < 0) m_Car.RotY = m_Car.RotY + 22*Moga_Input.GetAxis("Vertical")*Time.deltaTime;
				m_Car.FiregunUp.transform.localRotation = Quaternion.Euler(m_Car.RotY, 0, 0);
			}
			
			if(Input.GetKey(KeyCode.F) || (fireTouchLeft != null && fireTouchLeft.GetComponent<Joystick>().IsFingerDown()) ) {
				m_Car.RotX = m_Car.RotX - 24*Time.deltaTime;
				m_Car.FiregunSide.transform.localRotation = Quaternion.Euler(0, m_Car.RotX, 0);
			}
			if(Input.GetKey(KeyCode.G) || (fireTouchRight != null && fireTouchRight.GetComponent<Joystick>().IsFingerDown()) ) {
				m_Car.RotX = m_Car.RotX + 24*Time.deltaTime;
				m_Car.FiregunSide.transform.localRotation = Quaternion.Euler(0, m_Car.RotX, 0);
			}
			
			// A shot is fired only when the car's FixedUpdateCounter exceeds 2; it is reset on
			// each shot, which spaces the water balls out.
			if(Input.GetKey(KeyCode.H) || (fireTouchSprinkle != null && fireTouchSprinkle.GetComponent<Joystick>().IsFingerDown()) || (MogaConnected == 1 && Moga_Input.GetKey(mogaManagerScript.p1ButtonL3)) || (MogaConnected == 1 && Moga_Input.GetKey(mogaManagerScript.p1ButtonB)) ) {			
				if(m_Car.FixedUpdateCounter > 2){
					m_Car.FixedUpdateCounter = 0;
					
					// The index moves before use and wraps at ParticlesCount, so with 100 slots
					// the slots run 1, 2, …, 99, 0, 1.
					ParticlesIndex++;
					if(ParticlesIndex >= ParticlesCount) ParticlesIndex = 0;
					
					// An empty slot is filled once from the resource; later passes move the
					// existing ball back to the nozzle and clear its motion.
					if(Particles[ParticlesIndex] == null) Particles[ParticlesIndex] = Instantiate(Resources.Load("Effects/WaterBall"), m_Car.FiregunHead.transform.position, m_Car.FiregunHead.transform.rotation) as GameObject;
					else {
						Particles[ParticlesIndex].active = true;
						Particles[ParticlesIndex].transform.position = m_Car.FiregunHead.transform.position;
						Particles[ParticlesIndex].transform.rotation = m_Car.FiregunHead.transform.rotation;
						Particles[ParticlesIndex].rigidbody.velocity = Vector3.zero;
						Particles[ParticlesIndex].rigidbody.angularVelocity = Vector3.zero;
					}

					Particles[ParticlesIndex].rigidbody.AddRelativeForce(new Vector3(0, 0, 20), ForceMode.VelocityChange);
				}
			}
		}
		
		// Return stops the car, sets it upright on its yaw and lifts it 1.6 units.
		if(Input.GetKeyDown (KeyCode.Return)) {
			m_Car.rigidbody.velocity = Vector3.zero;
			m_Car.rigidbody.angularVelocity = Vector3.zero;
			m_Car.transform.localEulerAngles = new Vector3(0, m_Car.transform.localEulerAngles.y, 0);
			m_Car.transform.position = m_Car.transform.position + new Vector3(0,1.6f,0);
		}

		if(Input.GetKeyDown(KeyCode.R)) {
			if(shift) {
				CarDamage c = m_Car.GetComponent<CarDamage>();
				if(c) c.DoBounce();
			}
		}
		
		// Toggle ABS, TC, ESP, TCS
		if(Input.GetKeyDown(KeyCode.Alpha1))
			m_CarSettings.abs = !m_CarSettings.abs;
		if(Input.GetKeyDown(KeyCode.Alpha2))
			m_CarSettings.tc = !m_CarSettings.tc;
		if(Input.GetKeyDown(KeyCode.Alpha3))
			m_CarSettings.esp = !m_CarSettings.esp;
		
		// tractionAxle only increases here; any wrapping is left to CarSettings.
		if(Input.GetKeyDown(KeyCode.Alpha4))
			m_CarSettings.tractionAxle++;
		// Key 5 and the suspension button both cycle stabilizerMode 0 to 4 and back to 0, naming
		// the mode on MissionObject.
		if(Input.GetKeyDown(KeyCode.Alpha5))  {
			m_CarSettings.stabilizerMode++;
			
			if(m_CarSettings.stabilizerMode > 4) m_CarSettings.stabilizerMode = 0;
			if(m_CarSettings.stabilizerMode == 0) MissionObject.name = "Suspension: Auto";
			if(m_CarSettings.stabilizerMode == 1) MissionObject.name = "Suspension: Offroad";
			if(m_CarSettings.stabilizerMode == 2) MissionObject.name = "Suspension: Comfort";
			if(m_CarSettings.stabilizerMode == 3) MissionObject.name = "Suspension: Sport";
			if(m_CarSettings.stabilizerMode == 4) MissionObject.name = "Suspension: Off";
		}
		
		// The button exists only when showSuspensionGui was set at setup.
		if(guiSuspension != null) {
			bool suspensionIsDown = guiSuspension.GetComponent<Joystick>().IsFingerDown();
			if(!suspensionIsLastDown && suspensionIsDown == true) {
				m_CarSettings.stabilizerMode++;
				if(m_CarSettings.stabilizerMode > 4) m_CarSettings.stabilizerMode = 0;
				if(m_CarSettings.stabilizerMode == 0) MissionObject.name = "Suspension: Auto";
				if(m_CarSettings.stabilizerMode == 1) MissionObject.name = "Suspension: Offroad";
				if(m_CarSettings.stabilizerMode == 2) MissionObject.name = "Suspension: Comfort";
				if(m_CarSettings.stabilizerMode == 3) MissionObject.name = "Suspension: Sport";
				if(m_CarSettings.stabilizerMode == 4) MissionObject.name = "Suspension: Off";
			}
			suspensionIsLastDown = suspensionIsDown;
		}
		
		if(Input.GetKeyDown(KeyCode.I))
			m_CarSettings.externalInput = !m_CarSettings.externalInput;
		
		// All camera handling waits for a camera controller.
		if(MainCamera) {
			bool cameraIsDown = false;
			if(guiCamera != null) cameraIsDown = guiCamera.GetComponent<Joystick>().IsFingerDown();
			// C, a new touch on the camera button or controller A changes camera, but only when
			// AllowCameraChange is 1.
			if(Input.GetKeyDown (KeyCode.C) || ((!camIsLastDown && cameraIsDown == true) || (MogaConnected == 1 && Moga_Input.GetKeyDown(mogaManagerScript.p1ButtonA)))) if(AllowCameraChange == 1) {
				if(m_Car.fireGun == 1 && FireMode == true) {
					// In water-gun mode the four fire views cycle 0 to 3; view 3 looks at the fire
					// when "FireC" exists and back at the truck when it does not.
					MainCamera.m_currFireCamera = MainCamera.m_currFireCamera + 1;
					if(MainCamera.m_currFireCamera > 3) MainCamera.m_currFireCamera = 0;
					
					MainCamera.SwitchTo(5);
					
					if(MainCamera.m_currFireCamera == 0) {
						MissionObject.name = "1. Side view";
						
						MainCamera.m_scrSmoothLookAtFromPos.pos = GameObject.Find("FireCamPos3").transform;
						MainCamera.m_scrSmoothLookAtFromPos.target = GameObject.Find("FireCamTarget1").transform;
					}
					
					if(MainCamera.m_currFireCamera == 1) {
						MissionObject.name = "2. Ladder top view";
						
						MainCamera.m_scrSmoothLookAtFromPos.pos = GameObject.Find("FireCamPos2").transform;
						MainCamera.m_scrSmoothLookAtFromPos.target = GameObject.Find("FireCamTarget1").transform;
					}
					
					if(MainCamera.m_currFireCamera == 2) {
						MissionObject.name = "3. Perspective";
						
						MainCamera.m_scrSmoothLookAtFromPos.pos = GameObject.Find("FireCamPos1").transform;
						MainCamera.m_scrSmoothLookAtFromPos.target = GameObject.Find("FireCamTarget1").transform;
					}
					
					if(MainCamera.m_currFireCamera == 3 && GameObject.Find("FireC") != null) {
						MissionObject.name = "4. Look at fire";
						
						MainCamera.m_scrSmoothLookAtFromPos.pos = GameObject.Find("FireCamPos2").transform;
						MainCamera.m_scrSmoothLookAtFromPos.target = GameObject.Find("FireC").transform;
					}
					
					if(MainCamera.m_currFireCamera == 3 && GameObject.Find("FireC") == null) {
						MissionObject.name = "4. Look at truck";
						
						MainCamera.m_scrSmoothLookAtFromPos.pos = GameObject.Find("FireCamTarget1").transform;
						MainCamera.m_scrSmoothLookAtFromPos.target = GameObject.Find("FireCamPos3").transform;
					}
				}
				else {
					// Outside water-gun mode the main camera steps to its next view and the name
					// reports it; indices above 4 leave the name unchanged.
					MainCamera.Next();
					if(MainCamera.m_currCamera == 0) MissionObject.name = "1. Vehicle camera";
					else if(MainCamera.m_currCamera == 1) MissionObject.name = "2. Follow camera";
					else if(MainCamera.m_currCamera == 2) MissionObject.name = "3. Orbit camera";
					else if(MainCamera.m_currCamera == 3) MissionObject.name = "4. Look At camera";
					else if(MainCamera.m_currCamera == 4) MissionObject.name = "5. Static camera";
				}
			}
			camIsLastDown = cameraIsDown;
			if(Input.GetKeyDown (KeyCode.F1)) MainCamera.SwitchTo(0);
			if(Input.GetKeyDown (KeyCode.F2)) MainCamera.SwitchTo(1);
			if(Input.GetKeyDown (KeyCode.F3)) MainCamera.SwitchTo(2);
			if(Input.GetKeyDown (KeyCode.F4)) MainCamera.SwitchTo(3);
			if(Input.GetKeyDown (KeyCode.F5)) MainCamera.SwitchTo(4);
			if(Input.GetKeyDown (KeyCode.F6)) MainCamera.SwitchTo(5);
			
			if(Input.GetKeyDown(KeyCode.M))
				MainCamera.ToggleMap();
				
			if(Input.GetKeyDown(KeyCode.N) || (MogaConnected == 1 && Moga_Input.GetKeyDown(mogaManagerScript.p1ButtonX)) ) MainCamera.ToggleMirrors();
			if(guiMirror != null) {
				bool mirrorIsDown = guiMirror.GetComponent<Joystick>().IsFingerDown();
				if(!mirrorIsLastDown && mirrorIsDown == true) MainCamera.ToggleMirrors();
				mirrorIsLastDown = mirrorIsDown;
			}
		}
		
		if(Input.GetKeyDown (KeyCode.V))
			m_CarCameras.Next();
			
		if(m_CarTelemetry && Input.GetKeyDown (KeyCode.B))
			if(!shift) m_CarTelemetry.Enabled = !m_CarTelemetry.Enabled;
			else m_CarTelemetry.Curves = !m_CarTelemetry.Curves;


		// Menu or Z swaps between cameras 0 and 1, but only when camera changes are allowed.
		if(AllowCameraChange == 1)
		if( Input.GetKeyDown(KeyCode.Menu) || Input.GetKeyDown(KeyCode.Z) ) {
			if(MainCamera.m_currCamera == 1)
				MainCamera.SwitchTo(0);
			else
				MainCamera.SwitchTo(1);
		}
		
		// F12 toggles soft shadows and image effects together.
		if(Input.GetKeyDown (KeyCode.F12)){
			if(MainLight.light.shadows != LightShadows.None){
					MainLight.light.shadows = LightShadows.None;
					MainCamera.enableImageEffects = false;
			}
			else {
				MainLight.light.shadows = LightShadows.Soft;
				MainCamera.enableImageEffects = true;
			}
		}
	}

	/// <summary>
	/// Any positive iDir steps forward and any other value steps back, with wraparound: with 3
	/// cars, index 2 stepping forward goes to 0. With fewer than two cars nothing changes.
	/// </summary>
	public virtual void  SwitchCar ( int iDir  ){         
        if(Cars.Length < 2) return;
        
		DisableCar(Cars[m_currentCar]);
		m_currentCar += (int)Mathf.Sign(iDir);
		if(m_currentCar < 0)
			m_currentCar = Cars.Length - 1;
		else if (m_currentCar >= Cars.Length)
			m_currentCar = 0;
		SelectCar(Cars[m_currentCar]);
	}
	
	/// <summary>
	/// Parks a car: no throttle, full brake, ABS bypassed and user input off. Start and SwitchCar
	/// call it before selecting another car.
	/// </summary>
	public virtual void  DisableCar ( CarControl Car  ){         
		CarCameras cameras = Car.GetComponent<CarCameras>();
		cameras.showFixedCams = false;
		Car.motorInput = 0;
		Car.brakeInput = 1;
		CarSettings settings = Car.GetComponent<CarSettings>();
		if(settings) settings.bypassABS = true;
		Car.readUserInput = false;

	}
	
	/// <summary>
	/// Makes Car the driven one and caches its settings, cameras and sound; the car it replaces
	/// becomes the secondary target of the main camera.
	/// </summary>
	public virtual void  SelectCar ( CarControl Car  ){         
		// Skipped on the first call from Start, when no car was selected before.
		if(m_Car)
		{
			MainCamera.Target2 = m_CarCameras.CameraLookAtPoint;
			m_SecondaryCar = m_Car;
		}

		// These cached components are used every frame; a car without CarSettings or CarCameras
		// would fail on the lines below.
		m_Car = Car;
		m_CarSettings = m_Car.GetComponent<CarSettings>();
		m_CarCameras = m_Car.GetComponent<CarCameras>();
		m_CarSound = m_Car.GetComponent<CarSound>();

		if(MainCamera)
			MainCamera.Target = m_Car.transform;
		m_CarCameras.showFixedCams = true;
		m_CarSettings.bypassABS = false;
		if(m_CarTelemetry)
			m_CarTelemetry.Target = Car;
	}
	
	/// <summary>
	/// Turns the frame's input into steer, motor, brake and handbrake values on Car and returns the
	/// brake-release flag, which the caller passes back next frame. Input comes from the keyboard
	/// axes on non-Android platforms and from the controller or the touch widget for the current
	/// mode on Android. Overrides then apply (level start, fire mode, mission end), and one of four
	/// gear schemes maps up and down into Motor and Brake.
	/// </summary>
	public static bool SendInput(CarControl Car, bool reverseRequiresStop, bool brakeRelease) {
		DoBrake = false;
        // ControlType is overwritten to 4 on every call.
        ControlType = 4; //fixed

        // up and down split the vertical axis into two 0..1 values: -0.6 gives up 0 and down 0.6.
        float steering = Mathf.Clamp(Input.GetAxis("Horizontal"), -1, 1);
		float up = Mathf.Clamp(Input.GetAxis("Vertical"), 0, 1);
		float down = -1*Mathf.Clamp(Input.GetAxis("Vertical"), -1, 0);
		float handbrake = Mathf.Clamp(Input.GetAxis("Jump"), 0, 1);
		float motor = 0;
					
	        // In desktop build use WASD, but in a mobile platform use gyro accelerometer

			if(Application.platform != RuntimePlatform.Android) {
							         
		         if(down > 0.5f) DoBrake = true;
	         }
	         else {
	         	// Leftward/rightward movement              
            	if(MogaConnected == 1) {
	            	// D-pad, shoulder and trigger buttons override the stick with full lock; later
	            	// checks win when two are held.
	            	steering = Mathf.Clamp(MogaHorizontal, -1, 1);
					if(Moga_Input.GetKey(mogaManagerScript.p1ButtonDPadRight)) steering = 1;
					if(Moga_Input.GetKey(mogaManagerScript.p1ButtonDPadLeft)) steering = -1;
					
					if(Moga_Input.GetKey(mogaManagerScript.p1ButtonL2)) steering = -1;
					if(Moga_Input.GetKey(mogaManagerScript.p1ButtonR2)) steering = 1;
					if(Moga_Input.GetKey(mogaManagerScript.p1ButtonL1)) steering = -1;
					if(Moga_Input.GetKey(mogaManagerScript.p1ButtonR1)) steering = 1;
				}
            	else if(SteeringControl == 3) steering = -Mathf.Clamp(wheelTouchPad.GetComponent<Joystick>().position.x, -1, 1);
            	else if(SteeringControl == 2) {
            		float steer = 0;
            		// Tilt is scaled and then squared with its sign kept: sensitivity 200 and tilt
            		// 0.3 give 0.6, then 0.36, so small tilts steer gently.
            		float tilting = SteerTiltSensitivity * 0.01f;
					steer = Input.acceleration.x * tilting;
					steering = (steer*steer) * Mathf.Sign(steer);
					steering = Mathf.Clamp(steering, -1f, 1f);
				}
				else if(SteeringControl == 1) steering = Mathf.Clamp(leftTouchPad.GetComponent<Joystick>().position.x, -1, 1);
				else if(SteeringControl == 0) {
					// Button steering is all or nothing; when both are held the right button wins.
					if(leftTouchWheelL.GetComponent<Joystick>().IsFingerDown()) steering = -1;
					if(leftTouchWheelR.GetComponent<Joystick>().IsFingerDown()) steering = 1;
				}
				
				// Forward/backward movement
				if(MogaConnected == 1) {
	            	// The stick is inverted, and any negative value also lights the brakes.
	            	motor = -MogaVertical;
	            	if(Moga_Input.GetKey(mogaManagerScript.p1ButtonDPadUp)) motor = 1;
					if(Moga_Input.GetKey(mogaManagerScript.p1ButtonDPadDown)) motor = -1;
	            	
	            	if(motor < 0) DoBrake = true;
	            	
	            	// Any handbrake source sets full handbrake and cuts motor.
	            	handbrake = 0;
	            	if(MogaHandbrake == 1) {
						handbrake = 1f;
						motor = 0;
					}
					if(Moga_Input.GetKey(mogaManagerScript.p1ButtonR3)) {//handbrake
						handbrake = 1f;
						motor = 0;
					}
					if(Moga_Input.GetKey(mogaManagerScript.p1ButtonB)){//handbrake
						handbrake = 1f;
						motor = 0;					
					}	
				}
				else if(EngineControl == 0) {
					if(rightTouchPad2.GetComponent<Joystick>().IsFingerDown()) motor = 1;
					if(rightTouchPad3.GetComponent<Joystick>().IsFingerDown()) { motor = -1; DoBrake = true; }
					if(rightTouchPad4.GetComponent<Joystick>().IsFingerDown()) handbrake = 1;
				}
				else if(EngineControl == 1) {
					if(guiGearbox != null) {
						bool gearIsDown = guiGearbox.GetComponent<Joystick>().IsFingerDown();
						// A new press on the gearbox widget flips gearDir between 1 and -1; its
						// name is set to the current direction.
						if(!gearIsLastDown && gearIsDown == true) {
							if(Car.gearDir == 1) Car.gearDir = -1;
							else Car.gearDir = 1;
						}
						gearIsLastDown = gearIsDown;
						guiGearbox.name = Car.gearDir.ToString();
					}
				}
				else if(EngineControl == 2) {
					// Motor stick: above 0.7 is full throttle; 0 to 0.7 scales by 1/0.7 (0.5 gives
					// about 0.71); -0.33 to 0 triples (-0.2 gives -0.6); -0.5 to -0.33 is full
					// brake; below -0.5 is handbrake. Exactly 0.7 matches no branch and passes
					// through as 0.7.
					motor = motorTouchPad.GetComponent<Joystick>().position.y;
					if(motor > 0.7f) motor = 1f;
					else if (motor >= 0 && motor < 0.7f) motor = motor*1.4285715f;
					else if (motor >= -0.33f && motor < 0) motor = 3 * motor;
					else if (motor >= -0.5f && motor < -0.33f) { motor = -1; DoBrake = true; }
					else if (motor < -0.5f) { motor = 0; handbrake = 1; }

					if(guiGearbox != null) {
						bool gearIsDown = guiGearbox.GetComponent<Joystick>().IsFingerDown();
						if(!gearIsLastDown && gearIsDown == true) {
							if(Car.gearDir == 1) Car.gearDir = -1;
							else Car.gearDir = 1;
						}
						gearIsLastDown = gearIsDown;
						guiGearbox.name = Car.gearDir.ToString();
					}
				}
				
				// Touch and controller results are folded back into up and down so the gear logic
				// below treats every source the same way.
				up = Mathf.Clamp(motor, 0, 1 );
				down = -1 * Mathf.Clamp(motor, -1, 0);
			}


			// During the level's first second the car is held with the handbrake and no throttle.
			if(Time.timeSinceLevelLoad < 1.0f) {
				up = 0;
				down = 0;
				handbrake = 1f;
			}
			
			// In water-gun mode the car is held still so that aiming does not drive it.
			if(FireMode == true) {
				up = 0;
				down = 0;
				handbrake = 1f;
				steering = 0;
			}
			
			// Once MissionStatus reaches 1 the car is braked and steered fully to one side.
			if(MissionStatus >= 1) {
				up = 0;
				down = 0;
				handbrake = 1f;
				steering = -1f;
			}
			
			// Determine if the car is currently going forwards or backwards using velocity and facing directions
            float velocity = Vector3.Dot(Car.rigidbody.velocity, Car.transform.forward);
            // Sideways speed and spin are measured so that a gear flip is only allowed when the
            // car is not sliding or turning.
            float dirV = Vector3.Dot(Car.rigidbody.velocity, Car.transform.right);
            float dirA  = Car.rigidbody.angularVelocity.magnitude;
            // Squared values are compared with GEARSPEEDMIN, so the test speed is its square root.
            float velsq = velocity*velocity;
            dirV *= dirV;

			// Let's do the magic here
            float Motor, Brake;
            // Both start at zero, so a branch that sets neither leaves the car coasting.
            Motor = Brake = 0;
			// Stop-to-reverse scheme: near standstill with no input, the brake releases and gear
			// goes neutral; the next input picks the direction. While moving, the opposite pedal
			// brakes.
			if(reverseRequiresStop == true && EngineControl == 0) {			
				// Release braking control if the player has stopped, that way when the velocity
				// is still the same sign as controller input they shouldn't be moving
				if(velsq < GEARSPEEDMIN && up == 0 && down == 0) {
					// Neutral plus released brake lets the next press choose forward or reverse.
					brakeRelease = true;
					Car.gearInput = 0;
				}
				
		        if(brakeRelease) {
		        
					// From standstill, down selects reverse and up selects forward; up wins when
					// both are held.
					if(velsq < GEARSPEEDMIN) {
						if(down > 0) Car.gearInput = -1;
						if(up > 0) Car.gearInput = 1;
					}
					else if(dirV < GEARSPEEDMIN && dirA < GEARSPEEDMIN) {
						// When moving straight without spin, the gear is matched to the travel
						// direction as soon as any pedal is pressed.
						if(velocity > 0 && Car.gearInput <= 0) {
							if(up > 0 || down > 0) 	Car.gearInput = 1;
						}
						if(velocity < 0 && Car.gearInput >= 0) {
							if(up > 0 || down > 0) 	Car.gearInput = -1;
						}
					}
				}
				// In reverse the pedals swap: down drives backward and up brakes.
				if(Car.gearInput < 0) {
					Motor = down;
					Brake = up;
				}
				else {
					Motor = up;
					Brake = down;
				}
				//if brakes are being applied don't let brake release
				if(Brake > 0) brakeRelease = false;
			} else if(EngineControl == 1) {
				// Pedal mode reads the buttons and arrow keys directly, and gearDir from the
				// gearbox widget chooses the gear.
				if(Car.gearDir == 1) {
					Car.gearInput = 1;
					up = 0;
					down = 0;
					if(rightTouchPad2.GetComponent<Joystick>().IsFingerDown() || Input.GetKey(KeyCode.UpArrow)) up = 1;
					if(rightTouchPad3.GetComponent<Joystick>().IsFingerDown() || Input.GetKey(KeyCode.DownArrow)) { down = 1; DoBrake = true; }
					if(rightTouchPad4.GetComponent<Joystick>().IsFingerDown()) handbrake = 1;
					Motor = up;
					Brake = down;
				}
				else {
					// Reverse caps throttle at 0.8.
					Car.gearInput = -1;
					
					Motor = 0;
					Brake = 0;
					
					// rightTouchPad2 to 4 are only created in engine modes 0 and 1, so this branch
					// relies on that setup.
					if(rightTouchPad2.GetComponent<Joystick>().IsFingerDown() || Input.GetKey(KeyCode.UpArrow)) Motor = 0.8f;
					if(rightTouchPad3.GetComponent<Joystick>().IsFingerDown() || Input.GetKey(KeyCode.DownArrow)) { Brake = 1; DoBrake = true; }
					if(rightTouchPad4.GetComponent<Joystick>().IsFingerDown()) handbrake = 1;
				}
			} else if(EngineControl == 2) {			
				// Motor-stick mode: a positive stick drives and a negative stick brakes, in the
				// direction chosen by gearDir.
				if(Car.gearDir == 1) {
					Car.gearInput = 1;
					
					up = motor;
					down = 0;
					
					if(motor > 0){
						Motor = motor;
						Brake = 0;
					}
					if(motor < 0){
						Motor = 0;
						Brake = -motor;
					}
					
					if(Brake != 0) DoBrake = true;
				}
				else {
					// Reverse uses the same mapping as forward with gearInput set to -1.
					Car.gearInput = -1;
					
					if(motor > 0){
						Motor = motor;
						Brake = 0;
					}
					if(motor < 0){
						Motor = 0;
						Brake = -motor;
					}
					
					if(Brake != 0) DoBrake = true;
				}
			} else  {
				// Default scheme, with no stop needed: moving forward faster than 0.2 keeps
				// forward gear; otherwise down above 0.2 drives in reverse and up drives forward.
				// Small inputs only set the gear.
				if(velocity > GEARSPEEDMIN) {
					Car.gearInput = 1;
					Motor = up;
					Brake = down;
				}
				else if(velocity <= GEARSPEEDMIN && down > GEARSPEEDMIN) {
					Car.gearInput = -1;
					Motor = down;
					Brake = 0;
				}
				else if(up > GEARSPEEDMIN && down <= 0) {
					Car.gearInput = 1;
					Motor = up;
					Brake = 0;
				}
				else if(up > GEARSPEEDMIN) Car.gearInput = 1;
				else if(down > GEARSPEEDMIN) Car.gearInput = -1;
				else Car.gearInput = 0;
				brakeRelease = false;
			}

            // Apply the inputs
            Car.steerInput = steering;
            Car.motorInput = Motor;
            Car.brakeInput = Brake;			
			Car.handbrakeInput = handbrake;
			
			// Child renderers are only walked when the brake state changes; each child named
			// "LightBack" follows DoBrake.
			if(DoBrake != BrakeLights) {
				BrakeLights = DoBrake;
				
				// Includes the car's own transform and all descendants, active or not.
				Transform[] ComponentList = Car.GetComponentsInChildren<Transform>();
				for(int i = 0; i < ComponentList.Length; i++){
					if(ComponentList[i].name == "LightBack") ComponentList[i].renderer.enabled = DoBrake;
				}
			}
			
			// The caller must keep this value and pass it in next frame, or the release state is
			// lost.
			return brakeRelease;
	}
	
	/// <summary>
	/// Converts fractions of the screen to pixels: on 1920×1080, (0.54, 0.98) starts at x 1036.8, y
	/// 1058.4.
	/// </summary>
	Rect ScrRect (float x, float y, float wd, float ht) { //x,y format of 0.0 - 1.0
		return new Rect(x*Screen.width, y*Screen.height, wd*Screen.width, ht*Screen.height);
	}
	
	/// <summary>
	/// Draws an empty box and then a label in textColor.
	/// </summary>
	void GUIBoxedText (Rect pos, string text, GUIStyle textStyle, Color textColor) {
		GUI.Box(pos, "");        	
		// The style is shared, so its color is restored after drawing to avoid tinting later
		// labels.
		Color savedColor = textStyle.normal.textColor;
		textStyle.normal.textColor = textColor;
		GUI.Label(pos, text, textStyle);
		textStyle.normal.textColor = savedColor;   
    }
	
	/// <summary>
	/// Increments a static counter that other code can read; no exit is counted.
	/// </summary>
	public virtual void  OnTriggerEnter ( Collider other  ){         
		IsInTrigger++;
	}
	
	public virtual void  OnTriggerExit ( Collider other  ){         
	}
	
	public virtual void SetupControl(){
	}
	
	/// <summary>
	/// Draws the fps line and the speed and gear readout, and updates PlayerCarSpeed and the
	/// compass and target widgets. All of this stops in slow motion or pause, so PlayerCarSpeed
	/// then keeps its last value.
	/// </summary>
	public virtual void OnGUI(){
		// With timeScale below 1, fps is not computed either, so Update's auto-tuning keeps the
		// last reading.
		if(Time.timeScale < 1f) return;
		
		Rect speedoRect = ScrRect(0.54f, 0.98f, 0.35f, 0.2f);
		
		// The average of the per-frame rates summed in Update; frames is guarded so 0 never
		// divides.
		fps = accum / (frames > 0 ? frames : 1);
		sFPS = fps.ToString("0");
		// The fps line is drawn only in normal play, with no mission status or menu, and shows the
		// current clip distance next to it.
		if(frames > 2 && MissionStatus == 0 && MissionMenuIndex == 0 && DisplayOptionFPS == true) GUI.Label(new Rect(speedoRect.x + 115, speedoRect.y - 10, 80, 30), sFPS + " fps " + LocalRenderingDistance.ToString("0") + "m", TextStyle);
		
		// Everything below is drawn only when guiEnabled is set.
		if(!guiEnabled) return;
		
		GUI.skin = guiSkin;
		
		CarControl Car = getSelectedCar();
		
		// Speed is measured only along the car's forward and right axes, so vertical motion is
		// ignored.
		float speed = new Vector2(Vector3.Dot(Car.rigidbody.velocity, Car.transform.forward), Vector3.Dot(Car.rigidbody.velocity, Car.transform.right)).magnitude;
		PlayerCarSpeed = speed;
		
		// The compass turns against the car's yaw; the target widget receives the speed as its
		// angle.
		if(guiCompass != null) guiCompass.GetComponent<Joystick>().angle = -m_Car.transform.localEulerAngles.y;
		if(guiTarget != null) guiTarget.GetComponent<Joystick>().angle = PlayerCarSpeed;
		
		string gearText = null;
		int gear = 0;
		// Gear comes from the sound component when there is one, where negative shows "R" and zero
		// "N"; otherwise the car's gear is used.
		if(m_CarSound) {
			gear = m_CarSound.currentGear;
			gearText = gear > 0 ? gear.ToString() : (gear < 0 ? "R" : "N");
		}
		else {
			gear = Car.gearInput;
			gearText = Car.getGear();
		}
		
		if(MissionMenuIndex == 0) {
			if(!DisplayOptionMiles) {
				// Converts m/s to km/h (×3.6) or mph (×2.237): 10 m/s shows 36 km/h or 22 mph.
				GUI.Label(new Rect(speedoRect.x + 35, speedoRect.y - 50, 70, 40), string.Format("{0:0.}", speed * 3.6f), BigTextStyle);
				GUI.Label(new Rect(speedoRect.x + 35 - 2, speedoRect.y - 10, 70, 30), "km/h", TextStyle);
			}
			else {
				GUI.Label(new Rect(speedoRect.x + 35, speedoRect.y - 50, 70, 40), string.Format("{0:0.}", speed * 2.237f), BigTextStyle);
				GUI.Label(new Rect(speedoRect.x + 35 - 2, speedoRect.y - 10, 70, 30), "mph", TextStyle);
			}
			
			// The gear box is red in reverse, green in a forward gear and white in neutral.
			GUIBoxedText(new Rect(speedoRect.x, speedoRect.y - 50, 33, 44), gearText + " ", BigTextStyle, gear < 0 ? Color.red : (gear > 0 ? Color.green : Color.white));
		}
	}
}
