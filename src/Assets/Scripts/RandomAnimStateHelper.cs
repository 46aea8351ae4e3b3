/*
 * On entering a state, writes a random integer from 0 to animationCount minus one into the named
 * animator parameter.
 */
using UnityEngine;

public class RandomAnimStateHelper : AnimStateHelper {

	public int animationCount;
	public string IntIdentifier = "Index";

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		animator.SetInteger (IntIdentifier, Random.Range (0, animationCount));

		base.OnStateEnter (animator, stateInfo, layerIndex);
	}
}
