/*
 * Once the gun is acquired, this handles the mouse. A right click reverts the map. Left clicks
 * pick two objects tagged "bender" in turn. When their integer positions share two axes, it asks
 * LevelLoader to shift the range between them on the third axis. Sound plays on success.
 */
using UnityEngine;

public class WeaponManager : MonoBehaviour {

	public GameObject globalScript;
	public GameObject weaponFlash;
	public GameObject bendGuides;
	public GameObject weaponCamera;

	private Transform firstBender;

	void Start () {
	
	}
	
	void Update () {
		// Until the gun is acquired, the weapon camera stays hidden and clicks are ignored.
		if (LevelLoader.GUN_AQUIRED) {
			weaponCamera.active = true;
		} else {
			weaponCamera.active = false;
			return;
		}

		if (Input.GetMouseButtonDown(1)){
			if (globalScript.GetComponent<LevelLoader>().RevertMap()) {
				audio.Play();
			}
			bendGuides.SetActiveRecursively(false);
			// A right click also cancels a pending first pick.
			firstBender = null;
		}

		if (Input.GetMouseButtonDown(0)) {
			RaycastHit hit;
			// The ray ignores layer 10.
			int layerMask = ~(1 << 10);
			if (Physics.Raycast(transform.position, transform.forward, out hit, Mathf.Infinity, layerMask)
			    && hit.transform.tag == "bender") {
				weaponFlash.GetComponent<WeaponFlashScript>().Flash();
				if (firstBender == null) {
					firstBender = hit.transform;
					bendGuides.SetActiveRecursively(true);
					bendGuides.transform.position = hit.transform.position;
				} else if (hit.transform != firstBender.transform) {
					// The casts drop the fractional part, so only integer positions are compared.
					int x = (int)firstBender.transform.position.x;
					int y = (int)firstBender.transform.position.y;
					int z = (int)firstBender.transform.position.z;
					int x2 = (int)hit.transform.position.x;
					int y2 = (int)hit.transform.position.y;
					int z2 = (int)hit.transform.position.z;

					bool succ = false;
					// Each branch requires two matching axes. If the picks differ on more than one
					// axis, nothing shifts, but the selection is still cleared.
					if (y == y2 && z == z2) {
						succ = globalScript.GetComponent<LevelLoader>().ShiftX(System.Math.Min(x, x2), System.Math.Max(x, x2));
					} else if (x == x2 && z == z2) {
						succ = globalScript.GetComponent<LevelLoader>().ShiftY(System.Math.Min(y, y2), System.Math.Max(y, y2));
					} else if (y == y2 && x == x2) {
						succ = globalScript.GetComponent<LevelLoader>().ShiftZ(System.Math.Min(z, z2), System.Math.Max(z, z2));
					}
					if (succ){
						audio.Play();
					}
					bendGuides.SetActiveRecursively(false);
					firstBender = null;
				} else {
					// Clicking the same bender again keeps it selected.
					Debug.Log("same");
				}
			}
		}



	}
}
