/*
 * Marks this object as occupied while an object tagged Player overlaps any of its colliders, and
 * exposes that state through Occupied.
 */
using UnityEngine;

public class MultiTrigger : MonoBehaviour
{
    void Awake()
    {
        // Trigger callbacks need a Rigidbody on one side, so one is reused or added, then made
        // kinematic, fully frozen and gravity-free so physics never moves the volume.
        rigidbody = GetComponent<Rigidbody>();

        if (rigidbody == null)
            rigidbody = gameObject.AddComponent<Rigidbody>();

        rigidbody.isKinematic = true;
        rigidbody.constraints = RigidbodyConstraints.FreezeAll;
        rigidbody.useGravity = false;

        // Every collider on this object and its children becomes a trigger, so the volume reports
        // overlaps instead of blocking.
        Collider[] colliders = GetComponentsInChildren<Collider>();
        foreach (Collider col in colliders)
            col.isTrigger = true;


    }
   

    private bool _inzone = false;
    public bool Occupied
    {
        get { return _inzone; }
    }

    private float _time = 0.0f;
    public float Time
    {
        get { return _time; }
    }

    private new Rigidbody rigidbody;

    private string triggerTag = "Player";

    /// <summary>
    /// Stay also sets the flag, so after one tagged collider's Exit clears it, a tagged collider
    /// still inside sets it again on the next physics step.
    /// </summary>
    private void OnTriggerStay(Collider col)
    {
        if (col.tag == triggerTag)
            _inzone = true;
    }
    private void OnTriggerExit(Collider col)
    {
        if (col.tag == triggerTag)
            _inzone = false;
    }

    private void OnTriggerEnter(Collider col)
    {
        if (col.tag == triggerTag)
            _inzone = true;
    }
}
