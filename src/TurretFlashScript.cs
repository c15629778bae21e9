/*
 * Pulses the scale between 0 and 0.05 while spinning about the up axis.
 */
using UnityEngine;

public class TurretFlashScript : MonoBehaviour {
	
	void Update() {
		float scale = (Mathf.Sin(Time.time * 50) + 1) * 0.025f;
		transform.localScale = new Vector3(scale,scale,scale);
		transform.RotateAround(transform.up, Time.deltaTime*10);
	}
}
