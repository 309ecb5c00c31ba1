using UnityEngine;

/// <summary>
/// Driving aids and set-up of a vehicle, toggled by CarMain's keys.
/// </summary>
[System.Serializable]
public class CarSettings : MonoBehaviour {
	
	public bool abs = true;
	public bool tc = true;
	public bool esp = true;
	
	// While set, CarMain sends no input to this car.
	public bool externalInput = false;
	public bool bypassABS = false;
	
	// The driven axle; CarMain steps it.
	public int tractionAxle = 0;
	// 0 auto, 1 offroad, 2 comfort, 3 sport, 4 off.
	public int stabilizerMode = 0;
}
