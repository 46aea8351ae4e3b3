/*
 * Fades the position weight of every listed IK solver toward zero as the look target moves around
 * behind this object.
 */
using UnityEngine;
using System.Collections.Generic;

public class LimitBackwardsIK : MonoBehaviour {
	public float maxAngle = 150;
	public float fadeOverAngles = 60;
	public GameObject lookAtTarget;

	private float weight = 0;
	private float weightVelocity;

	[SerializeField]
	public List<RootMotion.FinalIK.IK> solvers = new List<RootMotion.FinalIK.IK>();

	private void Update() {
		if (lookAtTarget != null) {
			var dirToTarget = (lookAtTarget.transform.position - transform.position).normalized;
			var angle = Vector3.Angle(dirToTarget, transform.forward);

			// The weight goes from 1 at maxAngle minus fadeOverAngles down to 0 at maxAngle,
			// clamped, then squared. With the defaults it falls across 90 to 150 degrees, and
			// squaring makes the drop steeper toward the back.
			var target = Mathf.Clamp01(TUtilities.MapValue(angle, maxAngle - fadeOverAngles, maxAngle, 1, 0));
			target *= target;
			weight = Mathf.SmoothDamp(weight, target, ref weightVelocity, 0.01f, float.MaxValue, Time.deltaTime);

			for (var i = 0; i < solvers.Count; i++) {
				if (solvers[i] != null)
					solvers[i].GetIKSolver().IKPositionWeight = weight;
			}
		}
	}
}
