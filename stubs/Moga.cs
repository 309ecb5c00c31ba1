// Stand-in of the Moga controller SDK (a device, not the maker's code): the manager and the input
// component that CarMain reads, answering from a controller state that the host sets.
using System.Collections.Generic;
using UnityEngine;

public class Moga_ControllerManager : MonoBehaviour
{
	public static bool Connected;
	public KeyCode p1ButtonA = KeyCode.JoystickButton0, p1ButtonB = KeyCode.JoystickButton1;
	public KeyCode p1ButtonX = KeyCode.JoystickButton2, p1ButtonY = KeyCode.JoystickButton3;
	public KeyCode p1ButtonL1 = KeyCode.JoystickButton4, p1ButtonR1 = KeyCode.JoystickButton5;
	public KeyCode p1ButtonL2 = KeyCode.JoystickButton6, p1ButtonR2 = KeyCode.JoystickButton7;
	public KeyCode p1ButtonL3 = KeyCode.JoystickButton8, p1ButtonR3 = KeyCode.JoystickButton9;
	public KeyCode p1ButtonStart = KeyCode.JoystickButton10, p1ButtonSelect = KeyCode.JoystickButton11;
	public KeyCode p1ButtonDPadUp = KeyCode.JoystickButton12, p1ButtonDPadDown = KeyCode.JoystickButton13;
	public KeyCode p1ButtonDPadLeft = KeyCode.JoystickButton14, p1ButtonDPadRight = KeyCode.JoystickButton15;

	public bool isControllerConnected() { return Connected; }
}

// Buttons: Press (down and held on the next frame), Hold, Release; sticks: SetAxis.
public class Moga_Input : MonoBehaviour
{
	static HashSet<KeyCode> held = new HashSet<KeyCode>();
	static Dictionary<KeyCode, int> downFrame = new Dictionary<KeyCode, int>();
	static Dictionary<string, float> axes = new Dictionary<string, float>();

	public static bool GetKey(KeyCode k) { return held.Contains(k) || GetKeyDown(k); }
	public static bool GetKeyDown(KeyCode k) { return downFrame.TryGetValue(k, out int f) && f == Time.frameCount; }
	public static float GetAxis(string name) { return axes.TryGetValue(name, out float v) ? v : 0; }

	public static void Press(KeyCode k) { downFrame[k] = Time.frameCount + 1; }
	public static void Hold(KeyCode k) { if (held.Add(k)) downFrame[k] = Time.frameCount + 1; }
	public static void Release(KeyCode k) { held.Remove(k); }
	public static void SetAxis(string name, float value) { axes[name] = value; }
	public static void Reset() { held.Clear(); downFrame.Clear(); axes.Clear(); Moga_ControllerManager.Connected = false; }
}
