/*
 * Caches shape values derived from the collider's world-space axis-aligned bounds and computes
 * each one at most once between FixedUpdate calls. FixedUpdate clears every flag, so a getter's
 * first call after a physics step reads fresh bounds. Later calls return the stored value, even if
 * the object has moved since.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class SimpleColliderDetails : MonoBehaviour
{
	// Components
	private Collider col;
	
	// Collider properties.
	private float radius;
	private Vector3 center = Vector3.zero;
	private Vector3 position = Vector3.zero;
	private float height;
	private float cylinderHeight;
	private Vector3 top = Vector3.zero;
	private Vector3 bottom = Vector3.zero;
	
	// Collider properties check booleans.
	private bool centerUpdated;
	private bool positionUpdated;
	private bool radiusUpdated;
	private bool heightUpdated;
	private bool cylinderHeightUpdated;
	private bool topUpdated;
	private bool bottomUpdated;
	
	public void Awake()
	{
		col = GetComponent<Collider>();
		if (col == null)
			Debug.LogError("Error obtaining Collider!");
	}
	
	public void FixedUpdate()
	{
		// Collider properties are reset at the end of every physics tick.
		centerUpdated = false;
		positionUpdated = false;
		radiusUpdated = false;
		heightUpdated = false;
		cylinderHeightUpdated = false;
		topUpdated = false;
		bottomUpdated = false;
	}
	
	public float GetRadius()
	{
		if (!radiusUpdated){
			// Get an average of x and z
			radius = (col.bounds.extents.x + col.bounds.extents.z) * 0.5f;
			
			radiusUpdated = true;
		}
		return radius;
	}
	
	public Vector3 GetCenter()
	{
		if (!centerUpdated){
			// This is the offset of the bounds center from the transform's pivot, in world axes.
			center = col.bounds.center - transform.position;
			centerUpdated = true;
		}
		return center;
	}
	
	public Vector3 GetPosition()
	{
		if (!positionUpdated){
			position = col.bounds.center;
			positionUpdated = true;
		}
		return position;
	}

	public float GetHeight()
	{
		if (!heightUpdated){
			height = col.bounds.size.y;
			heightUpdated = true;
		}
		return height;
	}
	
	public float GetCylinderHeight()
	{
		if (!cylinderHeightUpdated){
			// This is the height minus both end caps: a height of 2 and a radius of 0.5 give 1.
			cylinderHeight = GetHeight() - GetRadius() * 2;
			cylinderHeightUpdated = true;
		}
		return cylinderHeight;
	}
	
	public Vector3 GetTop()
	{
		if (!topUpdated){
			// The half height comes from the world-axis bounds but is applied along transform.up,
			// so a tilted object's top sits off the bounds' top face.
			top = GetPosition() + transform.up * GetHeight() * 0.5f;
			topUpdated = true;
		}
		return top;
	}
	
	public Vector3 GetBottom()
	{
		if (!bottomUpdated){
			bottom = GetPosition() + -transform.up * GetHeight() * 0.5f;
			bottomUpdated = true;
		}
		return bottom;
	}
}
