/*
 * A trigger checkpoint that lights up the first time a Player-tagged collider enters it. On that
 * first contact it passes its ID to SceneHandler.SaveCheckpoint, ramps its light and stone
 * emission up over triggerDuration seconds, and raises the global "Checkpoint" value. SpawnPlayer
 * is the other way in: it places the player and camera at spawnLocation and shows the lit state at
 * once. The triggered flag makes either path happen only once. setSkyOnStart is set only by
 * SpawnPlayer, so the sky progress is applied only if SpawnPlayer runs before this object's Start.
 */
using UnityEngine;
using System.Collections;



public class Checkpoint : MonoBehaviour
{
    public int ID;
    public GameObject spawnLocation, menuCameraLocation;
    public Renderer stoneRenderer;
    public Light lightSource;
    private bool triggered, setSkyOnStart;
    public float skyProgressOnLoad;
    private float triggerDuration = 2f;
    public EventPlay eventOnSpawn;
    public bool playSound = true;
    public float lightIntensity = 0.5f, emissionIntensity = 1f;

    /// <summary>
    /// Starts the stone dark so CheckPointEffect has something to ramp from. The _EMISSION keyword
    /// must be enabled or the emission colour set later has no visible effect. Using .material
    /// gives this renderer its own material instance.
    /// </summary>
    public void Awake() {
        if (lightSource != null)
            lightSource.intensity = 0;

        if (stoneRenderer != null ) {
            stoneRenderer.material.EnableKeyword("_EMISSION");
            stoneRenderer.material.SetColor("_EmissionColor", new Color(0.001f, 0.001f, 0.001f));
        }
    }

    public void Start() {

        // setSkyOnStart is private and is only set in SpawnPlayer.
        if (setSkyOnStart)
            Skydome.SetSkyProgress(skyProgressOnLoad);
    }

    void OnTriggerEnter(Collider col)
    {
        // The triggered check is repeated inside TriggerCheckpoint, so calls from elsewhere are
        // also guarded.
        if (col.tag == "Player" && !triggered)
            TriggerCheckpoint();
    }

    public void TriggerCheckpoint()
    {
        if (triggered)
            return;

        // Set before the save, the effect and the global update so that any later call returns
        // early.
        triggered = true;
        SceneHandler.SaveCheckpoint(ID);
        StartCoroutine(CheckPointEffect());
        IncreaseGlobalVariable();
    }

    /// <summary>
    /// Fades the light and emission from zero to their targets. For example, with the default 2 s
    /// duration, after 1 s progress is 0.5, so the light is 0.5 × 0.5 = 0.25.
    /// </summary>
    IEnumerator CheckPointEffect() {
        float startTime = Time.time;

        if (playSound)
            UnfabricManager.PlayEvent("RunestoneActivate", gameObject);

        while (true)
        {
            float progress = Mathf.Clamp01((Time.time - startTime) / triggerDuration);
            if (lightSource != null)
                lightSource.intensity = progress * lightIntensity;

            float emission = progress * emissionIntensity;
            if (stoneRenderer != null)
                stoneRenderer.material.SetColor("_EmissionColor", new Color(emission, emission, emission));
         
            // The target values are written on the frame where progress reaches 1, and only then
            // does the loop stop.
            if (progress >= 1)
                yield break;
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Marks the checkpoint triggered so that entering its volume later does not save or replay the
    /// effect.
    /// </summary>
    public void SpawnPlayer(GameObject player)
    {
        triggered = true;
        setSkyOnStart = true;
        player.transform.position = spawnLocation.transform.position;
        player.transform.rotation = Quaternion.LookRotation(spawnLocation.transform.forward);

        CameraControl cameraControl = FindObjectOfType<CameraControl>();
        if (cameraControl != null) {
            Transform cam = cameraControl.transform;
            // Places the camera 2 units above the player and one unit back along the camera's
            // current forward, before the transition and look direction are applied.
            cam.position = player.transform.position + Vector3.up * 2f - cam.transform.forward;
            cam.rotation = player.transform.rotation;
            cameraControl.StartTransition(1);
            cameraControl.SetLookDirection(spawnLocation.transform.forward);
        }

        DeactivateCheckpoint();

        if (eventOnSpawn != null)
            eventOnSpawn.TriggerEvent();
    }

    /// <summary>
    /// Despite the name, this shows the final lit state instantly: the light is set to
    /// lightIntensity and the emission to full white.
    /// </summary>
    public void DeactivateCheckpoint()
    {
        triggered = true;
        if (lightSource != null)
            lightSource.intensity = lightIntensity;
        if (stoneRenderer != null)
            stoneRenderer.material.SetColor("_EmissionColor", new Color(1f, 1f, 1f));
    }

    public void IncreaseGlobalVariable() {
        int index = SceneHandler.CheckpointIndex(ID);
        // The value only ever rises. For example, if 3 is stored and this checkpoint's index is 2,
        // nothing changes.
        if(index > GlobalVariables.Instance.GetValue("Checkpoint"))
            GlobalVariables.Instance.SetValue("Checkpoint", index);
    }

    /// <summary>
    /// Editor aid: a green sphere marks the checkpoint, a smaller one marks the spawn point with a
    /// line joining them, and a red line shows the spawn facing. The previous gizmo colour is
    /// restored afterwards.
    /// </summary>
    void OnDrawGizmos()
    {
        Color origcol = Gizmos.color;
        Gizmos.color = Color.green;
        Gizmos.DrawSphere(transform.position, 0.5f);
        if (spawnLocation != null) {
            Gizmos.DrawSphere(spawnLocation.transform.position, 0.3f);
            Gizmos.DrawLine(transform.position, spawnLocation.transform.position);
            Gizmos.color = Color.red;
            Gizmos.DrawLine(spawnLocation.transform.position, spawnLocation.transform.position + spawnLocation.transform.forward);
        }
        Gizmos.color = origcol;
    }
}
