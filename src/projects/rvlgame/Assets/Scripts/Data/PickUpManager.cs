/*
 * Runs the inspection sequence whenever any PickUp raises OnPickUp. It fills the overlay texts
 * from the collectible data and freezes player control and the listed behaviours. It then glides
 * the player ghost to the pickup's LookTransform, shows the overlay and waits until the back
 * button clears active. After that it glides back, calls Collect on the pickup, restores control
 * and plays the stinger. The handleflashlight, original and target fields are shared across calls,
 * so they hold the values of the most recent pickup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class PickUpManager : MonoBehaviour
{
    public float CameraSnapSpeed = 1.0f;
    public GameObject PlayerGhost;
    public GameObject OverlayGameObject;
    public GameObject ClearTextBackground;
    public GameObject TextHolder;
    public Text OverlayText;
    public Text Title;
    public Text Subtitle;
    public ScrollRect ScrollRect;
    public List<MonoBehaviour> DisableBehaviours;

    bool active;
    bool handleflashlight;

    PositionInfo original;
    PositionInfo target;

    /// <summary>
    /// Subscribes while enabled; OnDisable unsubscribes, so a disabled manager ignores pickups.
    /// </summary>
    void OnEnable()
    {
        PickUp.OnPickUp += OnPickup;
    }

    struct PositionInfo
    {
        public Vector3 position;
        public Quaternion rotation;
    }

    void Update()
    {
        if (active)
        {
            // Back ends the inspection: clearing active lets the wait loop in HandlePickUp finish.
            if (PlayerInput.GetButtonDown(PlayerInput.Buttons.MENU_BACK))
            {
                ActivateClearText(false); 
                active = false;
            }

            // Interact toggles the full-text panel, based on whether the scroll view is currently
            // visible.
            if (PlayerInput.GetButtonDown(PlayerInput.Buttons.GAME_INTERACT))
                ActivateClearText(!ScrollRect.gameObject.activeSelf);

            // this handles the text move input
            if (ScrollRect.verticalScrollbar.gameObject.activeInHierarchy)
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(ScrollRect.verticalScrollbar.gameObject);
        }
    }

    void ActivateClearText(bool activate)
    {
        ScrollRect.gameObject.SetActive(activate);
        ClearTextBackground.SetActive( activate);
        TextHolder.gameObject.SetActive(activate);
    }

    void OnPickup(PickUp pickup)
    {
        // Finds the collectible whose id equals the pickup's ID; the story type behind its sid
        // chooses between description (Journal) and itemdescription.
        Collectible colle = PickUp.Collectibles.Collectibles.FirstOrDefault(p => p.id == pickup.ID);

        // StartCoroutine runs until the first frame yield inside the glide, so the texts below are
        // set before the overlay is shown.
        StartCoroutine(HandlePickUp(pickup));

        ActivateClearText(false);

        var story = PickUp.StoryIDfromSID(colle.sid);

        OverlayText.text = story.type == StoryID.StoryType.Journal ? colle.description : colle.itemdescription;
        Title.text = colle.name;
        Subtitle.text = story.title;
    }

    IEnumerator HandlePickUp(PickUp pickup)
    {
        CameraControl control = PlayerGhost.GetComponentInChildren<CameraControl>();
        Player player = control.actors[control.ActorIndex];

        // Records whether the flashlight was on, so it can be switched off mid-glide and turned
        // back on at the end.
        if (player.Flashlight != null)
        {
            handleflashlight = player.Flashlight.enabled;
        }
        else
        {
            handleflashlight = false;
        }

        EnablePlayer(false);
        GameManager.Instance.PlayerOccupied = true;

        // Both poses are captured once; the return glide passes them in the opposite order.
        original = new PositionInfo() { position = PlayerGhost.transform.position, rotation = PlayerGhost.transform.rotation };

        target = new PositionInfo() { position = pickup.LookTransform.position, rotation = pickup.LookTransform.rotation };

        foreach (MonoBehaviour behaviour in DisableBehaviours)
        {
            if (behaviour != null)
                behaviour.enabled = false;
        }

        // Yielding on the nested coroutine holds the sequence until the glide has finished, and
        // only then shows the overlay.
        yield return StartCoroutine(MoveTransformTo(PlayerGhost.transform, original, target, CameraSnapSpeed));

        OverlayGameObject.SetActive(true);

        active = true;

        // Polls once per frame until Update sees the back button.
        while (active)
            yield return new WaitForEndOfFrame();

        ActivateClearText(false);

        foreach (MonoBehaviour behaviour in DisableBehaviours)
        {
            if (behaviour != null)
                behaviour.enabled = true;
        }

        // Listed behaviours are re-enabled before the glide back, but player control only after it
        // and after Collect.
        yield return StartCoroutine(MoveTransformTo(PlayerGhost.transform, target, original, CameraSnapSpeed));

        pickup.Collect();

        EnablePlayer();

        GameManager.Instance.PlayerOccupied = false;

        OverlayGameObject.SetActive(false);

        // The stinger plays 0.7 s after the overlay closes, followed by the collectible progress
        // update.
        yield return new WaitForSeconds(0.7f);

        UnfabricManager.PlayEvent(pickup.pickupStinger, null);

        AchievementsAndStats.UpdateCollectibleProgress();

        // The flashlight is turned back on only if it was on when the sequence began.
        if (handleflashlight)
        {
            player.Flashlight.enabled = true;
        }
    }

    /// <summary>
    /// Toggles camera control together with the movement and gamepad of the actor chosen by the
    /// camera's ActorIndex.
    /// </summary>
    void EnablePlayer(bool enable = true)
    {
        CameraControl control = PlayerGhost.GetComponentInChildren<CameraControl>();
        control.enabled = enable;
        Player player = control.actors[control.ActorIndex];

        player.Movement.enabled = enable;
        player.gamepad.enabled = enable;
    }

    /// <summary>
    /// delay is the glide duration in seconds, and t is the elapsed time divided by delay; for
    /// example, delay 1 with 0.25 s elapsed gives t 0.25. The last loop pass computes t of at least
    /// 1, and the final assignments then set the exact target pose.
    /// </summary>
    IEnumerator MoveTransformTo(Transform ob, PositionInfo start, PositionInfo target, float delay)
    {
        float duration = 0f;
        float t = 0f;
        bool flashLightHalfPointHandled = false;

        while (t < 1.0f)
        {
            t = duration / delay;

            ob.position = Vector3.Lerp(start.position, target.position, t);
            ob.rotation = Quaternion.Slerp(start.rotation, target.rotation, t);

            yield return new WaitForEndOfFrame();

            duration += Time.deltaTime;

            // The flashlight goes off once per glide, on the first frame after t passes 0.5, in
            // both directions.
            if (t > 0.5f && !flashLightHalfPointHandled)
            {
                flashLightHalfPointHandled = true;

                if (handleflashlight)
                {
                    CameraControl control = PlayerGhost.GetComponentInChildren<CameraControl>();
                    Player player = control.actors[control.ActorIndex];

                    player.Flashlight.enabled = false;
                }
            }
        }

        ob.position = target.position;
        ob.rotation = target.rotation;
    }

    void OnDisable()
    {
        PickUp.OnPickUp -= OnPickup;
    }
}
