using UnityEngine;

/// <summary>
/// Keeps the camera distance behind and initialHeight above CameraControl's Target, easing its
/// height at heightDamping per second.
/// </summary>
[System.Serializable]
public class CamSmoothFollow : MonoBehaviour {
	
	public float distance = 10.0f;
	public float initialHeight = 5.0f;
	public float heightDamping = 2.0f;
	
	private CameraControl m_Control = null;
	
	public virtual void LateUpdate(){
		if(m_Control == null) m_Control = GetComponent<CameraControl>();
		if(m_Control == null || !m_Control.Target) return;
		
		Transform target = m_Control.Target;
		float height = Mathf.Lerp(transform.position.y, target.position.y + initialHeight, heightDamping * Time.deltaTime);
		Vector3 behind = Quaternion.Euler(0, target.eulerAngles.y, 0) * Vector3.forward;
		Vector3 position = target.position - behind * distance;
		transform.position = new Vector3(position.x, height, position.z);
		transform.LookAt(target);
	}
}
