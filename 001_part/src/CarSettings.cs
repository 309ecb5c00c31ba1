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
	
	// 0 rear, 1 front, 2 all wheels; CarMain steps it and it wraps here.
	public int tractionAxle = 0;
	// 0 auto, 1 offroad, 2 comfort, 3 sport, 4 off.
	public int stabilizerMode = 0;
	
	public virtual void Update(){
		if(tractionAxle > 2) tractionAxle = 0;
	}
}
