/*
 * Holds the Huldra enemy's tunable values and per-frame perception flags, and builds and starts
 * her state machine in Awake. The Play, Attack, Flee and Hidden states and their transitions read
 * these fields. Update aims her look at the player's head height and refreshes the flags from the
 * flashlight, the torch and the listed point lights.
 */
using UnityEngine;

public class Huldra : Character {
	
	public Animator Animator { get; private set; }
	
	public Transform[] hidingSpots;
	public Transform[] pointLights;
	
	public bool CanAttack { get; private set; }
	public bool immuneToLight = false;
	
    private new FSMMachine fsm;
    private new Collider collider;
    private Coroutine fadeRoutine;
	
	public float maxPlayTime = 8;
	public float playTimeReduction = 1;

    public float playDistance = 15;

    public float tooClose = 9;
    public float killRange = 2;

    private AIFlag beingShoneOn = new AIFlag();
    public AIFlag beingBothered = new AIFlag();
    public AIFlag beingHurt = new AIFlag();

    public AIFlag playerInLight = new AIFlag();

    protected override void Awake()
    {
        base.Awake();

        Animator = GetComponentInChildren<Animator>();

        fsm = HuldraFSM.CreateMachine(this);

        fsm.StartMachine();
    }

    protected override void Update()
    {
        base.Update();

        SetLookAtTarget(PlayerCharacter.transform.position + Vector3.up * 1.7f, false);

        bool shoneOn = PlayerCharacter.Flashlight.ShiningOnObject(transform.position + Vector3.up * 1.6f);
        bool burned = PlayerCharacter.Torch.BurnAmount(gameObject) > 0.3f;

        // Being burned by the torch above 0.3 counts the same as being lit by the flashlight.
        beingShoneOn.IsTrue = shoneOn || burned;

        Vector3 toPlayer = PlayerCharacter.transform.position - transform.position;
        float distanceToPlayer = toPlayer.magnitude;

        // Both flags stay true for 0.2 seconds after the light leaves her and differ only by
        // range: 40 units for bothered, 15 for hurt.
        beingBothered.IsTrue = beingShoneOn.TimeSinceTrue < 0.2f && distanceToPlayer < 40;
        beingHurt.IsTrue = beingShoneOn.TimeSinceTrue < 0.2f && distanceToPlayer < 15;

        bool pnl = false;

        for (int i = 0; i < pointLights.Length; i++)
        {
            Vector3 dist = pointLights[i].transform.position - PlayerCharacter.transform.position;

            // The player counts as in light when within 7 units of any listed point light, so the
            // squared distance is compared against 49.
            if (dist.sqrMagnitude < 7 * 7)
            {
                pnl = true;
                break;
            }
        }

        playerInLight.IsTrue = pnl && !immuneToLight;
    }
}
