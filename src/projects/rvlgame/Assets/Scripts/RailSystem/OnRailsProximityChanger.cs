/*
 * Once the rail's target comes within range of any proximity checker, overwrites the OnRails speed
 * values and lock flag with this component's own. It then applies each item: a GameObject is set
 * active or inactive, an EventPlay is triggered when enable is true, and any other MonoBehaviour
 * is enabled or disabled. The _triggered flag makes this happen at most once for the component's
 * lifetime.
 */
using UnityEngine;

public class OnRailsProximityChanger : MonoBehaviour
{
    [System.Serializable]
    public class ProxItem
    {
        public Object Object;
        public bool enable;
    }

    public OnRails rails;
    public Transform[] proximityCheckers;
    public float range;
    public float ConstantSprint;
    public float ConstantWalk;
    public float ControllableSprint;
    public float ControllableWalk;
    /// <summary>
    /// Defaults to true, so changer points the rail passes later do not replace these values.
    /// </summary>
    public bool LockValues = true;
    public ProxItem[] items;

    bool _triggered = false;

    void Update()
    {
        if (_triggered)
            return;

        foreach (var prox in proximityCheckers)
        {
            if (Vector3.Distance(prox.position, rails.target.transform.position) < range)
            {
                Trigger();
                break;
            }
        }
    }

    void Trigger()
    {
        if (_triggered)
            return;

        rails.ConstantSprint = ConstantSprint;
        rails.ConstantWalk = ConstantWalk;
        rails.ControllableSprint = ControllableSprint;
        rails.ControllableWalk = ControllableWalk;
        rails.lockValues = LockValues;

        foreach (var item in items)
        {
            // Types are tested in order: GameObject, then EventPlay, then any MonoBehaviour.
            // Objects of other types are ignored.
            GameObject go = item.Object as GameObject;
            if (go != null)
            {
                go.SetActive(item.enable);
                continue;
            }

            EventPlay ep = item.Object as EventPlay;
            if (ep != null)
            {
                // With enable false, an EventPlay is skipped rather than disabled.
                if (item.enable)
                    ep.TriggerEvent();
                continue;
            }

            MonoBehaviour mono = item.Object as MonoBehaviour;
            if (mono != null)
            {
                mono.enabled = item.enable;
                continue;
            }
        }

        _triggered = true;
    }
}
