/*
 * Drives a creature that rises out of its resting spot as the player approaches and attacks when
 * the player is within 4.6 units. While the player is inside the water zone it also chases them.
 * Each frame, Update first sets the child's height from the player's distance. Then, at most once
 * per two-second cooldown, it raycasts toward the player to choose between following the player's
 * transform and moving to a fixed snapshot of their position. The attacking flag, set for the
 * five-second attack window, stops walking during that time.
 */
using UnityEngine;
using System.Collections;
using RootMotion.FinalIK;

public class Nokken : Character {

	private LookAtIK lookAtIk;
	public float WaterLevel;
	public MultiTrigger waterzone;

	private Transform mTransform;
	public float AscendHeight = 1.3f;
	private Vector3 mLocalOrigin;
	public float Detectionrange = 30.0f;

	public LayerMask SearchLayer;

	private float peekdiff;

	private Animator Animator;

	private bool moveCD; //move cooldown
	private bool attacking;
	protected override void Awake() {
		base.Awake ();
		Animator = GetComponentInChildren<Animator>();
		lookAtIk = GetComponentInChildren<LookAtIK>();
		mTransform = transform.GetChild(0);
		mLocalOrigin = mTransform.localPosition;
	}



	void Update() {

		//Peek anim
		var dist = Vector3.Distance (transform.position, PlayerCharacter.transform.position);

		if (dist < 4.6f) {
			Attack();
		}

		// The rise is full within 10 units and fades out over Detectionrange beyond that. With
		// Detectionrange 30: at 10 units the factor is 1 (rise 1.3), at 25 it is 0.5 (rise 0.65),
		// and at 40 or more it is 0.
		var fromPlayerFactor = Mathf.Clamp01(1.0f - ((dist - 10.0f)) / Detectionrange);
		peekdiff = fromPlayerFactor * AscendHeight; // if player is close, peek
		mTransform.localPosition = mLocalOrigin  + Vector3.up * peekdiff; //peek

		if (!waterzone.Occupied || attacking) {
			StopWalking(); return; }

		if (!moveCD) {
			StartCoroutine (MoveCoolDown (2.0f));
			//raycast towards the player to check if we're accessable for the player
			bool pc = false;
			Vector3 pos = transform.position  + Vector3.up;
			Vector3 ppos = PlayerCharacter.transform.position  + Vector3.up;
			var dir = (ppos - pos).normalized;
			Ray ray = new Ray (pos, dir);
			RaycastHit rcHit;
			if(Physics.Raycast (ray, out rcHit, dist + 10, SearchLayer))
			{
				// Only a first hit tagged Player counts as a clear line. Any other collider on
				// SearchLayer, or no hit at all, falls back to MoveTo.
				pc = (rcHit.collider.gameObject.tag == "Player");
				Debug.Log("Hit: " + rcHit.collider.gameObject.name);
			}
			if (pc)
				GoToTransform (PlayerCharacter.transform);
			else
				MoveTo (PlayerCharacter.transform.position);
			//Debug, draw a line
			Debug.DrawLine(pos, ppos, pc? Color.green : Color.red, 2);
		}
	}

	public void Attack()
	{
		if (attacking) {
			return;
		}
		StartCoroutine(AttackRoutine(5.0f));
	}

	private IEnumerator AttackRoutine(float t)
	{
		attacking = true;
		Animator.SetTrigger ("Attack");
		yield return new WaitForSeconds (t);
		attacking = false;
	}

	private IEnumerator MoveCoolDown(float t)
	{
		moveCD = true;
		yield return new WaitForSeconds (t);
		moveCD = false;
	}
}
