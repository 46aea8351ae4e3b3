/*
 * Holds a boolean plus the Time.time of its last real change; TimeTrueFor and TimeSinceTrue give
 * the seconds spent in the matching state, and 0 otherwise.
 */
using UnityEngine;

public class AIFlag
{
    private bool isTrue;
    public bool IsTrue
    {
        get { return isTrue; }
        set
        {
            if (value == isTrue) return;
            isTrue = value;
            lastFlipTime = Time.time;
        }
    }

    private float lastFlipTime = 0;
    public float TimeTrueFor { get { return isTrue ? Time.time - lastFlipTime : 0; } }
    public float TimeSinceTrue { get { return !isTrue ? Time.time - lastFlipTime : 0; } }
}
