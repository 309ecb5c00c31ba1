using UnityEngine;

/// <summary>
/// Puts the camera at pos, looking at target. CameraControl enables it for the water-cannon view.
/// </summary>
[System.Serializable]
public class SmoothLookAtFromPos : MonoBehaviour {
	
	public Transform pos = null;
	public Transform target = null;
	
	public virtual void LateUpdate(){
		if(pos) transform.position = pos.position;
		if(target) transform.LookAt(target);
	}
}
