/*
 * Each frame, places this object near the camera's far plane and scales it to fill the view at
 * that depth.
 */
using UnityEngine;

public class FitInFrustum : MonoBehaviour
{
    public Camera camera;
    [Range(0.0f, 1.0f)]public float distanceFactor= 0.99f;

    void LateUpdate()
    {
        // Falls back to Camera.main when no camera is assigned.
        if (camera == null) camera = Camera.main;

        float distance = camera.farClipPlane * distanceFactor;
        // Frustum height at distance d is 2·d·tan(fov/2). With far plane 1000 and factor 0.99, d
        // is 990, and a 60° field of view gives about 1143 high. Width is that times the aspect
        // ratio.
        float height = 2.0f * distance * Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
        float width = height * camera.aspect;

        // The position is local, so it matches the camera's view only when the object sits under
        // the camera. It sits at 0.99 of the sizing distance, so it slightly overfills the view.
        transform.localPosition = new Vector3(0, 0, distance * 0.99f);
        transform.localScale = new Vector3(width, height, 1);
    }
}
