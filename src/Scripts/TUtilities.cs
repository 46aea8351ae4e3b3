/*
 * Static helpers for curve sampling, reflection-based member copying, time-driven oscillators,
 * point and line geometry, value remapping and easing. Several helpers read
 * Time.timeSinceLevelLoad, so their output depends on when they are called rather than on stored
 * state.
 */
using UnityEngine;
using System.Collections.Generic;

public class TUtilities
{

    /// <summary>
    /// Samples a single Bézier curve that uses every input point as a control point, evaluated by
    /// De Casteljau's repeated interpolation. The curve touches only the first and last points.
    /// </summary>
    public static Vector3[] MakeSmoothCurve(Vector3[] arrayToCurve, float smoothness)
    {
        List<Vector3> points;
        List<Vector3> curvedPoints;
        int pointsLength = 0;
        int curvedLength = 0;

        if (smoothness < 1.0f) smoothness = 1.0f;

        pointsLength = arrayToCurve.Length;
        // Four points with smoothness 2 give a curvedLength of 7. With the inclusive loop, that
        // yields 8 samples at t = 0, 1/7, ..., 1. An empty array gives -1, and the list
        // constructor throws on a negative capacity.
        curvedLength = (pointsLength * Mathf.RoundToInt(smoothness)) - 1;
        curvedPoints = new List<Vector3>(curvedLength);

        float t = 0.0f;
        for (int pointInTimeOnCurve = 0; pointInTimeOnCurve < curvedLength + 1; pointInTimeOnCurve++)
        {
            t = Mathf.InverseLerp(0, curvedLength, pointInTimeOnCurve);
            // The copy is remade for each sample because the inner loops overwrite it in place and
            // leave the curve point in points[0].
            points = new List<Vector3>(arrayToCurve);
            for (int j = pointsLength - 1; j > 0; j--)
            {
                for (int i = 0; i < j; i++)
                {
                    points[i] = (1 - t) * points[i] + t * points[i + 1];
                }
            }

            curvedPoints.Add(points[0]);
        }

        return (curvedPoints.ToArray());
    }


    /// <summary>
    /// Copies the property and field values declared on target's runtime type, public or not but
    /// excluding inherited ones. If the runtime types differ, target is left unchanged. Failures in
    /// property setters are ignored.
    /// </summary>
    public static void CopyObject<T>(ref T target, T obToCopy)
    {
        var targetType = target.GetType();
        if (targetType != obToCopy.GetType())
        {
            return;
        }

        var flags = System.Reflection.BindingFlags.Public
            | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance
            | System.Reflection.BindingFlags.DeclaredOnly;
        var properties = targetType.GetProperties(flags);

        foreach (var property in properties)
        {
            if (property.CanWrite)
            {
                try { property.SetValue(target, property.GetValue(obToCopy, null), null); }
                catch { }
            }
        }

        var fields = targetType.GetFields(flags);

        foreach (var field in fields)
        {
            field.SetValue(target, field.GetValue(obToCopy));
        }
    }


    public static float OscillatingFloat01(float secondsWaveLength, int uniqueID)
    {
        float value;

        // uniqueID shifts the phase by whole seconds so different IDs don't move in step. With a
        // wavelength of 4 at time 1 and ID 0, the ratio is 0.25, sin is 1 and the output is 1.
        value = Mathf.Abs(Mathf.Abs(Time.timeSinceLevelLoad) + uniqueID) % secondsWaveLength; //top portion of modulo
        float ratio = value / secondsWaveLength;//bottom portion of modulo

        return 0.5f * Mathf.Sin(2 * Mathf.PI * ratio) + 0.5f;
    }

    public static float OscillatingFloatPlusMinus(float secondsWaveLength, int uniqueID)
    {
        float value;

        value = Mathf.Abs(Mathf.Abs(Time.timeSinceLevelLoad) + uniqueID) % secondsWaveLength; //top portion of modulo
        float ratio = value / secondsWaveLength;//bottom portion of modulo

        float output = Mathf.Sin(2 * Mathf.PI * ratio);

        return output;
    }

    /// <summary>
    /// Moves lastValue toward a sine wave, which onlyPositive shifts into 0..waveSize. Each call
    /// moves it by at most 2 × waveSize × wavesPerSecond × deltaTime; size 1 at 1 Hz with delta
    /// 0.02 caps it at 0.04.
    /// </summary>
    public static float MorphableSine(float lastValue, float wavesPerSecond, float waveSize, float deltaTime, bool onlyPositive)
    {
        float time = Time.timeSinceLevelLoad;

        float phaseShift = 0f;

        float newTarget = ((waveSize * Mathf.Sin(2 * Mathf.PI * wavesPerSecond * time + phaseShift)) + (onlyPositive ? waveSize : 0f)) * (onlyPositive ? 0.5f : 1f);

        float deltaLimit = waveSize * wavesPerSecond * deltaTime * 2f;
        float newer = lastValue + Mathf.Clamp(newTarget - lastValue, -deltaLimit, deltaLimit);

        return newer;
    }

    public static void InitializeAudioSourceForBGM(AudioSource source)
    {
        source.dopplerLevel = 0;
        source.spatialBlend = 0;
        source.spread = 1;
        source.bypassReverbZones = true;
        source.pitch = 1;
        source.playOnAwake = true;
        source.loop = true;
        source.bypassEffects = true;
        source.volume = 0.5f;
    }

    public static Vector3 ClosestPointOnLine(Vector3 lineStart, Vector3 lineEnd, Vector3 point)
    {
        Vector3 A = lineStart;
        Vector3 B = lineEnd;
        Vector3 P = point;
        Vector3 AB = B - A;
        Vector3 AP = P - A;
        // X is the part of AP perpendicular to the line, so C = P - X is the projection onto the
        // infinite line and isn't clamped to the segment. Equal endpoints make the division 0/0,
        // and the result is NaN.
        Vector3 X = AP - AB * (Vector3.Dot(AP, AB) / AB.sqrMagnitude);
        Vector3 C = P - X;
        return C;
    }

    public static float PointDistanceFromLine(Vector3 point, Vector3 lineStartPoint, Vector3 lineEndPoint)
    {
        Vector3 lineStartPointToEndPoint = lineEndPoint - lineStartPoint;
        Vector3 lineStartPointToPoint = point - lineStartPoint;

        float dotProduct = Vector3.Dot(lineStartPointToPoint, lineStartPointToEndPoint);
        // Behind the start, the start point is nearest; once the dot product reaches the squared
        // length, the end point is. Start (0,0,0), end (10,0,0) and point (5,3,0) give dot 50,
        // squared length 100, t 0.5 and distance 3.
        if (dotProduct <= 0)
            return (point - lineStartPoint).magnitude;
        
        float squaredDistance = Vector3.Dot(lineStartPointToEndPoint, lineStartPointToEndPoint);
        if (squaredDistance <= dotProduct)
            return (point - lineEndPoint).magnitude;
        
        float t = dotProduct / squaredDistance;

        Vector3 closestPointOnLine = lineStartPoint + t * (lineStartPointToEndPoint);
        return (point - closestPointOnLine).magnitude;
    }

    public static Vector2 OverlapPointOfTwoLineSegments(Vector2 line1Start, Vector2 line1Direction, Vector2 line2Start, Vector2 line2Direction)
    {
        // Solves line1Start + t·d1 = line2Start + u·d2 with 2D cross products. If t and u are both
        // in 0..1, the segments cross.
        float t = Cross2D(line2Start - line1Start, line2Direction) / Cross2D(line1Direction, line2Direction);
        float u = Cross2D(line2Start - line1Start, line1Direction) / Cross2D(line1Direction, line2Direction);

        // Parallel lines give an infinite or NaN t and u, which no range holds.
        if (0f <= t && t <= 1f && 0f <= u && u <= 1f)
            return line1Start + line1Direction * t;
        else
            return Vector2.zero;
    }

    static float Cross2D(Vector2 lhs, Vector2 rhs)
    {
        return lhs.x * rhs.y - lhs.y * rhs.x;
    }

    public static float MapValue(float value, float low1, float high1, float low2, float high2)
    {
        // This is a linear, unclamped remap: 5 from 0..10 into 100..200 gives 150.
        return low2 + (value - low1) * (high2 - low2) / (high1 - low1);
    }

    public static float ValueInRangeTo01(float rangeStart, float rangeStop, float value)
    {
        float distanceFromRange = rangeStop - rangeStart;
        // A zero-width range returns 0 instead of dividing by zero. The result isn't clamped, and
        // a reversed range works: start 10, stop 0 and value 2.5 give 0.75.
        if (distanceFromRange == 0)
            return 0;

        return (value - rangeStart) / distanceFromRange;
    }

    public static float ValueInRangeTo01Clamped(float rangeStart, float rangeStop, float value)
    {
        return Mathf.Clamp01(ValueInRangeTo01(rangeStart, rangeStop, value));
    }

    public static float SmoothStep(float x)
    {
        x = Mathf.Clamp01(x);
        // Computes 6x^5 - 15x^4 + 10x^3, which has zero slope and curvature at both ends. 0.5 maps
        // to 0.5 and 0.25 to about 0.104.
        return x * x * x * (x * (x * 6 - 15) + 10);
    }
}
