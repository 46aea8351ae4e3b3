/*
 * Waits until the main camera looks at a point on this object, then walks the object away, sinks
 * it and deactivates it. Until triggered, each frame checks four things. The point must be within
 * triggerDist and inside a cone of lookDegrees around the camera's forward direction. Optionally a
 * ray test must pass, and optionally the object must face the camera. GoAway turns the object
 * toward the escape direction, starts walking at 2.5 s, starts sinking at 4.5 s and stops at 12 s.
 */
using UnityEngine;
using System.Collections;

public class PestaGoAway : MonoBehaviour {

	public float triggerDist = 20f;
	public float lookDegrees = 15f;
	public bool useRaycast;
	public float lookAtTimeBeforeEscape = 0.1f;
	public Vector3 localEscapeDir = new Vector3(0,0,-1);
	public Vector3 localLookPosOffset = new Vector3(0, 1.8f, 0);
	public bool requireBeInFront;

	Vector3 triggerPos = Vector3.zero;
	bool triggered;
	float neededLookCos;


	void Update () {

		if(!triggered) {
			UpdateTriggerVariables();
			
			Transform cam = Camera.main.transform;

			Vector3 dirToLook = triggerPos-cam.position;
			// Comparing squared lengths avoids a square root; the real distance is only computed
			// once the point is in range.
			if(dirToLook.sqrMagnitude < triggerDist*triggerDist) {

				float dist = dirToLook.magnitude;
				Vector3 normDirToLook = dirToLook.normalized;

				// For unit vectors the dot product is the cosine of the angle between them.
				// Example: lookDegrees 15 needs a dot of at least about 0.966.
				if(Vector3.Dot(cam.forward, normDirToLook) >= neededLookCos) {
					bool doRun = true;
					if(useRaycast) {
						LayerMask RAYCAST_MASK = LayersAndTags.Terrain_Mask | LayersAndTags.GraphicsCollider_Mask;
						// With useRaycast, the run only goes ahead when the ray hits terrain or a
						// graphics collider within the distance to the point.
						if(!Physics.Raycast(cam.position, normDirToLook, dist, RAYCAST_MASK)) {
							doRun = false;
						}
					}

					// 0.9 requires the object's forward to lie within about 26 degrees of the
					// direction toward the camera.
					if(requireBeInFront && Vector3.Dot(transform.forward, -normDirToLook) < 0.9f) {
						doRun = false;
					}

					if(doRun) {
						// GoAway sets triggered before its first yield, so Update stops checking
						// from the next frame on.
						StartCoroutine(GoAway());
					}
				}
			}
		}

	}

	/// <summary>
	/// Recomputed every frame so that movement of the object or changed inspector values take
	/// effect.
	/// </summary>
	void UpdateTriggerVariables() {
		triggerPos = transform.position + transform.TransformDirection(localLookPosOffset);
		neededLookCos = Mathf.Cos(lookDegrees * Mathf.Deg2Rad);
	}

	public IEnumerator GoAway() {
		if(triggered) yield break;
		triggered = true;

		yield return new WaitForSeconds(lookAtTimeBeforeEscape);

		float timeToWalk = 2.5f;
		float timeToSink = timeToWalk+2f;

		Vector3 escapeDir = transform.TransformDirection(localEscapeDir).normalized;
		float startTime = Time.timeSinceLevelLoad;
		while(true) {
			float timePassed = Time.timeSinceLevelLoad-startTime;
			// The slerp factor is deltaTime scaled by a ramp that grows 0.7 per second and is
			// capped at 1 after about 1.43 s, so the turn eases in.
			transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(escapeDir), Time.deltaTime*Mathf.Clamp01(timePassed*0.7f));
			if(timePassed >= timeToWalk)
				transform.position += escapeDir*Time.deltaTime*Mathf.Clamp01((timePassed-timeToWalk)*0.5f);

			if(timePassed >= timeToSink)
				transform.position += Vector3.down*Time.deltaTime*Mathf.Clamp01((timePassed-timeToSink)*0.2f);

			if(timePassed >= 12f)
				break;

			yield return new WaitForEndOfFrame();
		}

		gameObject.SetActive(false);
	}
}
