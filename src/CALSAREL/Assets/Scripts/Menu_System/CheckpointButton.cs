/*
 * Holds inspector-assigned references for one checkpoint entry: its button, event trigger, stage
 * and name labels, and icon.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class CheckpointButton : MonoBehaviour
{
    #region references
    public Button Button;
    public EventTrigger EventTrigger;
    public Text StageName;
    public Text Name;
    public Image Icon;
    #endregion
}
