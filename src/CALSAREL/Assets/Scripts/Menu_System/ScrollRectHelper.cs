/*
 * Smoothly scrolls a ScrollRect's vertical position to bring a chosen item into view. The item
 * count comes either from active children of the content or from a fixed count set by a caller.
 * The index becomes a normalized target, and a coroutine eases toward it and stops close enough to
 * it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(ScrollRect))]
public class ScrollRectHelper : MonoBehaviour
{
    #region fields
    public float AnimationTime = 0.4f;
    /// <summary>
    /// When false, FixedCount is used in place of counting active children, so callers can count
    /// rows that child activity does not show.
    /// </summary>
    public bool auto = true;
    public int FixedCount;
    ScrollRect scrollrect;
    Coroutine behaviour;
    private float velocityref = 0f; 
    #endregion

    #region event functions
    void Awake()
    {
        scrollrect = GetComponent<ScrollRect>();
    }
    
    #endregion

    #region public functions
    public void SetSelectedItem(int index)
    {
        int totalActiveItemCount = 0;
        if (auto)
        {
            foreach (Transform child in scrollrect.content.transform)
            {
                if (child.gameObject.activeSelf)
                    totalActiveItemCount++;
            }
        }
        else
        {
            totalActiveItemCount = FixedCount;
        }

        // Index 0 maps to 0 and the last item to 1, then the result is flipped because a vertical
        // normalized position of 1 is the top. With 5 items, index 1 gives 1 - 0.25 = 0.75.
        float targetPos = 1-TUtilities.MapValue(index, 0, totalActiveItemCount - 1, 0f, 1f);
        // A running animation is stopped first, so two coroutines never pull the position toward
        // different targets.
        if (behaviour != null)
            StopCoroutine(behaviour);
        behaviour = StartCoroutine(SetScrollPositionAnimation(targetPos, AnimationTime));
    }
    IEnumerator SetScrollPositionAnimation(float targetpos,float time)
    {
        // Velocity is reset so a new animation does not carry speed over from one that was
        // stopped.
        velocityref = 0f;
        while (Math.Abs(scrollrect.verticalNormalizedPosition - targetpos) > 0.01f)
        {
            // Unscaled time keeps the scroll moving while Time.timeScale is zero, as when paused.
            // The loop ends once within 0.01 of the target.
            float newpos = Mathf.SmoothDamp(scrollrect.verticalNormalizedPosition, targetpos, ref velocityref, time, Mathf.Infinity, Time.unscaledDeltaTime);
            scrollrect.verticalNormalizedPosition = newpos;
            yield return new WaitForEndOfFrame();
        }
    }
    #endregion

}
