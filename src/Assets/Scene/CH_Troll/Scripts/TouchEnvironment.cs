/*
 * Steers the character's left hand onto nearby surfaces using FinalIK. Each frame, Update casts
 * rays from the left shoulder, forward-down, left-forward-down and along their sum, and turns a
 * valid hit into a goal point held a little off the surface. The goal is converted into the
 * character's local space and smoothed there, so the hand follows while the body moves. The hand
 * effector's weight and the arm's bend-constraint weight fade in together with a goal and fade out
 * without one. IsInRange decides both whether a hit is accepted and when a held goal is dropped.
 */
using RootMotion.FinalIK;
using UnityEngine;

public class TouchEnvironment : MonoBehaviour {

	public FullBodyBipedIK bodyIK;
	/// <summary>
	/// Empty scene object created in Awake; its position sets the direction the left elbow bends
	/// toward.
	/// </summary>
	GameObject bendGoal;
	float smoothWeight;
	float smoothWeightVelocity;

	GoalInfo goalInfo;

	/// <summary>
	/// FrontGoal outranks SideGoal: a side goal is replaced by any valid front hit, but once a
	/// front goal is held no new rays are accepted until it goes out of range.
	/// </summary>
	enum GoalInfo
	{
		NoGoal,
		SideGoal,
		FrontGoal
	}

	public LayerMask touchLayers = 1;
	public float tooFar = 0.7f;
	public float tooClose = 0.2f;
	public float surfaceFloating = 0.1f;
	public float positionMultiplier = 1;
	public float rotationMultiplier = 1;
	public Vector3 relativeBendGoal = Vector3.zero;

	/// <summary>
	/// World-space goal; it stays fixed in the world while held, so it is dropped once the shoulder
	/// moves too far from it.
	/// </summary>
	Vector3 absoluteGoal = Vector3.zero;
	/// <summary>
	/// Smoothed goal in this transform's local space.
	/// </summary>
	Vector3 relativeGoal = Vector3.zero;
	Vector3 relPosVel = Vector3.zero;

	void Awake()
	{
		// bodyIK must be assigned in the inspector before Awake runs, or this setup throws.
		bendGoal = new GameObject();
		bendGoal.name = "_TouchBendGoal";
        bodyIK.solver.leftArmChain.bendConstraint.bendGoal = bendGoal.transform;
	}

	void Update () 
	{
		IKEffector myEffector = bodyIK.solver.leftHandEffector;
		Vector3 shoulderPos = bodyIK.solver.leftArmChain.nodes[0].solverPosition;
		// Points ahead and 45 degrees down; the side ray below also leans to the character's left.
		Vector3 raycastDirFront = (this.transform.forward - this.transform.up).normalized;
		Vector3 raycastDirSide = (this.transform.forward - this.transform.right - this.transform.up).normalized;

		Debug.DrawLine(shoulderPos, shoulderPos + raycastDirSide * tooFar * 2, Color.blue);
		Debug.DrawLine(shoulderPos, shoulderPos + raycastDirFront * tooFar * 2, Color.blue);
		Debug.DrawLine(shoulderPos, shoulderPos + (raycastDirSide+raycastDirFront).normalized * tooFar * 2, Color.blue);

		//Check if close
		if (!IsInRange(absoluteGoal - shoulderPos))
		{
			goalInfo = GoalInfo.NoGoal;
		}

		//Look for new reachable goals
		RaycastHit hit = new RaycastHit();
		if (goalInfo == GoalInfo.NoGoal || goalInfo == GoalInfo.SideGoal)
		{
			// Rays reach tooFar * 2, but IsInRange only accepts points closer than tooFar, so with
			// the default 0.7 a hit at 1.0 is ignored.
			if (Physics.Raycast(shoulderPos, raycastDirFront, out hit, tooFar * 2, touchLayers))
			{
				if (IsInRange(hit.point - shoulderPos))
				{
					// Lifts the goal off the surface by surfaceFloating along the surface normal,
					// so the hand hovers rather than sinking into it.
					absoluteGoal = hit.point + (hit.normal * surfaceFloating);
					goalInfo = GoalInfo.FrontGoal;
				}
			}
		}
		if (goalInfo == GoalInfo.NoGoal)
		{
			// The diagonal ray is tried first; the pure side ray is tried only if the diagonal
			// hits nothing.
			if (Physics.Raycast(shoulderPos, raycastDirFront + raycastDirSide, out hit, tooFar * 2, touchLayers))
			{
				if (IsInRange(hit.point - shoulderPos))
				{
					absoluteGoal = hit.point + (hit.normal * surfaceFloating);
					goalInfo = GoalInfo.SideGoal;
				}
			}
			else if(Physics.Raycast(shoulderPos, raycastDirSide, out hit, tooFar * 2, touchLayers))
			{
				if (IsInRange(hit.point - shoulderPos))
				{
					absoluteGoal = hit.point + (hit.normal * surfaceFloating);
					goalInfo = GoalInfo.SideGoal;
				}
			}
		}

		//Where do we want to go right now?
		float weight = 0;
		// With no goal, the target is the current local goal, so the hand holds its place relative
		// to the body while its weight fades out.
		Vector3 nextRelativeGoal = relativeGoal;
		if(goalInfo != GoalInfo.NoGoal)
		{
			weight = 1;
			nextRelativeGoal = transform.InverseTransformPoint(absoluteGoal);
		}

		//Smooth position
		relativeGoal = Vector3.SmoothDamp( relativeGoal, nextRelativeGoal, ref relPosVel, 0.2f, Mathf.Infinity, Time.deltaTime);
		myEffector.position = transform.TransformPoint(relativeGoal);

		//Smooth weight
		smoothWeight = Mathf.SmoothDamp(smoothWeight, weight, ref smoothWeightVelocity, 0.4f, Mathf.Infinity, Time.deltaTime);
		myEffector.positionWeight = smoothWeight * positionMultiplier;

		//Bend Goal
		bendGoal.transform.position = transform.TransformPoint(relativeBendGoal);
		
        bodyIK.solver.leftArmChain.bendConstraint.weight = smoothWeight;

		Debug.DrawLine(transform.TransformPoint(relativeGoal), transform.TransformPoint(relativeGoal) + Vector3.up);
	}

	bool IsInRange(Vector3 shoulderToPoint)
	{
		// A zero vector normalizes to zero, both dot products are then 0, and the point counts as
		// out of range.
		Vector3 dirNormalized = shoulderToPoint.normalized;
		float dist = shoulderToPoint.magnitude;
		// Accepts only points in front and on the left side within tooFar. For example, a point
		// 0.5 ahead and 0.3 to the left is about 0.58 away and is accepted, while one 0.3 to the
		// right is rejected.
		return ((Vector3.Dot(dirNormalized, transform.forward) > 0) && //We don't want objects behind us
		        (Vector3.Dot(dirNormalized, -transform.right) > 0) && //We don't want objects where our arms are
		        (dist < tooFar)); //We don't want far away objects
	}

	Vector3 RelativeToShoulder(Vector3 absolutePosition, Vector3 shoulderPosition)
	{
		return absolutePosition - shoulderPosition;
	}

}
