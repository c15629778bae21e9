/*
 * Aims the turret at the player every frame with a small random jitter and casts a ray along its
 * forward axis. Once the ray has stayed on an object tagged "player" for over a second, it turns
 * on the effects and sound and calls Hit on the camera's CustomMouseLook at random intervals.
 * SetPlayer and SetCamera supply the targets; with no player the turret stays idle.
 */
using UnityEngine;

public class TurretScript : MonoBehaviour {

	private const float delay = 1.0f;

	public Transform Effects;
	
	private Transform cameraController;
	
	private Transform player;

	private float delayCounter = 0.0f;

	private bool isHitting = false;

	private float hitCounter = 0.0f;
	private float hitDelay = 0.8f;

	void Start () {
		audio.volume = 0.0f;
	}

	public void SetPlayer(Transform pl){
		player = pl;
	}

	public void SetCamera(Transform cam){
		cameraController = cam;
	}

	void Update () {

		isHitting = false;

		hitCounter += Time.deltaTime;

		if (player == null) {
			return;
		}

		Vector3 v = player.transform.position;
		// Aims 0.2 units above the player's pivot.
		v.y += 0.2f;

		Vector3 orient = v - transform.position;

		Quaternion q = Quaternion.FromToRotation(Vector3.forward, orient);
		RaycastHit hit;
		// Adds up to 0.1 degrees of random pitch and yaw and clears any roll.
		q.eulerAngles = new Vector3(q.eulerAngles.x + Random.Range(-0.1f, 0.1f), q.eulerAngles.y + Random.Range(-0.1f, 0.1f), 0.0f);
		transform.localRotation = q;

		if (Physics.Raycast(transform.position, transform.forward, out hit)) {
			if (hit.transform.tag == "player") {
				delayCounter += Time.deltaTime;

				if (delayCounter > delay) {
					Effects.gameObject.SetActiveRecursively(true);
					isHitting = true;
					audio.volume = 1.0f;
				}
			} else {
				// Any other hit resets the one-second lock-on.
				delayCounter = 0;
				Effects.gameObject.SetActiveRecursively(false);
				isHitting = false;
				audio.volume = 0.0f;
			}
		}


		// With hitDelay 0.8, hits come every 0.4 to 0.8 seconds.
		if (isHitting && hitCounter >= Random.Range(0.5f, 1f) * hitDelay) {
			hitCounter = 0;
			cameraController.GetComponent<CustomMouseLook>().Hit();
		}

	}
}
