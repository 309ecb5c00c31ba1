using UnityEngine;

/// <summary>
/// The vehicle's controller: holds the inputs that CarMain sends, the gear they select and, on a
/// fire vehicle, the water cannon's parts and aim.
/// </summary>
[System.Serializable]
public class CarControl : MonoBehaviour {
	
	public float steerInput = 0.0f;
	public float motorInput = 0.0f;
	public float brakeInput = 0.0f;
	public float handbrakeInput = 0.0f;
	
	// -1 reverse, 0 neutral, 1 forward. gearDir is the touch gearbox's choice: 1 forward, -1 reverse.
	public int gearInput = 0;
	public int gearDir = 1;
	
	// CarMain clears it on every car: the cars then take the input that CarMain sends.
	public bool readUserInput = false;
	
	public int fireGun = 0;
	public float RotX = 0.0f;
	public float RotY = 0.0f;
	public GameObject FiregunUp = null;
	public GameObject FiregunSide = null;
	public GameObject FiregunHead = null;
	public int FixedUpdateCounter = 0;
	
	// Forward speeds in m/s at which the gearbox shifts up to the next gear.
	public float[] GearSpeeds = new float[] {8f, 16f, 25f, 35f};
	
	private int m_gear = 0;
	
	public virtual int getGearNumber(){
		return m_gear;
	}
	
	public virtual string getGear(){
		return m_gear > 0 ? m_gear.ToString() : (m_gear < 0 ? "R" : "N");
	}
	
	public virtual void FixedUpdate(){
		FixedUpdateCounter++;
		
		if(gearInput < 0) m_gear = -1;
		else if(gearInput == 0) m_gear = 0;
		else {
			float speed = rigidbody != null ? Mathf.Abs(Vector3.Dot(rigidbody.velocity, transform.forward)) : 0f;
			m_gear = 1;
			for(int i = 0; i < GearSpeeds.Length; i++) if(speed > GearSpeeds[i]) m_gear = i + 2;
		}
	}
}
