// Stand-in of the Moga controller SDK (a device, not the maker's code): the manager and the input
// component that CarMain reads, answering from a controller state that the host sets.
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

// Buttons and sticks, set by the host as the keyboard's are (see Input).
public class Moga_Input : MonoBehaviour
{
	static Keys keys = new Keys();

	public static bool GetKey(KeyCode k) { return keys.GetKey(k); }
	public static bool GetKeyDown(KeyCode k) { return keys.GetKeyDown(k); }
	public static float GetAxis(string name) { return keys.GetAxis(name); }

	public static void Press(KeyCode k) { keys.Press(k); }
	public static void Hold(KeyCode k) { keys.Hold(k); }
	public static void Release(KeyCode k) { keys.Release(k); }
	public static void SetAxis(string name, float value) { keys.SetAxis(name, value); }
	public static void Reset() { keys.Reset(); Moga_ControllerManager.Connected = false; }
}
