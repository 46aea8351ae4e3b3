/*
 * Maps a texture name to a footstep-style surface category by case-insensitive substring search
 * against fixed keyword lists. TextureNameToType lowercases the name and tries the lists in a
 * fixed priority order, so the first list with any hit decides the result, and anything unmatched
 * falls back to Forest. TextureNameToSurfaceName runs the same lookup and turns the enum into a
 * display string.
 */
using UnityEngine;


public class WorldSurfaces
{

    /// <summary>
    /// Only static members are used, so the private constructor stops anyone creating an instance.
    /// </summary>
    private WorldSurfaces() { }

    public enum SurfaceType
    {
        Invalid,
        Forest,
        Rock,
        Wood,
        Snow,
        Water,
        Puddle,
        Moss,
    };
    
    // Surface keyword lists
    static string[] ForestKeywords  = { "forest", "ground", "cthru" };
    /// <summary>
    /// Keywords are matched as substrings of the lowercased texture name, not as whole words, so
    /// they must be lowercase to ever match.
    /// </summary>
    static string[] RockKeywords     = { "rock", "cliff", "stein" };
    /// <summary>
    /// Short keywords match inside longer words: "tile_model" contains "del" and becomes Wood if no
    /// Puddle, Water, Forest or Rock keyword matched first.
    /// </summary>
    static string[] WoodKeywords    = { "wood", "hus", "del", "log", "viking", "gulv", "tak", "brygge", "pier", "hytte" };
    static string[] SnowKeywords    = { "snow" };
    static string[] WaterKeywords   = { "water" };
    static string[] PuddleKeywords  = { "puddle" };
    static string[] MossKeywords    = { "mire" };

    // 	Convert a given texture name to a surface type
    public static SurfaceType TextureNameToType(string texName)
    {
        // Starts as Invalid, and each block below runs only while the type is still Invalid, so
        // block order sets priority: Puddle, Water, Forest, Rock, Wood, Moss, Snow.
        SurfaceType type = SurfaceType.Invalid;
        // A null name throws here, because an instance method is called on it.
        texName = texName.ToLower();

        //Hard overrides that get dealt with first
        if (type == SurfaceType.Invalid)
        {
            for (int i = 0; i < PuddleKeywords.Length; i++)
            {
                if (texName.Contains(PuddleKeywords[i]))
                {
                    type = SurfaceType.Puddle;
                }
            }
        }

        if (type == SurfaceType.Invalid)
        {
            for (int i = 0; i < WaterKeywords.Length; i++)
            {
                if (texName.Contains(WaterKeywords[i]))
                {
                    type = SurfaceType.Water;
                }
            }
        }

        //Normal keyword matching
        if (type == SurfaceType.Invalid)
        {
            for (int i = 0; i < ForestKeywords.Length; i++)
            {
                if (texName.Contains(ForestKeywords[i]))
                {
                    type = SurfaceType.Forest;
                }
            }
        }

        if (type == SurfaceType.Invalid)
        {
            for (int i = 0; i < RockKeywords.Length; i++)
            {
                if (texName.Contains(RockKeywords[i]))
                {
                    type = SurfaceType.Rock;
                }
            }
        }
        if (type == SurfaceType.Invalid)
        {
            for (int i = 0; i < WoodKeywords.Length; i++)
            {
                if (texName.Contains(WoodKeywords[i]))
                {
                    type = SurfaceType.Wood;
                }
            }
        }
        if (type == SurfaceType.Invalid)
        {
            for (int i = 0; i < MossKeywords.Length; i++)
            {
                if (texName.Contains(MossKeywords[i]))
                {
                    type = SurfaceType.Moss;
                }
            }
        }

        if (type == SurfaceType.Invalid)
        {
            // Snow is checked last, so "snow_rock" gives Rock and "snow_ground" gives Forest.
            for (int i = 0; i < SnowKeywords.Length; i++)
            {
                if (texName.Contains(SnowKeywords[i]))
                {
                    type = SurfaceType.Snow;
                }
            }
        }

        //Default
        if (type == SurfaceType.Invalid)
        {
            // Invalid is never returned, because every unmatched name becomes Forest.
            type = SurfaceType.Forest;
        }

        return type;
    }

    // 	Convert a given texture name to a surface name
    public static string TextureNameToSurfaceName(string textureName)
    {
        SurfaceType type = TextureNameToType(textureName);

        switch (type)
        {
            case SurfaceType.Forest:   return "Forest";
            case SurfaceType.Rock:      return "Rock";
            case SurfaceType.Wood:     return "Wood";
            case SurfaceType.Snow:     return "Snow";
            case SurfaceType.Water:    return "Water";
            case SurfaceType.Puddle:   return "Puddle";
            case SurfaceType.Moss:     return "Moss";
        }

        // TextureNameToType never returns Invalid, so this fallback only keeps the method total
        // and matches that default.
        return "Forest";
    }

}
