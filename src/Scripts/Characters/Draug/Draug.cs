/*
 * Enemy character that records where it spawned, keeps its child particle systems stopped until
 * DraugController turns them on, and builds its state machine from DraugFSM. The machine is
 * created in Awake and started in Start. EnableEtheral fades the renderer material's Opacity over
 * fadeDuration seconds and cancels any fade still running, so only one coroutine writes the value
 * at a time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Draug : Character 
{
    public List<ParticleSystem> ParticleSystems = new List<ParticleSystem>();
    public Renderer Renderer;
    public Vector3 SpawnLocation{
        get; private set;
    }
    public float AttackRange = 2;
    public float FollowRange = 30;
    public float ObserveRange = 7;
    public bool BeingWatched = false;
    public bool Standing = false;
    public GameObject[] KillAnimations = new GameObject[4];

    private FSMMachine fsm;

    protected override void Awake()
    {
        base.Awake();

        ParticleSystems.AddRange(GetComponentsInChildren<ParticleSystem>());
        foreach (ParticleSystem p in ParticleSystems)
        { 
            p.Stop();
        }

        SpawnLocation = transform.position;

        // The machine is created here but started only in Start, after the base class has finished
        // its own Start.
        fsm = DraugFSM.CreateMachine(this);
    }

    protected override void Start()
    {
        base.Start();
        fsm.StartMachine();
    }

    private void Update()
    {
        foreach (ParticleSystem p in ParticleSystems)
        {
            // Every particle system is set to a fixed world rotation of -90 degrees about X each
            // frame, so it does not turn with the body.
            p.transform.rotation = Quaternion.Euler(-90,0,0);
        }
    }

    float fadeDuration = 1;
    Coroutine enableEtheralCourtineTracker;
    public void EnableEtheral(bool enable)
    {
        if (enableEtheralCourtineTracker != null)
        {
            StopCoroutine(enableEtheralCourtineTracker);
        }

        enableEtheralCourtineTracker = StartCoroutine(EnableEtheralCourtine(enable));
    }

    void OnDisable()
    {
    }

    IEnumerator EnableEtheralCourtine(bool enable)
    {
        float start = Time.time;
        float duration = 0;
        // The loop runs while elapsed time is below fadeDuration; with fadeDuration 1 and enable
        // true, opacity is 0.5 about half a second in.
        while (start + duration < start + fadeDuration)
        {
            float t = duration / fadeDuration;
            float value = enable ? t : 1 - t;
            Renderer.material.SetFloat("Opacity",value);
            yield return new WaitForEndOfFrame();
            duration += Time.deltaTime;
        }
        // The exact end value is written last because the final loop step stops short of t = 1.
        Renderer.material.SetFloat("Opacity", enable ? 1 : 0);
    }
}
