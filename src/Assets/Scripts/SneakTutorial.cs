/*
 * Fills a detection level while the player stands where this object can notice them, then plays
 * the failure cutscene and stops checking. Noticing depends on how directly the player is in
 * front, how close they are, and their own Detection value.
 */
using UnityEngine;
using UnityEngine.UI;

using CinemaDirector;

public class SneakTutorial : MonoBehaviour {
	
	public Player Player;

	private float detectionlevel;


	public float detectionvalue;
	private float detectedlimit = 1;
	public float Detectionrange = 10;

	public Cutscene failure;

	bool active = true;

	Vector3 position {
		get {
			return transform.position;
		}
	}

	void Update() {
		if(Player == null)
			return;

		if(!active)
			return;

		Vector3 playerPos = Player.transform.position;

		Vector3 toPlayer = (new Vector3(playerPos.x, position.y, playerPos.z) - position).normalized;

		float viewangle = 150;
		//map angle between viewangle and forwardvector to value 0 - viewangle
		float angle = Mathf.Clamp(Mathf.Acos(Vector3.Dot(toPlayer, transform.forward)) * Mathf.Rad2Deg, 0, viewangle);
		// Angle 0 gives 1, 75° gives 0.5 (0.25 after squaring), and 150° or more gives 0.
		float visibility = 1 - angle / viewangle;


		visibility *= visibility;

		float soundVisibilty = Mathf.Clamp01(1 - Vector3.Distance(playerPos, position) / Detectionrange);


		// With the constant 0.2, a player straight ahead always pushes the value over 1. At 150°
		// or more, only Detection and closeness can do so.
		detectionvalue = visibility + Player.Detection*0.5f + soundVisibilty * 0.5f + 0.2f;

		if(detectionvalue > 1) {
			// Fill speed scales with the value, so a steady value of 2 passes the limit of 1 in
			// about half a second. Below 1 the level never decreases.
			detectionlevel += detectionvalue * Time.deltaTime;

			if(detectionlevel > detectedlimit) {
				failure.Play();
				active = false;
			}
		}


	}
	void OnDrawGizmosSelected() {
		Gizmos.color = Color.cyan;
		Gizmos.DrawWireSphere(position, Detectionrange);
	}

}
