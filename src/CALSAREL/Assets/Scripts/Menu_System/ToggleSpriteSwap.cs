/*
 * Shows one of two graphics depending on a toggle's state: On while it is on, Off while it is off.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleSpriteSwap : MonoBehaviour
{
    #region references
    public Toggle target;
    public Graphic On;
    public Graphic Off;
    #endregion

    #region private variables
    private Sprite normalSprite;
    #endregion

    #region event functions
     /// <summary>
     /// The graphics are synced once at start, then on every value change. The listener reads
     /// target.isOn rather than its argument.
     /// </summary>
     protected void Start()
    {
        On.enabled = target.isOn;
        Off.enabled = !target.isOn;

        target.onValueChanged.AddListener((bool value) =>
        {
            On.enabled= target.isOn;
            Off.enabled = !target.isOn;
            
        });
    }
    #endregion
}
