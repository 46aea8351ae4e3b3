/*
 * Every frame, copies PlayerInput's last input device into the Animator's "InputDevice" integer
 * parameter.
 */
using UnityEngine;

public class KS_AnimatorSetInputDevice : MonoBehaviour {

	private Animator animator;

	private void Start () {
		animator = GetComponent<Animator>();
	}
	
	private void Update () {
		animator.SetInteger("InputDevice", (int)PlayerInput.lastInputDevice);
	}
}
