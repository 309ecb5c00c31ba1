/*
 * Each GUI pass while Enabled is set and Target is assigned, draws a box of the target car's
 * steering, motor, brake and handbrake inputs and its gear; Curves adds a speed line when the car
 * has a rigidbody.
 */
using UnityEngine;

/// <summary>
/// Shows the target car's inputs and gear on screen while enabled; Curves adds its speed.
/// </summary>
[System.Serializable]
public class CarTelemetry : MonoBehaviour {
	
	public bool Enabled = false;
	public bool Curves = false;
	public CarControl Target = null;
	
	public virtual void OnGUI(){
		if(!Enabled || Target == null) return;
		
		// The box is 90 pixels tall for three lines, or 110 when Curves adds a fourth at y 120.
		GUI.Box(new Rect(10, 40, 220, Curves ? 110 : 90), "Telemetry");
		GUI.Label(new Rect(20, 60, 200, 20), "Steer " + Target.steerInput.ToString("0.00") + "  Motor " + Target.motorInput.ToString("0.00"));
		GUI.Label(new Rect(20, 80, 200, 20), "Brake " + Target.brakeInput.ToString("0.00") + "  Handbrake " + Target.handbrakeInput.ToString("0.00"));
		GUI.Label(new Rect(20, 100, 200, 20), "Gear " + Target.getGear());
		if(Curves && Target.rigidbody != null) GUI.Label(new Rect(20, 120, 200, 20), "Speed " + Target.rigidbody.velocity.magnitude.ToString("0.0") + " m/s");
	}
}
