/*
 * Scripts a stage sequence around the outhouse as one coroutine started by HelpOuthouse. It plays
 * timed nagging lines until ToiletOpened sets the flag. It then waits for Mother to be far from
 * the outhouse with the camera facing away, plays the escape scene and door sound, and waits for
 * Mother to come back close. It plays further lines and music, then places Child on open walkable
 * ground behind Mother in the camera's view before playing the scare scene. toiletOpened is the
 * only state the two entry methods share.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CinemaDirector;

public class OuthouseHelper : MonoBehaviour {

    public GameObject FirstChild;
    public GameObject Child;
    public GameObject Mother;
    public GameObject Outhouse;
    public GameObject Door;
    public GameObject DoorRef;

    public Cutscene toiletStartScene;
    public Cutscene toiletEscapeScene;
    public Cutscene ScareScene;

    Coroutine MotherWait;
    Coroutine ChildWait;

    bool toiletOpened = false;

    float minRange = 4.0f;

    float escapeAngle = 100.0f;
    float scareAngle = 100.0f;

    public List<Transform> spawnPoint = new List<Transform>();

    float spawnCheckCD = 1.0f; //not in use afaik

    void HelpOuthouse()
    {
        StartCoroutine(HelpOuthouseRoutine());
    }

    void ToiletOpened() {
        toiletOpened = true;
    }

    float MotherToiletDistance() {
        return (Mother.transform.position - Outhouse.transform.position).magnitude;
    }

    IEnumerator HelpOuthouseRoutine() {
        // timeWaited counts seconds since the loop began, and dialogueProgress stops each pair of
        // lines from repeating.
        float waitStarted = Time.time;
        int dialogueProgress = 0;

        while (!toiletOpened) {
            float timeWaited = Time.time - waitStarted;

            // The first pair plays at 20 s and the second at 37 s; after that the loop only polls
            // the flag.
            if (timeWaited > 20f && dialogueProgress < 1) {
                DialogueSystem.PlayDialogue("stage001_mother_in_game_012", true, false, Mother);
                DialogueSystem.PlayDialogue("stage001_espen_in_game_012", true, false,  FirstChild);
                dialogueProgress = 1;
            }

            if (timeWaited > 37f && dialogueProgress < 2) {
                DialogueSystem.PlayDialogue("stage001_mother_in_game_013", true, false, Mother);
                DialogueSystem.PlayDialogue("stage001_espen_in_game_013", true, false, FirstChild);
                dialogueProgress = 2;
            }
            yield return new WaitForEndOfFrame();
        }


        // Once the flag is set, dialogue is aborted, and the follow-up lines start 15 s later.
        DialogueSystem.AbortDialogue(true, true, true);
        yield return new WaitForSeconds(15f);
        DialogueSystem.PlayDialogue("stage001_mother_in_game_018", false, false, Mother);
        yield return new WaitForSeconds(2.5f);
        DialogueSystem.PlayDialogue("stage001_espen_in_game_017", false, false, Child);

        waitStarted = Time.time;
        dialogueProgress = 0;
        bool readyToProceed = false;

        while (!readyToProceed) {
            float timeWaited = Time.time - waitStarted;
            // The dot product of the camera's forward vector with the direction from the outhouse
            // to the camera is positive when the camera faces away: 1 when facing straight away,
            // -1 when facing it.
            float lookAwayDot = Vector3.Dot(Camera.main.transform.forward, (Camera.main.transform.position - Outhouse.transform.position).normalized);

            bool lookingAway = lookAwayDot > 0.0f;
            bool farEnoughAway = MotherToiletDistance() > 19f;

            // Both conditions must hold in the same frame: Mother more than 19 units from the
            // outhouse and the camera facing away.
            readyToProceed = farEnoughAway && lookingAway;

            // Reminders play only while Mother is still within 19 units. Each reminder block also
            // pauses the check for its waits: 12 s for the first and 13 s for the second.
            if (timeWaited > 8f && dialogueProgress < 1 && !farEnoughAway) {
                dialogueProgress = 1;
                DialogueSystem.PlayDialogue("stage001_mother_in_game_019", false, false, Mother);
                yield return new WaitForSeconds(3f);
                DialogueSystem.PlayDialogue("stage001_espen_in_game_018", false, false, Child);
                yield return new WaitForSeconds(9f);
            }

            if (timeWaited > 20f && dialogueProgress < 2 && !farEnoughAway) {
                dialogueProgress = 2;
                DialogueSystem.PlayDialogue("stage001_espen_in_game_019", false, false, Child);
                yield return new WaitForSeconds(4f);
                DialogueSystem.PlayDialogue("stage001_mother_in_game_020", false, false, Mother);
                yield return new WaitForSeconds(9f);
            }
            yield return new WaitForEndOfFrame();
        }

        yield return new WaitForSeconds(1f);
        toiletEscapeScene.Play();
        UnfabricManager.PlayEvent("DoorCreakOpen", Outhouse);
        yield return new WaitForSeconds(1.5f);
        DialogueSystem.PlayDialogue("stage001_mother_in_game_021", false, false, Mother);
        yield return new WaitForSeconds(3f);

        readyToProceed = false;
        // Waits for Mother to come within 12 units of the outhouse again.
        while (!readyToProceed) {
            readyToProceed = MotherToiletDistance() < 12f;

            yield return new WaitForEndOfFrame();
        }

        DialogueSystem.PlayDialogue("stage001_mother_in_game_022", false, false,  Mother);
        UnfabricManager.PlayEvent("EspenToiletMusic", null);

        yield return new WaitForSeconds(6f);
        DialogueSystem.PlayDialogue("stage001_mother_in_game_023", false, false,  Mother);
        yield return new WaitForSeconds(6f);
        DialogueSystem.PlayDialogue("stage001_mother_in_game_024", false, false,  Mother);
        yield return new WaitForSeconds(4f);

        // We wait until the player is away and then spawn
        readyToProceed = false;
        RaycastHit rayHit = new RaycastHit();
        while (!readyToProceed) {
            // Camera forward is flattened onto the ground plane, so looking up or down does not
            // change where Child is placed.
            Vector3 cameraForward = Vector3.ProjectOnPlane(Camera.main.transform.forward, Vector3.up).normalized;
            
            // Only tries while Mother faces roughly the same way as the camera: a dot product
            // above 0.6, about 53 degrees or less.
            if (Vector3.Dot(cameraForward, Mother.transform.forward) > 0.6f) {
                float castRadius = 0.6f;
                Vector3 originPos = Mother.transform.position + Vector3.up + cameraForward * castRadius;
                float castDistance = 4.0f;
                // The sphere starts one radius ahead of Mother, one unit up, and sweeps 4.6 units
                // backward. A clear sweep means no stopping layer lies between Mother and the spot
                // 4 units behind her.
                if (!Physics.SphereCast(originPos, castRadius, -cameraForward, out rayHit, castDistance + castRadius, LayersAndTags.AllStoppingLayers_Mask)) {
                    // A 1.5-unit downward ray from that spot must then hit walkable ground; the
                    // hit point becomes Child's position, and Child turns to face Mother.
                    if (Physics.Raycast(Mother.transform.position + Vector3.up - cameraForward * castDistance, Vector3.down, out rayHit, 1.5f, LayersAndTags.AllWalkableLayers_Mask)) {
                        readyToProceed = true;
                        Child.transform.position = rayHit.point;
                        Child.transform.LookAt(Mother.transform);
                    }
                }
            }

            yield return new WaitForEndOfFrame();
        }
        // Child is activated only after placement, so it appears already in position.
        Child.SetActive(true);
        ScareScene.Play();
    }
}
