/*
 * Declares an empty MonoBehaviour with no fields or methods.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class TimescaleDebugControl : MonoBehaviour {
}
