/*
 * Moves a fairy object every frame. While the player's flashlight is off it, the fairy flies to
 * the nearest of a set of guide positions. Once it has been lit for longer than the threshold, it
 * either releases the Treant it is parented to or flies directly away from the player. The player
 * is looked up once in Awake, and the guide positions are read once in Start, so both the light
 * check and the flee step depend on that lookup.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
    
public class Fairy : MonoBehaviour {
	
	public List<GameObject> GuidingObjects;
	
	private List<Vector3> guidingPoints = new List<Vector3>();
	
	private bool possesingTree;
	private Player player;
	private Treant posessedTreant;
	
	private float illuminatedTreshold = 2.0f;
	private float illuminatedTime;
	
	private float speed = 2f;
	
	private void Awake() {
		
		player = FindObjectOfType<Player>();
		
	}

	// Use this for initialization
	private void Start () {
	
		// Positions are copied at start, so moving a guide object later does not change where the
		// fairy flies.
		foreach (var guidingObj in GuidingObjects) {
			
			guidingPoints.Add(guidingObj.transform.position);
			
		}
		
	}
	
	// Update is called once per frame
	private void Update () {
	
		bool illuminated = Illuminated();
		
		if (!illuminated) {
			
			// Any unlit frame resets the count, so only continuous light builds toward the
			// threshold.
			illuminatedTime = 0;
			
		}
		
		if (illuminated) {
			
			illuminatedTime += Time.deltaTime;
			
			// With the 2-second threshold, the reaction starts on the first frame after more than
			// 2 seconds of continuous light, and it repeats every lit frame after that.
			if (illuminatedTime > illuminatedTreshold) {
				
				if (posessedTreant != null) {
				
					ReleaseTree(posessedTreant);
					
				} else {
				
					// The target is the fairy's position mirrored away from the player: a fairy at
					// (0,0,0) with the player at (3,0,0) heads for (-3,0,0).
					FlyTowards(transform.position + (transform.position - player.transform.position));
						
				}
				
			}
			
		} else if (posessedTreant == null) {
			
			if (guidingPoints.Any()) {
	
				var guidingPoint = guidingPoints[0];
				
				if (guidingPoints.Count > 1) {
					
					// Squared distances are compared, which keeps the same ordering as real
					// distances without taking a square root.
					var shortestDistance = Vector3.SqrMagnitude(transform.position - guidingPoints[0]);
					
					for (int i = 1; i < guidingPoints.Count; i++) {
						
						var distance = Vector3.SqrMagnitude(transform.position - guidingPoints[i]);
						
						if (distance < shortestDistance) {
							
							shortestDistance = distance;
							guidingPoint = guidingPoints[i];
							
						}		
						
					}
					
				}
					
				FlyTowards(guidingPoint);
					
			} else {
				
				Debug.LogWarning("No guiding points");
				
				return;
				
			}
			
		}
		
	}
	
	private void FlyTowards(Vector3 target) {
		
		// MoveTowards never overshoots, so the fairy stops exactly on the target.
		transform.position = Vector3.MoveTowards(transform.position, target, speed * Time.deltaTime);
			
	}
	
	private void ActivateTree(Treant treant) {
		
		treant.Active(true);
		
		posessedTreant = treant;
		
		// Parenting makes the fairy move along with the tree; ReleaseTree clears the parent again.
		transform.parent = treant.transform;
		
	}
	
	private void ReleaseTree(Treant treant) {
		
		treant.Active(false);
		
		posessedTreant = null;
		
		transform.parent = null;
		
	}
	
	private bool Illuminated() {
		
		if (player == null) {
			
			return false;
			
		}
		
		return player.Flashlight.ShiningOnObject(transform.position);
		
	}
	
}
