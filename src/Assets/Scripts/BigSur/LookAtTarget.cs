/*
 * Each frame it sphere-casts forward and finds the distance to whatever it hits, or maxDistance if
 * nothing is hit. That distance is smoothed. The point that far along the forward direction
 * becomes the character's look target and the flashlight target's position.
 */
using UnityEngine;

public class LookAtTarget : MonoBehaviour {

	public float maxDistance = 100f;
	public float castRadius = 0.2f;
	public LayerMask lookAtMask = 1;
	public Character character;
	public Transform flashlightTarget;
	public float smoothTime = 0.3f;

	float distance;
	float smoothDistanceVelocity;
	
	void Update () {
		RaycastHit hit;
		hit = new RaycastHit();

		float wantedDistance = maxDistance;
		if (Physics.SphereCast(transform.position, castRadius, transform.forward, out hit, maxDistance, lookAtMask)) {
			wantedDistance = hit.distance;
		}
		// SmoothDamp stops the look point from jumping when the cast moves to another surface or
		// stops hitting; the distance then eases out toward maxDistance over roughly smoothTime.
		distance = Mathf.SmoothDamp(distance, wantedDistance, ref smoothDistanceVelocity, smoothTime, float.PositiveInfinity, Time.deltaTime);
		
		Vector3 lookTarget = transform.position + transform.forward*distance;

		if(character != null) {
			character.SetLookAtTarget(lookTarget, false);
		}

		if(flashlightTarget != null) {
			flashlightTarget.position = lookTarget;
		}
	}
}
