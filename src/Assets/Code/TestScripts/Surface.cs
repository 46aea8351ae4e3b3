/*
 * Tags a scene object with a surface name, "Wood" by default.
 */
using UnityEngine;

public class Surface : MonoBehaviour
{
    public string surfaceName = "Wood";
}
