using UnityEngine;

[ExecuteInEditMode]
public class ShadowPeopleController : MonoBehaviour {

	public Material Material;
	public Transform Tracker;
	public string Variable = "_PlayerPos";

	// Update is called once per frame
	void Update ()
	{
		if (Tracker == null)
			return;
		// The position is packed into the colour's rgb, and alpha is 1. Being global, every shader
		// reading Variable sees it.
		Shader.SetGlobalColor(Variable, new Color(Tracker.position.x,Tracker.position.y,Tracker.position.z));
	}
}
