using UnityEngine;

/// <summary>
/// Holds no state and does nothing in Start or Update.
/// </summary>
public class ProgressBar : MonoBehaviour {
	
	public static void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
