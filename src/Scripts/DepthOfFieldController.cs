/*
 * While Simulate is set, moves the DepthOfField focus plane each frame toward the distance of what
 * the camera is looking at, smoothed over SmoothTime. The target is the first sphere-cast hit, or
 * the far clip plane if nothing is hit. When the flashlight is off or points more than
 * FlashlightCameraEffectAngle degrees away from the camera, the target is the fixed
 * FDistanceFlashlightOff instead.
 */
using UnityEngine;
using UnityStandardAssets.CinematicEffects;

[RequireComponent(typeof(DepthOfField))]
public class DepthOfFieldController : MonoBehaviour {
    public float RadiusSphereCast = 1f;
    public LayerMask LayersToHit;
    public float SmoothTime = 0.3f;
    public bool Simulate = false;

    private DepthOfField dof;
    private float distanceOfObject = 0;
    private float focalVelocity;
    private Flashlight flashlight;

    public float FlashlightCameraEffectAngle = 90;
    public float FDistanceFlashlightOff = 5;

    void Start () {
        flashlight = FindObjectOfType<Flashlight>();
        dof = GetComponent<DepthOfField>();
    }

    void Update () {
        if (!Simulate)
            return;

        // If no Flashlight was found at Start, this branch is never taken and the sphere cast
        // always runs.
        if (flashlight != null && (!flashlight.Activated || Vector3.Angle(flashlight.transform.forward, transform.forward) > FlashlightCameraEffectAngle)) {
            distanceOfObject = FDistanceFlashlightOff;
        }
        else {
            RaycastHit hit;
            if (Physics.SphereCast(transform.position, RadiusSphereCast, transform.forward, out hit, Camera.main.farClipPlane, LayersToHit)) {
                distanceOfObject = hit.distance;
            } else {
                distanceOfObject = Camera.main.farClipPlane;
            }
        }
        // focalVelocity carries SmoothDamp's state between frames.
        dof.focus.focusPlane = Mathf.SmoothDamp(dof.focus.focusPlane, distanceOfObject, ref focalVelocity, SmoothTime);
    }
}
