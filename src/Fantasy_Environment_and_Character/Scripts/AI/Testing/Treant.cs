/*
 * Makes a tree walk toward the player while it is switched on and not in the flashlight beam, with
 * a 2-second delay before switching on takes effect.
 */
using UnityEngine;
using System.Collections;

public class Treant : MonoBehaviour {
	
	private float speed = 2f;
	
	private bool animate;
	private Coroutine turnAnimate;
	
	private Player player;
	private Vector3 startPosition;
	
	// Use this for initialization
	private void Awake () {
		
		player = FindObjectOfType<Player>();
	
	}
	
	private void Start() {
		
		startPosition = transform.position;
		
	}
	
	// Update is called once per frame
	private void Update () {
	
		if (!animate) {
			
			return;
			
		}
		
		if (player == null) {
			
			return;
			
		}

		// Standing still whenever lit means the flashlight freezes the tree in place.
		if (player.Flashlight.ShiningOnObject(transform.position)) {
			
			return;
			
		}
		
		transform.position = Vector3.MoveTowards(transform.position, player.transform.position, speed * Time.deltaTime);
		
	}
	
	public void Active(bool t) {
		
		// Stopping the pending coroutine first means a call to Active(false) during the 2-second
		// delay cancels the switch-on; animate is still false at that point, so the call returns
		// at the next check.
		if (!t && turnAnimate != null) {
			
			StopCoroutine(turnAnimate);
			
		}
		
		if (animate == t) {
			
			return;
			
		}
		
		if (t) {
			
			turnAnimate = StartCoroutine(TurnAnimate());
			
		} else {
			
			StartCoroutine(TurnInAnimate());
			
		}
		
	}
	
	private IEnumerator TurnAnimate() {
		
		yield return new WaitForSeconds(2);
		
		animate = true;
		
	}
	
	private IEnumerator TurnInAnimate() {
		
		animate = false;
		
		yield return new WaitForSeconds(2);
		
	}
	
}
