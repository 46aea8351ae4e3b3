/*
 * Copies the chosen target's position (plus positionOffset) and, if enabled, its rotation onto
 * this object, once in Start and then every frame in Update. The target is looked up again each
 * time, so a change to FollowMainCamera or ob takes effect on the next frame.
 */
using UnityEngine;

public class FollowObject : MonoBehaviour {

	public bool rotation;
	public bool position;
	public bool FollowMainCamera;
	
	public GameObject ob;
	private GameObject _ob;
	public Vector3 positionOffset = Vector3.zero;
	
	void Start () {
		if(FollowMainCamera)
			_ob = Camera.main.gameObject;
		else 
			_ob = ob;

		if(_ob == null) return;
	
		if(position)
			transform.position = _ob.transform.position + positionOffset;
		if(rotation)
			transform.rotation = _ob.transform.rotation;

	}
	
	// Update is called once per frame
	void Update () {
		if(FollowMainCamera)
			_ob = Camera.main.gameObject;
		else 
			_ob = ob;

		if(_ob == null) return;

		if(position)
			transform.position = _ob.transform.position + positionOffset;
		if(rotation)
			transform.rotation = _ob.transform.rotation;
	}
}
