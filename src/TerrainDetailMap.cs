using UnityEngine;

/// <summary>
/// This class loads and stores a map-array to check quickly how much terrain detail a given (X,Z) coordinate has.
/// </summary>
public class TerrainDetailMap  {
	
	private Terrain terrain;
	private TerrainData terrainData;
	private Vector3 terrainPos;
	
	private int[,] totalDetailMap;
	
	private bool startedFetch = false;
	private bool completedFetch = false;
	
	private static TerrainDetailMap instance = null;
	/// <summary>
	/// The map is built on first access, synchronously inside the getter. The whole detail scan
	/// happens then, for whichever terrain is active at that moment.
	/// </summary>
	public static TerrainDetailMap Instance {
		get {
			if (instance == null) {
				instance = new TerrainDetailMap();
				instance.Initialize();
			}
			return instance;
		}
	}
	
	private void Initialize () {
		startedFetch = true;
		
		terrain = Terrain.activeTerrain;
		terrainData = terrain.terrainData;
		terrainPos = terrain.transform.position;
		
		int layers = 5;
		Debug.Log("Layers: " + layers);
		Debug.Log("Width: " + terrainData.detailWidth);
		Debug.Log("Height: " + terrainData.detailHeight);
		
		int totalDetail = 0;
		totalDetailMap = new int[terrainData.detailWidth,terrainData.detailHeight];
		// Each cell keeps the highest density of layers 0, 1, 3 and 4. Layer 2 never counts.
		// totalDetail is only logged.
		for(int varLayer = 0; varLayer < layers; varLayer++) { //Read through all the layers
			if (varLayer == 2) continue; //Skip!
			int[,] varLevelMap = terrainData.GetDetailLayer(0,0,terrainData.detailWidth,terrainData.detailHeight,varLayer);
			
			//Loop through this level map, and store the max of that values as my detail map!
			for(int x = 0; x < terrainData.detailWidth; x++) {
				for(int y = 0; y < terrainData.detailHeight; y++) {
					if (varLevelMap[x,y] > totalDetailMap[x,y]) {
						totalDetailMap[x,y] = varLevelMap[x,y];
					}
					totalDetail += varLevelMap[x,y];
				}
			}
		}
		
		completedFetch = true; //Assume this code is completed in time before any other things happen
		
		Debug.Log("Completed fetch: " + totalDetail);
	}
	
	//Finds detail for the closest point, clamped to 0-1
	public float GetDetailAmount(float xCoord, float zCoord) {
		if (!completedFetch) return 0.0f; 
		
		//worldPos - terrainPos
		int terrainXCoord = Mathf.Clamp((int)(((xCoord - terrainPos.x) / terrainData.size.x) * terrainData.detailWidth), 0, terrainData.detailWidth - 1);
		int terrainZCoord = Mathf.Clamp((int)(((zCoord - terrainPos.z) / terrainData.size.z) * terrainData.detailHeight), 0, terrainData.detailHeight - 1);
		
		// Densities are integers, so Clamp01 returns only 0 or 1.
		return Mathf.Clamp01(totalDetailMap[terrainZCoord,terrainXCoord]);
	}
}
