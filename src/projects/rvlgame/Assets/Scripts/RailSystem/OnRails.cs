/*
 * Walks a target character along a path made from this object's child transforms by feeding a
 * VirtualGamepad rather than moving the transform itself. Initialize turns the children, in
 * hierarchy order, into RailPointInfo entries; children with a RailPointHelper carry their own
 * speed values and are marked as changers. While active, each Update finds the point nearest the
 * target and steers toward the next point, or the previous one in reverse. It scales player input
 * by the current speed values. Reaching the last point, or the first in reverse, calls Stop.
 */
using UnityEngine;
using System.Collections.Generic;
using CinemaDirector;

[RequireComponent(typeof(RailPointHelper))]
public class OnRails : MonoBehaviour
{
    [System.Serializable]
    public class RailPointInfo
    {
        [Range(0.1f, 1.0f)]
        public float ConstantWalk = 0.3f;
        public float ConstantSprint = 0.0f;
        public float ControllableWalk = 1.0f;
        public float ControllableSprint = 1.0f;
        public float delay = 0.0f;
        public bool changer = false;

        public Vector3 Position;
        public Quaternion Rotation;

        /// <summary>
        /// Copies every field from another point, including position and rotation.
        /// </summary>
        public void Set(RailPointInfo info)
        {
            this.ConstantWalk = info.ConstantWalk;
            this.ConstantSprint = info.ConstantSprint;
            this.ControllableWalk = info.ControllableWalk;
            this.ControllableSprint = info.ControllableSprint;
            this.delay = info.delay;
            this.changer = info.changer;

            this.Position = info.Position;
            this.Rotation = info.Rotation;
        }
    }

    List<RailPointInfo> vectorpath;

    public bool ControllableOnEnd = false;
    public EventPlay onEndEvent;
    public Cutscene onEndCutscene;

    /// <summary>
    /// Current speed values; changer points overwrite them as they become the target unless
    /// lockValues is set.
    /// </summary>
    [Range(0.1f, 1.0f)]
    public float ConstantWalk = 0.3f;
    public float ControllableWalk = 1.0f;
    public float ConstantSprint = 0.0f;
    public float ControllableSprint = 1.0f;
    /// <summary>
    /// When set in the inspector, Start calls Play right after Initialize.
    /// </summary>
    public bool active = false;
    public bool lockValues = false;
    /// <summary>
    /// patrol makes Stop flip reverse instead of ending, so the target walks back and forth between
    /// the ends.
    /// </summary>
    public bool patrol = false;
    public bool reverse = false;

    public GameObject target;
    VirtualGamepad Gamepad;
    MovementBiped movement;

    void Start()
    {

        // target must be assigned before Start; the gamepad and movement are looked up among its
        // children.
        Gamepad = target.GetComponentInChildren<VirtualGamepad>();
        movement = target.GetComponentInChildren<MovementBiped>();
        Initialize();

        if (active)
            Play();
    }

    private float elapsed = 0;
    public void SetControllableSprint(float val)
    {
        this.ControllableSprint = val;
    }

    private bool _initialized = false;
    public bool Initialized
    {
        get { return _initialized; }
    }

    public void Initialize()
    {



        // Positions are copied here, so moving a child later does not change the path until
        // Initialize runs again.
        vectorpath = new List<RailPointInfo>();
        foreach (Transform t in transform)
        {

         


            RailPointHelper helper = t.gameObject.GetComponent<RailPointHelper>();

            // Helper points become changers with the helper's values; other points take this
            // component's current values at Initialize time.
            if (helper != null)
            {
                vectorpath.Add(new RailPointInfo()
                {
                    Position = t.transform.position,
                    changer = true,

                    ConstantWalk = helper.ConstantWalk,
                    ConstantSprint = helper.ConstantSprint,
                    ControllableWalk = helper.ControllableWalk,
                    ControllableSprint = helper.ControllableSprint
                });
            }
            else
            {
                vectorpath.Add(new RailPointInfo()
                {
                    Position = t.transform.position,

                    ConstantWalk = ConstantWalk,
                    ConstantSprint = ConstantSprint,
                    ControllableWalk = ControllableWalk,
                    ControllableSprint = ControllableSprint
                });
            }
        }

        _initialized = true;
    }

    private float delayduration = 10;

    void Update()
    {
        if (!active)
            return;

        // Only the forward axis of movement input is used; the rail chooses the direction.
        float input = PlayerInput.ProcessMovementInput().y;
        float sprint = PlayerInput.GetValue(PlayerInput.Buttons.GAME_SPRINT);

        if (!reverse)
            TraversePath(vectorpath, input, sprint);
        else
            TraversePathReverse(vectorpath, input, sprint);
    }

    /// <summary>
    /// Mirror of TraversePath. It scans from the end, so on equal distances the lower index wins,
    /// and it steers toward closest minus 1.
    /// </summary>
    void TraversePathReverse(List<RailPointInfo> points, float walkInput, float sprintInput, Character.TraversePathEndDelegate callback = null)
    {
        int closest = 0;

        float closestDistance = float.MaxValue;

        for (int i = points.Count - 1; i >= 0; i--)
        {
            float dist = Vector3.Distance(points[i].Position, target.transform.position);

            if (dist > closestDistance)
                continue;

            closestDistance = dist;
            closest = i;
        }

        // Being nearest the first point ends the reverse run.
        if (closest == 0)
        {
            Stop();
            return;
        }

        int targetIndex = (closest > 0 ? closest - 1 : closest);

        var targetPoint = points[targetIndex];

        if (targetPoint.changer && !lockValues)
        {
            ConstantWalk = targetPoint.ConstantWalk;
            ConstantSprint = targetPoint.ConstantSprint;
            ControllableWalk = targetPoint.ControllableWalk;
            ControllableSprint = targetPoint.ControllableSprint;
        }

        // The direction is flattened onto the XZ plane and normalized, so height differences
        // between points do not tilt the input.
        Vector2 flatDirection = (new Vector2(targetPoint.Position.x, targetPoint.Position.z) - new Vector2(target.transform.position.x, target.transform.position.z)).normalized;
        Vector3 direction = new Vector3(flatDirection.x, 0, flatDirection.y);

        // The input never drops below the constant speed. With ConstantWalk 0.3 and
        // ControllableWalk 1, a stick value of 0.1 gives max(0.1, 0.3) = 0.3, and 0.8 gives 0.8.
        Gamepad.SetMovementInput(direction * Mathf.Max(walkInput * ControllableWalk, ConstantWalk));
        // Sprint follows the same rule; with ConstantSprint 0, the target sprints only as far as
        // the player presses sprint.
        Gamepad.SprintValue = Mathf.Max(sprintInput * ControllableSprint, ConstantSprint);
    }

    void TraversePath(List<RailPointInfo> points, float walkInput, float sprintInput, Character.TraversePathEndDelegate callback = null)
    {
        int closest = 0;

        float closestDistance = float.MaxValue;

        // Forward scan: on equal distances the higher index wins, because only a strictly greater
        // distance is skipped.
        for (int i = 0; i < points.Count; i++)
        {
            float dist = Vector3.Distance(points[i].Position, target.transform.position);

            if (dist > closestDistance)
                continue;

            closestDistance = dist;
            closest = i;
        }

        // Being nearest the last point ends the forward run.
        if (closest == points.Count-1)
        {
            Stop();
            return;
        }

        // Steers toward the point after the nearest one, so the target keeps heading onward rather
        // than back to a point it is beside.
        int targetIndex = (closest < points.Count - 1 ? closest + 1 : closest);

        var targetPoint = points[targetIndex];

        if (targetPoint.changer && !lockValues)
        {
            ConstantWalk = targetPoint.ConstantWalk;
            ConstantSprint = targetPoint.ConstantSprint;
            ControllableWalk = targetPoint.ControllableWalk;
            ControllableSprint = targetPoint.ControllableSprint;
        }

        Vector2 flatDirection = (new Vector2(targetPoint.Position.x, targetPoint.Position.z) - new Vector2(target.transform.position.x, target.transform.position.z)).normalized;
        Vector3 direction = new Vector3(flatDirection.x, 0, flatDirection.y);

        Gamepad.SetMovementInput(direction * Mathf.Max(walkInput * ControllableWalk, ConstantWalk));
        Gamepad.SprintValue = Mathf.Max(sprintInput * ControllableSprint, ConstantSprint);
    }

    /// <summary>
    /// Turns on Update's steering and calls ReadPlayerInput(false) on the gamepad; Stop passes true
    /// again only when ControllableOnEnd is set.
    /// </summary>
    public void Play()
    {
        active = true;
        Gamepad.ReadPlayerInput(false);
    }

    public void Stop()
    {
        // In patrol mode nothing else runs: the rail stays active and heads the other way on the
        // next frame.
        if(patrol)
        {
            reverse = !reverse;
            return;
        }

        if(ControllableOnEnd)
            Gamepad.ReadPlayerInput(true);

        if(onEndEvent != null)
            onEndEvent.TriggerEvent();

        if(onEndCutscene != null)
            onEndCutscene.Play();


        // The last rail input is cleared before this object is deactivated, since Update no longer
        // runs after that.
        Gamepad.SetMovementInput(Vector3.zero);

        active = false;
        gameObject.SetActive(false);
    }


    void OnDrawGizmos()
    {
        // Draws only after Initialize has filled the path: changers as larger orange spheres,
        // other points as small green ones, with cyan lines joining consecutive points.
        if (vectorpath == null)
            return;

        if (vectorpath.Count == 0)
            return;

        RailPointInfo info = vectorpath[0];

        Gizmos.color = info.changer ? new Color(1, 0.6f, 0) : Color.green;
        Gizmos.DrawWireSphere(info.Position,info.changer ? 0.5f : 0.2f);

        if (vectorpath.Count > 1)
        {
            for (int i = 1; i < vectorpath.Count; i++)
            {
                info = vectorpath[i];
                Gizmos.color = info.changer ? new Color(1, 0.6f, 0) : Color.green;
                Gizmos.DrawWireSphere(info.Position, info.changer ? 0.5f : 0.2f);
                Gizmos.color = Color.cyan;
                Gizmos.DrawLine(vectorpath[i].Position, vectorpath[i - 1].Position);
            }
        }
    }
}
