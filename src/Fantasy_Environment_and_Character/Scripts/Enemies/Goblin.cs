/*
 * Sets up a goblin character. Awake builds its state machine, and Start gives it full input
 * weight, attaches a green point light, collects every object tagged as a goblin hiding place and
 * starts the machine. Hide and GoOutOfHiding are coroutines for the hiding state; each fires an
 * animator trigger and then waits for the length of the animation that is playing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(FSMMachine))]
[RequireComponent(typeof(MovementBiped))]
public class Goblin : Character, StateHiding.ICanHide
{
    public static string JumpTrigger = "Jump";
    public static string TauntTrigger = "Taunt";
    public static string RandomIdleTrigger = "RandomIdle";
    public static string LaughTrigger = "Laugh";

    private FSMMachine fsm;

    public List<GameObject> HidingPoints = new List<GameObject>();

    protected override void Awake()
    {
        base.Awake();

        // The machine is built in Awake but started in Start, after the hiding points have been
        // gathered.
        fsm = GoblinFSM.CreateGoblinMachine(this);
    }

    // Use this for initialization
    protected override void Start()
    {
        InputWeight = 1;

        Light flare = gameObject.AddComponent<Light>();
        flare.type = LightType.Point;
        flare.range = 5;
        flare.intensity = 2;
        flare.color = Color.green;

        // Tagged places are added to any points already assigned in the inspector.
        HidingPoints.AddRange(GameObject.FindGameObjectsWithTag(LayersAndTags.GoblinHidingPlace_Tag));

        fsm.StartMachine();
    }

    public GameObject CurrentHidingPlace { get; set; }

    public List<GameObject> HidingSpots()
    {
        return HidingPoints;
    }

    public IEnumerator Hide(GameObject targetLocationGameObject)
    {
        Animator anim = GetComponentInChildren<Animator>();
        anim.SetTrigger(TauntTrigger);
        Debug.Log("Triggering jump out of hiding");
        // Waiting until the end of the frame gives the animator an update after the trigger,
        // before the state length is read.
        yield return new WaitForEndOfFrame();
        AnimatorStateInfo info = anim.GetCurrentAnimatorStateInfo(0);
        yield return new WaitForSeconds(info.length);
    }
    
    public IEnumerator GoOutOfHiding(GameObject targetLocationGameObject)
    {
        Animator anim = GetComponentInChildren<Animator>();
        anim.SetTrigger(JumpTrigger);
        Debug.Log("Triggering jump out of hiding");
        yield return new WaitForEndOfFrame();
        AnimatorStateInfo info = anim.GetCurrentAnimatorStateInfo(0);
        yield return new WaitForSeconds(info.length);
    }
}
