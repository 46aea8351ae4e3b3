/*
 * Controls a torch the player can wave. While enabled it shows the torch object and sets its
 * animator layer to full weight. Pressing interact starts a random wave animation, but only when
 * the game is not paused, the player is not occupied, no wave is running and the player is not
 * crouching. A wave raises fire strength, which BurnAmount uses to score how strongly a character
 * is burned. Particles are emitted manually each LateUpdate.
 */
using UnityEngine;

[RequireComponent(typeof(Player))]
public class Torch : MonoBehaviour {
	
	private Player player;
	
	//Components
	public GameObject torchObject;
	public Animator animator;
	
	//Init Parameters
	public bool startWithTorch;
	public ParticleSystem[] torchParticleSystems;
	/// <summary>
	/// Keeps each particle system's fractional emission carried between frames, matched by index to
	/// torchParticleSystems.
	/// </summary>
	private float[] leftOverParticles;
	
	//Runtime parameters
	private int animatorLayer = 3; //wave torch
	private float burnRange = 9;
	
	private float waveStrength = 1.75f;
	private float currentFireStrength = 1;

	public float FireStrength { get { return currentFireStrength; } }
	
	private void OnEnable() {
		animator.SetLayerWeight(animatorLayer, 1);

		if (torchObject != null) {
			torchObject.SetActive(true);
		}
	}

	private void OnDisable() {
		animator.SetLayerWeight(animatorLayer, 0);

		if (torchObject != null) {
			torchObject.SetActive(false);
		}
		currentFireStrength = 0;
	}

	//Initialization
	void Start () {
		player = GetComponentInChildren<Player>();
		
		leftOverParticles = new float[torchParticleSystems.Length];
		foreach(var particleSystem in torchParticleSystems){
			particleSystem.playOnAwake = false;
		}
		
		//Initial torch value
		if(!startWithTorch){
			this.enabled = false;
		}
	}
	
	//Input Event handler
	void Update () {
		//Wave Torch
		if(PlayerInput.GetButtonDown( PlayerInput.Buttons.GAME_INTERACT ) && !GameManager.Instance.GamePaused && !GameManager.Instance.PlayerOccupied
		   && animator.GetBool("TorchWave") == false && player.Movement.outputInfo.crouchAmount < 0.1f){
			animator.SetInteger("Index", Random.Range(0, 2));
			animator.SetBool("TorchWave", true);
		}

		if (animator.GetBool("TorchWave")) {
			currentFireStrength = waveStrength;
		} else {
			// After a wave, strength decays from 1.75 to 1 over 0.75 seconds. The minimum of 1
			// also restores, on the first frame after re-enabling, the strength that OnDisable set
			// to 0.
			currentFireStrength = Mathf.Clamp(currentFireStrength - Time.deltaTime, 1, waveStrength);
		}
	}

	private void LateUpdate()
	{
		for (var p = 0; p < torchParticleSystems.Length; p++)
		{
			var emit = torchParticleSystems[p].emission;
			var emitCount = emit.rate.constant;
			// Carrying the fraction keeps the overall rate exact. At 30 per second and a
			// 0.016-second frame: 0.48 emits 0, then 0.96 emits 0, then 1.44 emits 1 and carries
			// 0.44.
			var fEmitsNeeded = (Time.deltaTime * emitCount) + leftOverParticles[p];
			torchParticleSystems[p].Emit((int)fEmitsNeeded);
			leftOverParticles[p] = fEmitsNeeded - Mathf.Floor(fEmitsNeeded);
		}
	}

	public float BurnAmount(GameObject burnedCharacter) {
		var dir = Vector3.ProjectOnPlane(burnedCharacter.transform.position - transform.position, Vector3.up);
		// Uses horizontal direction only, mapping facing from -1 to 1 onto 0 to 1, so a character
		// directly behind scores 0 and one straight ahead scores 1.
		var dot = (Vector3.Dot(dir.normalized, transform.forward) + 1.0f) * 0.5f; //0 (dot) - 1
			
		// Reach scales with fire strength: 9 normally and 15.75 during a wave. A character
		// straight ahead at 7.875 units while waving scores 1 × 0.5 = 0.5.
		var distFactor = Mathf.Clamp01(1 - (dir.magnitude / (burnRange * FireStrength)));  //0 (distance) - 1

		return dot * distFactor;
	}
}
