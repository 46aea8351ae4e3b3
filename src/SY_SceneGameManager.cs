/*
 * Declares an empty MonoBehaviour with no fields or behaviour.
 */
using UnityEngine;

public class SY_SceneGameManager : MonoBehaviour {
}
