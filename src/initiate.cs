/*
 * Spawns the saved level's prefab. Stored level numbers are 1-based, defaulting to 1.
 */
using UnityEngine;

public class initiate : MonoBehaviour {


	void Awake () {
		Instantiate(LevelController.instance.levelInfos[PlayerPrefs.GetInt("levelCurrent", 1)-1].levelPrefab);
	}
}
