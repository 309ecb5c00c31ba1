/*
 * Moves the main camera in LateUpdate according to the view number. View 0 uses the target car's
 * fixed points, view 2 circles its look-at point, and view 3 only turns toward that point. Views 1
 * and 5 are placed by CamSmoothFollow and SmoothLookAtFromPos, which SwitchTo enables for them,
 * and view 4 is not moved here. The first Update applies DefaultCamera.
 */
using UnityEngine;

/// <summary>
/// The main camera's views: 0 vehicle, 1 follow, 2 orbit, 3 look-at, 4 static (Next cycles
/// these) and 5 water cannon; the map and mirror views are turned on and off here.
/// </summary>
[System.Serializable]
[RequireComponent(typeof(SmoothLookAtFromPos))]
public class CameraControl : MonoBehaviour {
	
	public Transform Target = null;
	public Transform Target2 = null;
	
	// The view when play begins, taken on the first frame.
	public int DefaultCamera = 1;
	public int m_currCamera = 1;
	public int m_currFireCamera = 0;
	
	public bool enableImageEffects = true;
	
	public GameObject MapView = null;
	public GameObject MirrorView = null;
	
	public float OrbitSpeed = 20.0f;
	public float OrbitDistance = 12.0f;
	
	public SmoothLookAtFromPos m_scrSmoothLookAtFromPos = null;
	
	private bool m_bStarted = false;
	private float m_OrbitAngle = 0.0f;
	
	public virtual void Awake(){
		if(m_scrSmoothLookAtFromPos == null) m_scrSmoothLookAtFromPos = GetComponent<SmoothLookAtFromPos>();
	}
	
	public virtual void Next(){
		// Next wraps from 4 to 0, so view 5 is reached only through SwitchTo(5).
		SwitchTo(m_currCamera >= 4 ? 0 : m_currCamera + 1);
	}
	
	public virtual void SwitchTo(int camera){
		m_currCamera = camera;
		CamSmoothFollow follow = GetComponent<CamSmoothFollow>();
		if(follow) follow.enabled = m_currCamera == 1;
		m_scrSmoothLookAtFromPos.enabled = m_currCamera == 5;
	}
	
	public virtual void ToggleMap(){
		if(MapView) MapView.SetActive(!MapView.activeSelf);
	}
	
	public virtual void ToggleMirrors(){
		if(MirrorView) MirrorView.SetActive(!MirrorView.activeSelf);
	}
	
	public virtual void ActivateMirrors(){
		if(MirrorView) MirrorView.SetActive(true);
	}
	
	public virtual void Update(){
		if(!m_bStarted) {
			m_bStarted = true;
			SwitchTo(DefaultCamera);
		}
	}
	
	public virtual void LateUpdate(){
		if(!Target) return;
		
		CarCameras cameras = Target.GetComponent<CarCameras>();
		Transform lookAt = (cameras && cameras.CameraLookAtPoint) ? cameras.CameraLookAtPoint : Target;
		
		if(m_currCamera == 0) {
			// CurrentFixedCamera is used without a range check. With no fixed points, the camera
			// sits 1.5 m up from the target, turned as the target is.
			if(cameras && cameras.FixedCameras.Length > 0 && cameras.FixedCameras[cameras.CurrentFixedCamera]) {
				transform.position = cameras.FixedCameras[cameras.CurrentFixedCamera].position;
				transform.rotation = cameras.FixedCameras[cameras.CurrentFixedCamera].rotation;
			}
			else {
				transform.position = Target.position + Target.up * 1.5f;
				transform.rotation = Target.rotation;
			}
		}
		else if(m_currCamera == 2) {
			m_OrbitAngle += OrbitSpeed * Time.deltaTime;
			// The angle grows by OrbitSpeed degrees a second. At 90 degrees, the offset (0, 3,
			// -12) puts the camera 12 m to the -x side and 3 m up.
			transform.position = lookAt.position + Quaternion.Euler(0, m_OrbitAngle, 0) * new Vector3(0, 3, -OrbitDistance);
			transform.LookAt(lookAt);
		}
		else if(m_currCamera == 3) {
			transform.LookAt(lookAt);
		}
	}
}
