/*
 * Pulses the light's intensity between 0 and 0.5 along a sine wave.
 */
using UnityEngine;

public class TurretLightScript : MonoBehaviour {
	
	void Update() {
		float value = (Mathf.Sin(Time.time * 50) + 1) * 0.25f;
		
		light.intensity = value;
	}
}
