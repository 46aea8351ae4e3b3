/*
 * Lets the player pan and zoom a camera over an item. Activation disables the player's movement,
 * pad and camera control. It then flies the camera to Overview over about a second, shows the gui
 * and hands input to Update. Panning maps two 0–1 values onto the W–E and S–N anchors. Zoom blends
 * from Overview toward that point. The back button restores player control and clears the
 * trigger's flag so the event can fire again.
 */
using UnityEngine;
using System.Collections;

public class ItemPanView : MonoBehaviour {

	public EventPlay trigger;

	public Transform N, S, W, E, Overview, gui;

	public CameraControl cam;
	public MovementBiped movement;
	public VirtualGamepad pad;

	public float panSpeed = 1f;
	public float zoomSpeed = 1f;

	/// <summary>
	/// activated stops the fly-in from being restarted. active only turns true after the fly-in
	/// ends, so Update ignores input while the camera is moving.
	/// </summary>
	bool activated, active;

	/// <summary>
	/// These values carry over between activations; only zoom is reset. localY starts at 1, the N
	/// end, and localX at 0, the W end.
	/// </summary>
	float localX, localY = 1f, localZoom;
	
	// Update is called once per frame
	void Update () {
		if(!active)
			return;

		if(PlayerInput.GetButtonDown(PlayerInput.Buttons.MENU_BACK)) {
			Deactivate();
			return;
		}

		Vector2 movementInput = PlayerInput.ProcessMovementInput();

		float xInput = movementInput.x;
		float yInput = movementInput.y;
		// Sprint minus sneak: sprint pushes zoom toward the panned point and sneak pushes it back
		// toward Overview.
		float zInput = PlayerInput.GetValue(PlayerInput.Buttons.GAME_SPRINT) - PlayerInput.GetValue(PlayerInput.Buttons.GAME_SNEAK);

		// Clamping keeps every coordinate in 0..1, so the camera never leaves the area spanned by
		// the anchors.
		localX = Mathf.Clamp01(localX + xInput*panSpeed*Time.deltaTime);
		localY = Mathf.Clamp01(localY + yInput*panSpeed*Time.deltaTime);
		localZoom = Mathf.Clamp01(localZoom + zInput*zoomSpeed*Time.deltaTime);

		cam.transform.position = ProcessInput(localX, localY, localZoom);
	}

	/// <summary>
	/// Example: x=1, y=0, zoom=1 gives the midpoint between E and S. zoom=0 gives Overview whatever
	/// x and y are. Rotation is never touched here, so it stays at Overview's rotation from the
	/// fly-in.
	/// </summary>
	Vector3 ProcessInput(float x, float y, float zoom) {
		Vector3 interX = Vector3.Lerp(W.position, E.position, x);
		Vector3 interY = Vector3.Lerp(S.position, N.position, y);
		Vector3 interMid = Vector3.Lerp(interX, interY, 0.5f);
		Vector3 zoomedPos = Vector3.Lerp(Overview.position, interMid, zoom);
		return zoomedPos;
	}

	void Activate() {
		if(activated)
			return;
		// Resetting zoom means panning starts from Overview, exactly where the fly-in ends, with
		// no jump.
		localZoom = 0f;

		StartCoroutine(ActivationRoutine());
	}

	void Deactivate() {
		activated = false;
		active = false;
		EnablePlayer(true);
		trigger.triggered = false;

		gui.gameObject.SetActive(false);
	}

	IEnumerator ActivationRoutine() {
		activated = true;

		EnablePlayer(false);

		Transform camera = cam.transform;
		Vector3 originPos = camera.position;
		Quaternion originRot = camera.rotation;

		float duration = 0f;

		// duration adds up frame time, so the blend lasts about one second. The camera is snapped
		// to Overview afterward because the last step can stop short of 1.
		while(duration < 1f) {
			camera.position = Vector3.Lerp(originPos, Overview.position, duration);
			camera.rotation = Quaternion.Lerp(originRot, Overview.rotation, duration);
			yield return new WaitForEndOfFrame();
			duration += Time.deltaTime;
		}

		camera.position = Overview.position;
		camera.rotation = Overview.rotation;

		gui.gameObject.SetActive(true);
		active = true;
	}

	void EnablePlayer(bool enable=true) {
		movement.enabled = enable;
		pad.enabled = enable;
		cam.enabled = enable;

		// PlayerOccupied is always the opposite of enable.
		GameManager.Instance.PlayerOccupied = !enable;
	}
}
