/*
 * Resets the player through BloodScript after a fall below y -30. Touching an "ender" trigger
 * advances the level and reloads the game scene, and touching a "gunner" removes it and marks the
 * gun as acquired.
 */
using UnityEngine;

public class PlayerScript : MonoBehaviour {
	
	public GameObject FlashLayer;
	public GameObject BloodLayer;

	void FixedUpdate() {
		// reset the state if we fall for some reason
		if (transform.position.y < -30) {
			BloodLayer.GetComponent<BloodScript>().Hit(true);
		}
	}
	
	void OnTriggerEnter(Collider coll) {
		if (coll.gameObject.tag == "ender") {
			coll.gameObject.collider.isTrigger = false;
			LevelLoader.LEVEL_NUM++;
			FlashLayer.GetComponent<FlashScript>().Flash();
			Application.LoadLevel("GameScene");
		}
		
		if (coll.gameObject.tag == "gunner") {
			Destroy(coll.gameObject);
			LevelLoader.GUN_AQUIRED = true;
		}
	}
}
