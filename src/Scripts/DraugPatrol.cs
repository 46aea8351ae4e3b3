/*
 * An enemy that mumbles at random intervals and kills the player once the player is close in front
 * of it. Update requires the player to be in front and within 1 unit, then starts Attack. Attack
 * clears active so it runs only once. It hides the player object and shows the animated actor on
 * Panim instead, reparents the main camera's parent to attachTarget, picks a kill animation for
 * both animators, and plays the death sounds, camera shakes and achievement.
 */
using UnityEngine;
using System.Collections;

public class DraugPatrol : MonoBehaviour {

    public Animator Panim; // Animator for Player.
    public CameraControl cameraControl;
    public Transform attachTarget;
    public Player Player;
    public bool Standing = true;
    private bool active = true;
    public SceneHandler SceneHandler;
    private Animator danim;
    private MovementBiped movement;
    private Transform Actor { get { return Panim.transform; } }     // The Actor being Synced to and Controlled.

    void Start() {
        danim = GetComponent<Animator>();
        movement = GetComponent<MovementBiped>();
        StartCoroutine(Sounds("DraugMumble", 3, 10));
    }

    void Update() {
        if (!active || GameManager.Instance.PlayerOccupied)
            return;

        Vector3 heading = Player.transform.position - transform.position;
        // The heading is not normalised, so the dot scales with distance. For example, a player
        // 0.5 units straight ahead gives 0.5 and passes, while 0.05 ahead fails.
        float dot = Vector3.Dot(heading, transform.forward);
        if (dot < 0.1f)
            return;

        if (Vector3.Distance(transform.position, Player.transform.position) > 1f)
            return;

        // Attack clears active before its first yield, so Update does not start a second attack on
        // the next frame.
        StartCoroutine(Attack());
    }

    /// <summary>
    /// Loops for as long as the coroutine runs, waiting a random time between min and max seconds
    /// (3–10 s as started) between events.
    /// </summary>
    IEnumerator Sounds(string sound, float min, float max) {
        while (true) {
            UnfabricManager.PlayEvent(sound, gameObject);
            float delay = UnityEngine.Random.Range(min, max);
            yield return new WaitForSeconds(delay);
        }
    }

    IEnumerator Attack() {
        active = false;

        Transform playerghost = Camera.main.transform.parent;
        Vector3 heading = transform.position - Player.transform.position;
        float dot = Vector3.Dot(heading, Player.transform.forward);
        // True when this enemy lies ahead of the player along the player's facing.
        bool infront = dot > 0f;
        
        // The actor and the enemy are both moved to the enemy's position and given the player's
        // rotation, so the paired kill animations line up.
        Vector3 targetPosition = transform.position;
        Quaternion targetRotation = Player.transform.rotation;
        Player.gameObject.SetActive(false);
        cameraControl.enabled = false;
        movement.enabled = false;
        Actor.position = targetPosition;
        Actor.rotation = targetRotation;
        transform.position = targetPosition;
        transform.rotation = targetRotation;
        playerghost.transform.parent = attachTarget;
        playerghost.transform.localPosition = Vector3.zero;
        playerghost.transform.localRotation = Quaternion.Euler(Vector3.zero);
        Actor.gameObject.SetActive(true);

        // Standing selects 0 or 1, otherwise 3 or 4, with "in front" taking the lower value. For
        // example, standing and behind gives 1.
        int index = Standing ? infront ? 0 : 1 : infront ? 3 : 4;
        Panim.SetInteger("Index", index);
        danim.SetInteger("Index", index);

        Panim.SetTrigger("Kill");
        danim.SetTrigger("Kill");

        SceneHandler.PlayerDied(2f, 6f);
        UnfabricManager.PlayEvent("DeathFromDraug", gameObject);
        UnfabricManager.PlayEvent("DeathMusic", gameObject);
        CameraShake.AddImpactShake(1f, 4, transform.position);
        // The sustained shake follows the impact by 0.8 s, and the achievement unlocks 1 s after
        // that.
        yield return new WaitForSeconds(0.8f);
        CameraShake.AddSustainedShake(0.5f, 4, 1, transform.position);
        yield return new WaitForSeconds(1f);
        AchievementsAndStats.UnlockAchievement(AchievementsAndStats.Achievement.KILL_BY_DRAUG);
    }
}
