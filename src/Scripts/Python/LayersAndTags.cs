/*
 * Holds layer indices, the matching bit masks and tag strings as shared static values. Getters
 * combine several masks into one LayerMask.
 */
using UnityEngine;

public static class LayersAndTags
{
	// Layers.
	public static int Default_Layer = 0;	// 00
	public static int Water_Layer = 4; // 04
    public static int Terrain_Layer = 8;	// 08
	public static int PhysicsAndGraphicsCollider_Layer = 9; // 09
	public static int Player_Layer = 10; // 10
	public static int Enemy_Layer = 11;
	public static int CameraBlock_Layer = 12;
	public static int InvisibleWall_Layer  = 13;
	public static int DenseFoliage_Layer  = 14;
	public static int EventLayer_Layer = 15;
	public static int GraphicsCollider_Layer  = 16;
	public static int PhysicsCollider_Layer  = 17;
	public static int Sky_Layer  = 18;
	public static int ShadowIgnore_Layer  = 19;
	public static int Door_Layer  = 20;
	public static int Clutter_Layer  = 21;

	/// <summary>
	/// Each mask is 1 shifted left by its layer index, so Player layer 10 gives 1 &lt;&lt; 10 =
	/// 1024. The two lists are separate fields, so changing one doesn't change the other.
	/// </summary>
	public static int Default_Mask = 1; // 1
	public static int Water_Mask = 16; // 16
	public static int Terrain_Mask = 256; // 256
	public static int PhysicsAndGraphicsCollider_Mask = 512; // 512
	public static int Player_Mask= 1024; //1024
	public static int Enemy_Mask= 2048;
	public static int CameraBlock_Mask= 4096;
	public static int InvisibleWall_Mask= 8192;
	public static int DenseFoliage_Mask= 16384;
	public static int EventLayer_Mask= 32768;
    public static int GraphicsCollider_Mask= 65536;
    public static int PhysicsCollider_Mask= 131072;
    public static int Sky_Mask= 262144;
    public static int ShadowIgnore_Mask= 524288;
    public static int Door_Mask= 1048576;
	public static int Clutter_Mask= 2097152;

    /// <summary>
    /// The combined masks are rebuilt from the current field values on every get and convert
    /// implicitly from int to LayerMask.
    /// </summary>
    public static LayerMask AllStoppingLayers_Mask
    {
        get
        {
            // Layers 0, 8, 9, 13 and 17 combine to 140033.
            return Default_Mask | Terrain_Mask | PhysicsAndGraphicsCollider_Mask | PhysicsCollider_Mask | InvisibleWall_Mask;
        }
    }

    public static LayerMask AllWalkableLayers_Mask
    {
        get
        {
            // Layers 0 and 8 give 257.
            return Default_Mask | Terrain_Mask;
        }
    }

    public static LayerMask AllSeeableLayers_Mask
    {
        get
        {
            // Combines layers 0, 8, 9, 14, 16 and 20.
            return Default_Mask | Terrain_Mask | PhysicsAndGraphicsCollider_Mask | GraphicsCollider_Mask | DenseFoliage_Mask | Door_Mask;
        }
    }

    public static LayerMask AllSteppable_Mask
    {
        get
        {
            return Default_Mask | Terrain_Mask | PhysicsAndGraphicsCollider_Mask;
        }
    }

    // Tags.
    public static string Player_Tag = "Player";
    /// <summary>
    /// Tag strings must match tags defined in the project's tag list.
    /// </summary>
    public static string Terrain_Tag = "Terrain";
    public static string Obstacle_Tag = "Obstacle";
    public static string Enemy_Tag = "Enemy";
    public static string GoblinHidingPlace_Tag = "GoblinHidingWaypoint";
	
}
