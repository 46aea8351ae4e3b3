using UnityEngine;

//The game's global state: is the game paused, is the player busy (cutscene, pickup, death...)
//Nothing in a scene creates it: Instance makes it on its own object, which is kept across scene loads
public class GameManager : MonoBehaviour {
	private static GameManager instance;

	public static GameManager Instance {
		get {
			if (instance == null) { //Also when the old one was destroyed
				GameObject go = new GameObject("GameManager");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<GameManager>();
			}
			return instance;
		}
	}

	//Pausing stops game time, unpausing lets it run again
	public bool GamePaused {
		get {return gamePaused;}
		set {
			if (gamePaused != value) {
				gamePaused = value;
				Time.timeScale = gamePaused ? 0.0f : 1.0f;
			}
		}
	}
	private bool gamePaused = false;

	public bool PlayerOccupied { get; set; }
}
