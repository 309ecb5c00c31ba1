using UnityEngine;

/// <summary>
/// The vehicle's own camera points: the point that cameras aim at and the fixed views on the car,
/// which the vehicle camera uses.
/// </summary>
[System.Serializable]
public class CarCameras : MonoBehaviour {
	
	public bool showFixedCams = false;
	public Transform CameraLookAtPoint = null;
	public Transform[] FixedCameras = new Transform[0];
	public int CurrentFixedCamera = 0;
	
	public virtual void Next(){
		if(!showFixedCams || FixedCameras.Length == 0) return;
		CurrentFixedCamera++;
		if(CurrentFixedCamera >= FixedCameras.Length) CurrentFixedCamera = 0;
	}
}
