/*
 * Turns the object every frame to face the main camera; each Lock flag stops that axis from
 * following the camera.
 */
using UnityEngine;

public class Billboard : MonoBehaviour {

    public bool LockX;
    public bool LockY;
    public bool LockZ;

    void Start () {
	
	}
	
	void Update () {
        Vector3 cameraPosition = Camera.main.transform.position;
        // For example, with LockY set, the look target sits at the object's own height, so it only
        // turns horizontally.
        Vector3 lockedCam = new Vector3(LockX ? transform.position.x : cameraPosition.x, LockY ? transform.position.y : cameraPosition.y, LockZ ? transform.position.z : cameraPosition.z);
        transform.LookAt(lockedCam, Vector3.up);
	}
}
