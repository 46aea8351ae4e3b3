/*
 * Plays footstep, landing and sliding audio events for a character, naming each event by joining
 * the character name, the action, the ground surface and, for footsteps, a sprint or sneak suffix.
 * Animation events call FootstepAnimationEvent and LandAnimationEvent, while Update only tracks
 * the start and end of sliding from the MovementBiped output. The ground surface comes from a
 * downward sphere cast that reads the strongest terrain splat layer, the water layer, a Surface
 * component or a renderer's main texture. Each footstep also adds camera shake and, when enabled,
 * registers a sound with the AI hearing system whose range grows with sprinting and shrinks with
 * crouching.
 */
using UnityEngine;

public class FootstepSounds : MonoBehaviour {

    public MovementBiped movement;
    public GameObject footLocation;
    public string characterName = "Player";
    public bool useGroundVariations;
    public bool sprintSneakVariations;
    public float groundShakeAmount;
    
    public bool emitAISound;
    public float WalkAISoundDistance = 10;
    public float SprintAISoundDistance = 30;

	private TerrainData terrainData;
	private Vector3 terrainPos;
	
	private float lastEvent;

    private bool sliding;

    // Use this for initialization
    private void Start()
    {
        // Terrain data is cached once here; GetGroundTextureName uses it for terrain hits.
        var terrain = Terrain.activeTerrain;

        if (terrain != null)
        {
            terrainData = terrain.terrainData;
            terrainPos = terrain.transform.position;
        }

        if (footLocation == null)
        {
            footLocation = gameObject;
        }
    }

    // Update is called once per frame
    private void Update()
    {
        // The sliding flag makes the play and stop calls happen once per slide rather than every
        // frame.
        if (movement.outputInfo.sliding && !sliding)
        {
            UnfabricManager.PlayEvent(characterName + "Sliding", footLocation);
            sliding = true;
        }
        else if (!movement.outputInfo.sliding && sliding)
        {
            UnfabricManager.StopEvent(characterName + "Sliding", footLocation);
            sliding = false;
        }
    }
	
	public void FootstepAnimationEvent() {
		
		// Footstep events less than 0.2 seconds apart are ignored.
		if (Time.time < lastEvent + 0.2f) {
			
			return;
			
		}
		
		lastEvent = Time.time;
		
		string surface = "Forest";
		
		if (useGroundVariations) {
		
			surface = WorldSurfaces.TextureNameToSurfaceName(GetGroundTextureName());
			
		}
		
		string intensity = string.Empty;
		
		if (sprintSneakVariations) {
			
			if (movement.outputInfo.sprintAmount > 0.2f) {
				
				intensity = "Sprint";
				
			}
			// This is checked after sprint, so when both amounts exceed 0.2 the suffix is Sneak.
			if (movement.outputInfo.crouchAmount > 0.2f) {
				
				intensity = "Sneak";
				
			}
		
		}
                  
		string eventName = characterName + "Footstep" + surface + intensity;
		
        UnfabricManager.PlayEvent(eventName, footLocation);

        UnfabricEvent unfabricEvent = UnfabricManager.GetEvent(eventName);

        // The shake range falls back to 30 when no event exists under this name.
        float maxDistance = unfabricEvent != null ? unfabricEvent.AudioSource.maxDistance : 30;

        CameraShake.AddImpactShake(groundShakeAmount, maxDistance, transform.position);

        if (emitAISound)
        {
            // With the default distances, a sprintAmount of 0.5 gives 20; a crouchAmount of 0.5
            // then halves that to 10, and full crouch gives 0.
            float aiSoundDistance = Mathf.Lerp(WalkAISoundDistance, SprintAISoundDistance, movement.outputInfo.sprintAmount);

            aiSoundDistance = Mathf.Lerp(aiSoundDistance, 0, movement.outputInfo.crouchAmount);

            AIHearingSystem.RegisterSound(new AISound(footLocation, aiSoundDistance, 0.3f));
        }
    }
	
	public void LandAnimationEvent(int severity) {
		
		string surface = "Forest";
		
		if (useGroundVariations) {
		
			surface = WorldSurfaces.TextureNameToSurfaceName(GetGroundTextureName());
			
		}
		
		string eventName = characterName + "Land" + severity.ToString() + surface;
		
        UnfabricManager.PlayEvent(eventName, footLocation);
		
	}
	
	private string GetGroundTextureName() {
		
		string textureName = "no_texture";
		
		RaycastHit ray = new RaycastHit();
		
		if (Physics.SphereCast(movement.TopPos, movement.ScaledRadius * 0.7f, Vector3.down, out ray, movement.ScaledHeight * 1.5f, LayersAndTags.AllSteppable_Mask | LayersAndTags.Water_Mask)) {
			
			if (ray.collider.GetType() == typeof(TerrainCollider)) {
				
				// The cast origin's x and z are mapped to alphamap cells: a point 25 units into a
				// 100-unit-wide terrain with a 512-wide alphamap gives cell 128, clamped to the
				// map edges.
				int mapX = Mathf.Clamp((int)(((movement.TopPos.x - terrainPos.x) / terrainData.size.x) * terrainData.alphamapWidth), 0, terrainData.alphamapWidth - 1);
				int mapZ = Mathf.Clamp((int)(((movement.TopPos.z - terrainPos.z) / terrainData.size.z) * terrainData.alphamapHeight), 0, terrainData.alphamapHeight - 1);
				
				float[,,] splatmapData = terrainData.GetAlphamaps(mapX, mapZ, 1, 1);
				
				float[] cellMix = new float[splatmapData.GetUpperBound(2) + 1];
   
			    for(int n = 0; n < cellMix.Length; n++)
			        cellMix[n] = splatmapData[0, 0, n];
				
				
				float maxMix = 0;
				int maxIndex = 0;
				
				// The layer with the largest weight wins; if all weights are zero, index 0 is
				// used.
				for (int n = 0; n < cellMix.Length; n++) {
				
			        if(cellMix[n] > maxMix) {
			            maxIndex = n;
			            maxMix = cellMix[n];
					}
					
				}
				
				textureName = terrainData.splatPrototypes[maxIndex].texture.name;
				
			} else if (ray.collider.gameObject.layer == LayersAndTags.Water_Layer) {
				
				// A hit farther down than 0.8 of the character height counts as a puddle, and a
				// nearer one counts as deep water.
				if (ray.distance > movement.ScaledHeight * 0.8f) {
				
					textureName = "Puddle";
					
				} else {
					
					textureName = "Water";
					
				}
					
			} else {
				
				Surface surface = ray.collider.GetComponent<Surface>();
				
				if (surface != null) {
				
					textureName = surface.surfaceName;
					
				} else {
				
					Renderer renderer = ray.collider.GetComponent<Renderer>();
					
					if (renderer != null && renderer.material != null && renderer.material.mainTexture != null) {
						
						textureName = renderer.material.mainTexture.name;
						
					}
					
				}
				
			}
			
		}
		
		return textureName;
		
	}
	
}
