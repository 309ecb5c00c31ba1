using UnityEngine;

/// <summary>
/// A touch widget built by CarMain.AddInterface: a button or pad, the steering wheel, the motor
/// pad, a HUD dial or the gearbox. Its GUITexture shows the back picture; the front picture is
/// drawn on it, turned by angle.
/// </summary>
[System.Serializable]
[RequireComponent(typeof(GUITexture))]
public class Joystick : MonoBehaviour {
	
	// 0 button or pad, 1 wheel, 2 motor pad, 3 compass, 4-6 dials, 7 gearbox.
	public int ControlMode = 0;
	public bool touchPad = true;
	public Texture2D texture = null;
	public float MaxWheelAngle = 180.0f;
	public int PosIndex = 0;
	public float angle = 0.0f;
	// The finger's offset from the widget's centre, -1..1 on x and y.
	public Vector2 position = Vector2.zero;
	
	public static int Size = 101;
	public static int Gap = 110;
	
	// Driving controls sit at the screen's bottom edges by name, the first place nearest the edge.
	// Widgets of one name share a place, so the water-cannon controls take the driving ones'.
	static string[] LeftPlaces = new string[] {"_TouchPadWheelL _TouchPadLeft _TouchPadWheel", "_TouchPadWheelR"};
	static string[] RightPlaces = new string[] {"_TouchPadRight2 _Gas _TouchPadMotor", "_TouchPadRight3 _Brake _Gearbox2", "_TouchPadRight4 _Gearbox", "_Handbrake", "_TouchPadRight1"};
	
	/// <summary>
	/// HUD widgets go in a row along the top edge, slot by slot.
	/// </summary>
	public static Rect SlotRect(int slot){
		return new Rect(10 + slot * Gap, Screen.height - Size - 10, Size, Size);
	}
	
	static int PlaceOf(string[] places, string name){
		for(int i = 0; i < places.Length; i++) if((" " + places[i] + " ").Contains(" " + name + " ")) return i;
		return -1;
	}
	
	public virtual void StartGame(){
		int left = PlaceOf(LeftPlaces, gameObject.name);
		int right = PlaceOf(RightPlaces, gameObject.name);
		Rect r = SlotRect(PosIndex);
		if(left >= 0) r = new Rect(10 + left * Gap, 10, Size, Size);
		if(right >= 0) r = new Rect(Screen.width - Size - 10 - right * Gap, 10, Size, Size);
		Place(guiTexture, r);
	}
	
	/// <summary>
	/// Sets the GUITexture's pixelInset so that it covers the screen rect r from its position.
	/// </summary>
	public static void Place(GUITexture gui, Rect r){
		Vector3 p = gui.transform.position;
		gui.pixelInset = new Rect(r.x - p.x * Screen.width, r.y - p.y * Screen.height, r.width, r.height);
	}
	
	public virtual bool IsFingerDown(){
		Vector2 offset;
		return FindFinger(out offset);
	}
	
	bool FindFinger(out Vector2 offset){
		offset = Vector2.zero;
		if(!gameObject.activeInHierarchy || !guiTexture.enabled) return false;
		Rect r = guiTexture.GetScreenRect();
		foreach(Touch touch in Input.touches) {
			if(r.Contains(touch.position)) {
				offset = new Vector2(Mathf.Clamp((touch.position.x - r.center.x) / (r.width * 0.5f), -1, 1), Mathf.Clamp((touch.position.y - r.center.y) / (r.height * 0.5f), -1, 1));
				return true;
			}
		}
		return false;
	}
	
	public virtual void Update(){
		Vector2 offset;
		FindFinger(out offset);
		// Pads spring back to the centre when the finger lifts.
		if(ControlMode == 0 || ControlMode == 1 || ControlMode == 2) position = offset;
		if(ControlMode == 1) angle = -position.x * MaxWheelAngle;
	}
	
	public virtual void OnGUI(){
		if(texture == null || !guiTexture.enabled) return;
		Rect r = guiTexture.GetScreenRect();
		Rect onScreen = new Rect(r.x, Screen.height - r.y - r.height, r.width, r.height);
		// CarMain names the gearbox after its direction: the stick stands up for "1", down for "-1".
		if(ControlMode == 7) onScreen.y += (gameObject.name == "-1" ? 0.25f : -0.25f) * r.height;
		Matrix4x4 saved = GUI.matrix;
		GUIUtility.RotateAroundPivot(angle, onScreen.center);
		GUI.DrawTexture(onScreen, texture);
		GUI.matrix = saved;
	}
}
