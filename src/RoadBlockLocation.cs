using UnityEngine;

/// <summary>
/// A roadblock marker in the scene: a place where CopCar may respawn a car to wait for the player.
/// </summary>
public class RoadBlockLocation : MonoBehaviour {
	
	public Vector3 Position;
	public Quaternion Rotation;
	
	void Start () {
		Position=transform.position;
		Rotation=transform.rotation;
		CopCar.RoadBlockLocations.Add(this);
	}
	
	void OnDestroy () {
		CopCar.RoadBlockLocations.Remove(this);
	}
}
