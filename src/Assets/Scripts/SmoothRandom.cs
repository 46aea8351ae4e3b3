/*
 * Produces a value in 0..1 that eases toward a new target over intervals of random length, giving
 * smooth noise from repeated calls. GetRandom advances the ease through the current interval and
 * calls NewInterval when the interval ends. valueMode decides how the next target is picked.
 */
using UnityEngine;

[System.Serializable]
public class SmoothRandom
{
    public enum Mode { ZERO_ONE, ALTERNATE_DIRECTION, TOTAL_RANDOM }
    public Mode valueMode = Mode.TOTAL_RANDOM;
    public Vector2 intervalRange = new Vector2(0.5f, 0.6f);
    float timeOfLastChange;
    float currentValue;
    float targetValue;
    float valueAtEndOfLastInterval;
    float currentInterval = 0.001f;
    public float maxDeltaPerCall = 0.1f;
    public SmoothRandom(Mode setMode, Vector2 minMaxIntervals)
    {
        valueMode = setMode;
        intervalRange = minMaxIntervals;
    }

    public float GetRandom()
    {
        // On the first call, the starting 0.001 is raised to the range minimum.
        currentInterval = Mathf.Clamp(currentInterval, intervalRange.x, intervalRange.y);

        float intervalRatio = Mathf.Clamp01((Time.timeSinceLevelLoad - timeOfLastChange) / currentInterval);
        if (intervalRatio >= 1f)
        {
            // lateOffset is the time the old interval actually ended, so any overshoot carries
            // into the new interval's progress.
            float lateOffset = timeOfLastChange + currentInterval;
            NewInterval();
            intervalRatio = Mathf.Clamp01((Time.timeSinceLevelLoad - lateOffset) / currentInterval);
        }
        // This is a sine ease-out: progress 0.5 gives 0.707.
        float smoothedIntervalRatio = Mathf.Sin(intervalRatio * 0.5f * Mathf.PI);
        float nextValue = Mathf.Clamp01(Mathf.Lerp(valueAtEndOfLastInterval, targetValue, smoothedIntervalRatio));

        float delta = nextValue - currentValue;
        // The step is limited per call rather than per second, so the output can lag behind the
        // eased curve.
        delta = Mathf.Clamp(delta, -maxDeltaPerCall, maxDeltaPerCall);

        currentValue += delta;

        return currentValue;
    }

    public float GetPlusMinusRandom()
    {
        return (GetRandom() - 0.5f) * 2f;
    }

    void NewInterval()
    {
        float nextInterval = Random.Range(intervalRange.x, intervalRange.y);

        float nextTargetvalue = 0f;
        
        if (valueMode == Mode.ZERO_ONE)
        {
            if (targetValue < 1)
                nextTargetvalue = 1;
            else
                nextTargetvalue = 0;
        }
        else if (valueMode == Mode.ALTERNATE_DIRECTION)
        {
            // When rising or already at 1, the next target falls below 80% of the current one;
            // otherwise it lies above 120%. Going from 0.2 toward 0.5, the next target lies in
            // 0..0.4.
            if (valueAtEndOfLastInterval < targetValue || targetValue == 1)
                nextTargetvalue = Random.Range(0f, targetValue * 0.8f);
            else
                nextTargetvalue = Random.Range(targetValue * 1.2f, 1f);

        }
        else if (valueMode == Mode.TOTAL_RANDOM)
        {
            nextTargetvalue = Random.Range(0f, 1f);
        }
        currentInterval = nextInterval;
        valueAtEndOfLastInterval = currentValue;
        targetValue = nextTargetvalue;

        timeOfLastChange = Time.timeSinceLevelLoad;
    }
}
