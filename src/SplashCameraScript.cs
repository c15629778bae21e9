/*
 * Eases the camera toward targetY and shows the prompt text once near it. Keys then start user or
 * built-in levels, restarting at level 1 when the mode changes.
 */
using UnityEngine;

public class SplashCameraScript : MonoBehaviour {
	
	public float targetY;
	public Transform spaceText;
	public bool UserLevelsEnabled;

	void FixedUpdate () {
		Vector3 pos = transform.position;
		// Each fixed step covers 1% of the remaining gap, so the camera only approaches targetY;
		// the prompt shows within 1 unit of it.
		pos.y += (targetY - pos.y)*0.01f;
		transform.position = pos;
	}

	void Update() {
		if (transform.position.y > targetY - 1)
			spaceText.gameObject.SetActiveRecursively(true);
		if (Input.GetKeyDown(KeyCode.Escape))
			Application.Quit();
		else if (Input.GetKey(KeyCode.U) && UserLevelsEnabled) {
			Application.LoadLevel("GameScene");
			if (!LevelLoader.USER_MODE) LevelLoader.LEVEL_NUM = 1;
			LevelLoader.USER_MODE = true;
		} else if (Input.GetKey(KeyCode.Space)) {
			Application.LoadLevel("GameScene");
			if (LevelLoader.USER_MODE) LevelLoader.LEVEL_NUM = 1;
			LevelLoader.USER_MODE = false;
		}
	}
}
