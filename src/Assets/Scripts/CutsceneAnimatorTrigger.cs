/*
 * Fires a named Animator trigger each time this component is enabled (Startup), or when the
 * TriggeredBy object collides with this one (OnEnter). If no Animator is assigned, the one on this
 * object is used.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CutsceneAnimatorTrigger : MonoBehaviour
{
    public enum Trigger
    {
        Startup,
        OnEnter,
    }

    public Animator Animator;
    public GameObject TriggeredBy;
    public string TriggerName;
    public Trigger Type;

    public int Index;

    void Awake()
    {
        if (Animator == null)
        {
            Animator = GetComponent<Animator>();
        }
    }

    private void OnEnable()
    {
        // Startup fires on every enable, not only the first.
        if(Type == Trigger.Startup)
            Animator.SetTrigger(TriggerName);
    }

    void OnCollisionEnter(Collision col)
    {
        // Collisions are ignored until a TriggeredBy object is assigned.
        if (TriggeredBy == null)
        {
            return;
        }

        if (Type == Trigger.OnEnter && col.gameObject == TriggeredBy)
        {
            Animator.SetTrigger(TriggerName);
        }
    }
}
