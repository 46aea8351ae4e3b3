/*
 * Represents the player character. At Awake it gathers the flashlight, torch, animator and IK
 * components from its children. Each frame it ticks a Fear model, and it tracks dense-foliage
 * triggers for camouflage. Die runs a one-way death sequence: it cuts gamepad input, turns the
 * flashlight off, may drop a death flashlight prop, marks the player occupied and dead, sets a
 * global variable, and then raises PlayerDied. CanSeeObject tests a target against a view cone
 * from the head plus a line-of-sight raycast.
 */
using UnityEngine;
using System.Collections.Generic;
using RootMotion.FinalIK;

public class Player : Character {

	//Components
	public Animator Animator { get; private set; }
	/// <summary>
	/// The collider is read through Movement on each access rather than cached, so it always
	/// reflects the movement component's capsule.
	/// </summary>
	public CapsuleCollider Collider { get { return this.Movement.capsule; } }
	public Flashlight Flashlight { get; private set; }
	public Torch Torch {get; private set; }
	public FullBodyBipedIK BipedIk { get; private set; }
	public LookAtIK LookAtIk { get; private set; }
	public GameObject CameraHook = null;
	public GameObject lookAtTarget = null;
	public GameObject deathFlashLight = null;
	public GameObject HeadForward;

	public Fear fearManager = new Fear();


	private bool isDead = false;
	/// <summary>
	/// Holds each foliage object currently overlapping the player. The Contains checks keep
	/// duplicates out, so Camouflaged stays true until every overlapping foliage has been exited.
	/// </summary>
	private List<GameObject> camouflagers = new List<GameObject>();
	private string _DoorTrigger = "GrabDoor";

	public delegate void PlayerDiedEventHandler(float secondsBeforeBlack, float secondsAfterBlack);
	public event PlayerDiedEventHandler PlayerDied;
	public bool Camouflaged {
		get {
			return camouflagers.Count > 0;
		}
	}
	public bool IsDead {
		get {
			return isDead;
		}
	}

	public float Detection {
		get {
			return 0;
		}
	}

	
	protected override void Awake () {
		base.Awake();
		Flashlight = GetComponentInChildren<Flashlight>();
		Animator = GetComponentInChildren<Animator>();
		BipedIk = GetComponentInChildren<FullBodyBipedIK>();
		LookAtIk = GetComponentInChildren<LookAtIK>();
		Torch = GetComponentInChildren<Torch>();
	}

	public void LimitMovement(bool limit)
	{
		Animator.SetBool("Water", limit);
		Movement.LimitMovement (limit);
	}
	
	//Initialization
	protected override void Start () {
		base.Start();
	}
	
	protected override void Update () {		
		base.Update();
		fearManager.Update();

	}

	public void Die (float secondsBeforeBlack) {
		if (!IsDead) {
			if(deathFlashLight == null){
				// The prefab is loaded from Resources only when none was assigned in the
				// inspector.
				deathFlashLight = (GameObject) Resources.Load("DeathFlashlight", typeof(GameObject));
			}
			gamepad.ReadPlayerInput(false);
			gamepad.SetMovementInput(Vector3.zero);
			Flashlight.Activated = false;
			// The prop is dropped only when the flashlight component is enabled, even though it
			// was switched off on the line above.
			if(Flashlight.enabled){
				Instantiate(deathFlashLight, transform.position + new Vector3(0,1,0), transform.rotation);
			}
			isDead = true;
			GameManager.Instance.PlayerOccupied = true;

			GlobalVariables.Instance.SetValue("PlayerIsDead", 1);

			OnPlayerDied(secondsBeforeBlack);

		}
	}
	
	protected void OnPlayerDied(float secondsBeforeBlack) {
		if (PlayerDied != null) {
			float secondsBeforeLoad = 3.0f;
			// The second argument is always 3 seconds, whatever the caller passes for the time
			// before black.
			PlayerDied(secondsBeforeBlack, secondsBeforeLoad);
		}
	}

	public override bool CanSeeObject(GameObject targetOb) {
		Transform head = HeadForward.transform ;
		float fieldOfView = 90;
		float sightRange = 50;
		Transform target = targetOb.transform;
		
		Transform from = head;
		
		var dirToTarget = target.position - from.position;
		
		float dot = Vector3.Dot(dirToTarget.normalized, from.forward);
		
		// This is the angle from the head's forward axis, so the 90-degree limit admits the whole
		// front hemisphere.
		float angle = (Mathf.Acos (dot) * Mathf.Rad2Deg);
		
		int LayerMask = LayersAndTags.Default_Mask | LayersAndTags.GraphicsCollider_Mask | LayersAndTags.PhysicsAndGraphicsCollider_Mask | LayersAndTags.Terrain_Mask;
		
		
		float magnitude = dirToTarget.magnitude;
		if(angle <= fieldOfView && magnitude < sightRange) {
			Debug.DrawLine(target.position,from.position, Color.blue,1);
			
			//no hit
			if(!Physics.Raycast (from.position, dirToTarget, magnitude, LayerMask)){
				return true;
			}
			else{
				return false;
			}
		}
		else //too wide
		{
			Debug.DrawLine(target.position,from.position,Color.red,1);
			return false;
		}
		
		
	}

	private void OnTriggerEnter(Collider col)
	{
		// Only objects on the dense-foliage layer count, and each is added once, so re-entering
		// the same trigger does not stack.
		if (col.gameObject.layer == LayersAndTags.DenseFoliage_Layer && !camouflagers.Contains(col.gameObject))
			camouflagers.Add(col.gameObject);
	}

	private void OnTriggerExit(Collider col)
	{
		if (col.gameObject.layer == LayersAndTags.DenseFoliage_Layer && camouflagers.Contains(col.gameObject))
			camouflagers.Remove(col.gameObject);
	}
}

/// <summary>
/// fearGoal is the level fear is heading toward, and fearFactor follows it. fearFactor rises at
/// 1/(10 × fadeInThrottle) per second and falls at 1 per second.
/// </summary>
public class Fear
{
	public float fearFactor = 0;
	public float fearGoal = 0;

	//fearDecayTime = f( fearGoal )
	public float fearTimeLeft = 0;

	public float fadeInThrottle = 1;
	public float FearFactor { get { return fearFactor; } }

	public void Update()
	{
		float dt = Time.deltaTime;
		fearTimeLeft = Mathf.Clamp (fearTimeLeft - dt, 0, 100);
		
		//Start fading out when the time passes
		if (fearTimeLeft < 20)
		{
			// Once fewer than 20 seconds remain on the timer, the goal decays by 0.05 per second.
			fearGoal = Mathf.Clamp01(fearGoal - dt * 0.05f);
		}
		// The throttle recovers by 1 per second back to 1. For example, a throttle of 0.1 lets
		// fear rise from 0 to 1 in about 1 second, but only until it recovers.
		fadeInThrottle = Mathf.Clamp (fadeInThrottle + dt, 0.001f, 1);
		var targetSpeed = fearGoal > fearFactor? ((1) * (dt / (10.0f * fadeInThrottle))) : ((-1) * dt);
		fearFactor = Mathf.Clamp01(fearFactor + targetSpeed);
	}

	public void InduceFear(float fearAmount, float allowFadeIn) {

		fearAmount = Mathf.Clamp01(fearAmount);
		allowFadeIn = Mathf.Clamp(allowFadeIn, 0.001f, 1.0f);
		
		if (fearAmount >= fearGoal) {
			fearGoal = fearAmount;
			// For example, InduceFear(0.5, …) sets a 35-second timer: the goal holds for 15
			// seconds, then decays to 0 over another 10. A call weaker than the current goal
			// changes nothing.
			fearTimeLeft = 20 + (fearAmount * 30);
			
			if (allowFadeIn < fadeInThrottle) {
				fadeInThrottle = allowFadeIn;
			}
		}
	}

}
