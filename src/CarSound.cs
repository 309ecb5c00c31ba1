using UnityEngine;

/// <summary>
/// The engine sound of a vehicle. Its gear follows the car's, and the HUD shows it.
/// </summary>
[System.Serializable]
public class CarSound : MonoBehaviour {
	
	public int currentGear = 0;
	
	private CarControl m_Car = null;
	
	public virtual void Update(){
		if(m_Car == null) m_Car = GetComponent<CarControl>();
		if(m_Car != null) currentGear = m_Car.getGearNumber();
	}
}
