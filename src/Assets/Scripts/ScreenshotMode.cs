/*
 * Adds a debug free-fly photo mode to the camera object this component sits on. Start prepares a
 * point light that begins dark and records the light and field-of-view defaults. While debug mode
 * is active and the game isn't paused, F4 toggles the mode and other keys tune the light and the
 * field of view. Inside the mode, this script moves and turns the object from mouse and keyboard
 * input in place of CameraControl. Pausing the game forces the mode off.
 */
using UnityEngine;

public class ScreenshotMode : MonoBehaviour {

    public GameObject teleportObject1;
    public GameObject teleportObject2;

    CameraControl cameraControl;
    LookAtTarget lookAt;

    bool modeEnabled;
    bool freezeCamera;
    bool timeFrozen;

    Light cameraLight;
    Rigidbody body;

    float defaultLightIntensity;
    float defaultLightRange;
    float defaultFOV;
    float defaultAperture;
    float defaultFocalLength;
    float defaultDofUnblur;

	void Start () {

        cameraControl = GetComponent<CameraControl>();
        lookAt = GetComponent<LookAtTarget>();
        body = GetComponent<Rigidbody>();

        cameraLight = gameObject.GetComponent<Light>();
        if (cameraLight == null)
            cameraLight = gameObject.AddComponent<Light>();

        cameraLight.type = LightType.Point;
        // Intensity 0 keeps the light dark until R raises it. These starting values become the
        // defaults that Alpha0 restores.
        cameraLight.intensity = 0;
        cameraLight.bounceIntensity = 0;
        cameraLight.color = new Color(0.7f, 0.75f, 1f);
        cameraLight.range = 15;

        defaultLightIntensity = cameraLight.intensity;
        defaultLightRange = cameraLight.range;

        defaultFOV = Camera.main.fieldOfView;
	}

    void Update()
    {
        //Force disable when game is paused
        if (GameManager.Instance.GamePaused && modeEnabled)
        {
            modeEnabled = false;
            cameraControl.enabled = true;
            timeFrozen = false;
            lookAt.enabled = true;
        }

        //debug controls
        if (GameManager.Instance.GamePaused == false && SceneHandler.Instance.debugModeActive == true)
        {
            if (Input.GetKeyDown(KeyCode.F4))
            {
                modeEnabled = !modeEnabled;
                // CameraControl stays off while the mode is on, so only this script moves the
                // camera.
                cameraControl.enabled = !modeEnabled;

                timeFrozen = modeEnabled;
                // Entering the mode also slows time to 0.001 of normal. Movement below uses
                // unscaled delta time, so flying still runs at full speed.
                Time.timeScale = timeFrozen ? 0.001f : 1;
                lookAt.enabled = timeFrozen ? false : true;

                // Zeroing the rigidbody's velocities stops any motion carried into or out of the
                // mode.
                if (body != null)
                {
                    body.velocity = Vector3.zero;
                    body.angularVelocity = Vector3.zero;
                }
            }

            if (Input.GetKeyDown(KeyCode.Alpha0))
            {
                cameraLight.intensity = defaultLightIntensity;
                cameraLight.range = defaultLightRange;
                Camera.main.fieldOfView = defaultFOV;
            }
            if (Input.GetKeyDown(KeyCode.R))
            {
                cameraLight.intensity += 0.1f;
            }
            if (Input.GetKeyDown(KeyCode.F))
            {
                cameraLight.intensity -= 0.1f;
            }
            if (Input.GetKeyDown(KeyCode.T))
            {
                cameraLight.range += 2f;
            }
            if (Input.GetKeyDown(KeyCode.G))
            {
                cameraLight.range -= 2f;
            }
            if (Input.GetKeyDown(KeyCode.Y))
            {
                Camera.main.fieldOfView -= 5;
            }
            if (Input.GetKeyDown(KeyCode.H))
            {
                Camera.main.fieldOfView += 5;
            }
        }

        if (modeEnabled)
        {

            if (Input.GetKeyDown(KeyCode.Alpha1))
            {
                timeFrozen = !timeFrozen;
                Time.timeScale = timeFrozen ? 0.001f : 1;
                lookAt.enabled = timeFrozen ? false : true;
            }

            if (Input.GetKeyDown(KeyCode.Alpha2))
            {
                freezeCamera = !freezeCamera;
            }

            if (Input.GetKeyDown(KeyCode.Alpha3))
            {
                // Alpha3 and Alpha4 drop the two teleport objects at the camera's current
                // position.
                teleportObject1.transform.position = transform.position;
            }

            if (Input.GetKeyDown(KeyCode.Alpha4))
            {
                teleportObject2.transform.position = transform.position;
            }

            if (!freezeCamera)
            {
                //Camera movement
                Vector2 mouseLookAngle = Vector2.zero;
                mouseLookAngle.x = Input.GetAxisRaw("k_Mouse_X");
                mouseLookAngle.y = Input.GetAxisRaw("k_Mouse_Y");
                // Raw mouse axis values, scaled by 10, are used as this frame's degrees of yaw and
                // pitch.
                mouseLookAngle *= 10;

                Vector3 camForward = transform.forward;
                camForward = Quaternion.AngleAxis(mouseLookAngle.x, Vector3.up) * camForward;
                // summedForward is the yawed view direction flattened onto the horizontal plane.
                // It is the reference for the pitch limit below.
                Vector3 summedForward = Vector3.ProjectOnPlane(camForward, Vector3.up).normalized;
                camForward = Quaternion.AngleAxis(mouseLookAngle.y, -transform.right) * camForward;

                // When the pitched direction comes within about 3 degrees of straight up or down
                // (cosine 0.05), or goes past it, it is pulled back. The new direction lies 98% of
                // the way from the horizontal heading toward vertical, which keeps the view from
                // flipping over the pole.
                if (Vector3.Dot(summedForward, camForward) <= 0.05f)
                {
                    if (Vector3.Dot(Vector3.up, camForward) >= 0)
                        camForward = Vector3.Lerp(summedForward, Vector3.up, 0.98f);
                    else
                        camForward = Vector3.Lerp(summedForward, Vector3.down, 0.98f);
                }

                // Each held key adds 0.3 along its local axis: A/D for sideways, Q/E for down and
                // up, W/S for back and forward. Opposite keys cancel out.
                Vector3 movement = new Vector3(
                (Input.GetKey(KeyCode.A) ? -0.3f : 0) + (Input.GetKey(KeyCode.D) ? 0.3f : 0),
                (Input.GetKey(KeyCode.E) ? 0.3f : 0) + (Input.GetKey(KeyCode.Q) ? -0.3f : 0),
                (Input.GetKey(KeyCode.W) ? 0.3f : 0) + (Input.GetKey(KeyCode.S) ? -0.3f : 0)
                );

                if (Input.GetKey(KeyCode.LeftShift))
                    movement *= 10 ;
                if (Input.GetKey(KeyCode.LeftControl))
                    movement *= 0.2f;
                // One key gives 0.3 × 10 = 3 units per second, 30 with Shift and 0.6 with Control.
                // The speed is measured in unscaled time, so slowed time doesn't slow flying.
                transform.position += transform.rotation * movement * Time.unscaledDeltaTime * 10f;
                //Rotate
                transform.rotation = Quaternion.LookRotation(camForward);
            }
        }
    }
}
