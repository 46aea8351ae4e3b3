/*
 * Fades animator layer 2 in while the child LipSync component is playing and out when it stops.
 * The rate is 0.5 weight per second, so a full fade takes 2 s.
 */
using UnityEngine;
using RogoDigital.Lipsync;

public class KarenHeadLipsyncHack : MonoBehaviour {

    private Animator animator;
    private LipSync lipSync;

 	private void	Start() {
 		this.animator = GetComponentInChildren<Animator>();
 		this.lipSync = GetComponentInChildren<LipSync>();
 	}
	
	private void Update() {
		// If either component was not found in the children, nothing is changed.
		if(this.animator != null && this.lipSync != null) {
	 		float lastFrame = this.animator.GetLayerWeight(this.headLayer);
	 		float deltaMovement = Time.deltaTime * 0.5f;

	 		if(this.lipSync.isPlaying) {
	 			this.animator.SetLayerWeight(this.headLayer, Mathf.Clamp01(lastFrame + deltaMovement));
	 		}
	 		else {
	 			this.animator.SetLayerWeight(this.headLayer, Mathf.Clamp01(lastFrame - deltaMovement));
	 		}
		}
	}

    /// <summary>
    /// Index of the animator layer whose weight is driven. Its initializer runs before Start, even
    /// though it is declared last.
    /// </summary>
    private int headLayer = 2;
}
