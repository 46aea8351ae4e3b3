using UnityEngine;

public class SendAnimatorCallbacksToParent : MonoBehaviour {

	// This "null" overriding allows the MonoBehaviour to contain OnAnimatorMove/IK variables.
	void OnAnimatorMove()
	{
		// This needs a parent transform. If the parent has no matching method, the call is skipped
		// without error.
		transform.parent.SendMessage("OnAnimatorMove", SendMessageOptions.DontRequireReceiver);
	}

	// This also enables IK.
	void OnAnimatorIK()
	{
		transform.parent.SendMessage("OnAnimatorIK", SendMessageOptions.DontRequireReceiver);
	}
}
