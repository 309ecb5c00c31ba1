using UnityEngine;

/// <summary>
/// Damage of a vehicle. Collisions add to it while the component is enabled; DoBounce repairs it.
/// </summary>
[System.Serializable]
public class CarDamage : MonoBehaviour {
	
	public float damage = 0.0f;
	// Impacts slower than this (m/s) do no damage.
	public float minImpactSpeed = 2.0f;
	
	// Collision messages reach disabled components too, so the check is made here.
	public virtual void OnCollisionEnter(Collision collision){
		if(!enabled) return;
		float impact = collision.relativeVelocity.magnitude;
		if(impact > minImpactSpeed) damage += impact - minImpactSpeed;
	}
	
	public virtual void DoBounce(){
		damage = 0.0f;
	}
}
