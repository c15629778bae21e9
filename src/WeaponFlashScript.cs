/*
 * Flash restarts a 0.4-second muzzle flash that spins and swells then shrinks, while the gun
 * camera springs from a recoiled pose back to rest.
 */
using UnityEngine;

public class WeaponFlashScript : MonoBehaviour {

	private const float timeout = 0.4f;

	public GameObject GunCamera;
	private float counter = 0;

	public void Flash(){
		counter = 0;
		audio.Play();
	}

	void Start () {
		counter = timeout;
		transform.localScale = new Vector3(0.0f, 0.0f, 0.0f);
	}
	
	void Update () {
		if (counter >= timeout) {
			transform.localScale = new Vector3(0, 0, 0);
			return;
		}
		counter += Time.deltaTime;

		transform.RotateAround(transform.up, Time.deltaTime * 10);

		float s = counter / timeout;
		GunCamera.transform.localPosition = new Vector3(0, 0, 1 - s);
		GunCamera.transform.localEulerAngles = new Vector3((1 - s) * 20, 0, 0);

		// A parabola on 0..1: at counter 0.2, s goes 0.5, 0, 1, then doubles to a scale of 2.
		s = -1 + 2 * s;
		s = 1 - s*s;
		s *= 2;
		transform.localScale = new Vector3(s, s, s);
	}
}
