using UnityEngine;

//Put on an animator state: tells listeners when the state starts, with this state's identifier
public class AnimStateHelper : StateMachineBehaviour {

	public delegate void AnimStarted(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, string identifier);
	public static event AnimStarted OnAnimStarted;

	public string identifier;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (OnAnimStarted != null)
			OnAnimStarted(animator, stateInfo, layerIndex, identifier);
	}
}
