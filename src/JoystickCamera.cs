using UnityEngine;

/// <summary>
/// The camera touch pad from the scene; CarMain lays it out in a HUD slot.
/// </summary>
[System.Serializable]
[RequireComponent(typeof(GUITexture))]
public class JoystickCamera : MonoBehaviour {
	
	public virtual void StartGame(int slot){
		Joystick.Place(guiTexture, Joystick.SlotRect(slot));
	}
}
