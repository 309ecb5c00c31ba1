using UnityEngine;

/// <summary>
/// Damage of a vehicle. Collisions add to it while the component is enabled; DoBounce repairs it.
/// </summary>
[System.Serializable]
public class CarDamage : MonoBehaviour {
	
	// The sum of the impact speeds (m/s) taken.
	public float damage = 0.0f;
	
	// Collision messages reach disabled components too, so the check is made here.
	public virtual void OnCollisionEnter(Collision collision){
		if(!enabled) return;
		damage += collision.relativeVelocity.magnitude;
	}
	
	public virtual void DoBounce(){
		damage = 0.0f;
	}
}
