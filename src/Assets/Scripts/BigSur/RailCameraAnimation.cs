/*
 * Pressing Return restarts this object's Animation from the beginning. Before replaying, it puts
 * the transform back at its position from Awake.
 */
using UnityEngine;

public class RailCameraAnimation : MonoBehaviour {

    private Animation animation;
    private Vector3 startPosition = Vector3.zero;

	void Awake () {
        animation = GetComponent<Animation>();
        startPosition = transform.position;
	}
	
	void Update () {
	    if(Input.GetKeyDown(KeyCode.Return)) {
            animation.Stop();
            transform.position = startPosition;
            animation.Play();
        }
	}
}
