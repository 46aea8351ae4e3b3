/*
 * Queues tutorial prompts so only one moves on screen at a time. Activate starts a coroutine that
 * joins a shared static list and waits until this instance is first. If none of the configured
 * buttons is held by then, it slides the image's x position from 0 to its width and waits until a
 * button is pressed or MaxOnScreenDuration passes. It then slides back to 0 and leaves the queue
 * so the next entry can run. The slide coroutine sets an animating flag that the main coroutine
 * polls to learn when each slide ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class TutorialGUI : MonoBehaviour
{
    /// <summary>
    /// Shared by all instances, and index 0 is the only one allowed to run; the others wait in the
    /// order they were activated.
    /// </summary>
    static List<TutorialGUI> tutorialQueue = new List<TutorialGUI>();

    public PlayerInput.Buttons[] buttons;
    public float SlideDuration = 1.0f;
    public float MaxOnScreenDuration = 10.0f;

    public Image Image;
    private bool animating;
    private Coroutine slideRoutine;
    private Coroutine mainRoutine;

    void Awake()
    {
        if (Image == null)
        {
            Image = GetComponent<Image>();
        }
        RectTransform trans = transform as RectTransform;
        // Starts at x 0, the same resting place that SlideIn(true) returns to.
        trans.anchoredPosition = new Vector3(0, trans.anchoredPosition.y);
    }

    void OnDestroy()
    {
        // Without this, a destroyed prompt at the head of the queue would block every later one.
        tutorialQueue.Remove(this);
    }

	public void Activate()
	{
        // Destroyed entries compare equal to null, so they are pruned before the duplicate check.
        tutorialQueue.RemoveAll(x => x == null);
        if(tutorialQueue.Contains(this))
        {
            return;
        }
        if(mainRoutine != null)
        {
            StopCoroutine(mainRoutine);
        }
        mainRoutine = StartCoroutine(ActivateRoutine());
	}

    private IEnumerator ActivateRoutine()
    {
        tutorialQueue.Add(this);
        // Polls each frame until the earlier entries remove themselves at the end of their
        // routines.
        while(tutorialQueue[0] != this)
        {
            yield return new WaitForEndOfFrame();
        }
        // If a button is already held, the prompt never moves and just leaves the queue.
        if (!InputFulfilled())
        {
            SlideIn(false);
            while (animating)
            {
                yield return new WaitForEndOfFrame();
            }
            float onScreenStart = Time.time;
            while (!InputFulfilled() && Time.time < onScreenStart + MaxOnScreenDuration)
            {
                yield return new WaitForEndOfFrame();
            }
            SlideIn(true);
            while (animating)
            {
                yield return new WaitForEndOfFrame();
            }
        }
        mainRoutine = null;
        tutorialQueue.Remove(this);
    }

    void SlideIn(bool reverse)
    {
        if(slideRoutine != null)
        {
            StopCoroutine(slideRoutine);
        }
        slideRoutine = StartCoroutine(SlideInRoutine(SlideDuration, transform as RectTransform, reverse));
    }

    private IEnumerator SlideInRoutine(float time, RectTransform trans, bool reverse)
    {
        animating = true;
        float width = trans.rect.width;
        float elapsed = 0;
        float target = reverse? 0 : width;
        float start = reverse? width : 0;
        while(elapsed < time)
        {
            // Width is read again each frame, so a resize during the slide still ends at the
            // current edge.
            width = trans.rect.width;
            target = reverse ? 0 : width;
            start = reverse ? width : 0;

            // Example: time 1, elapsed 0.5, width 200, sliding out: start 0, target 200, x becomes
            // 100.
            float t = elapsed / time;
            float val = Mathf.Lerp(start, target, t);
            Vector2 pos = trans.anchoredPosition;
            trans.anchoredPosition = new Vector3(val, pos.y);
            yield return new WaitForEndOfFrame();
            elapsed += Time.deltaTime;
        }
        Vector2 position = trans.anchoredPosition;
        width = trans.rect.width;
        target = reverse ? 0 : width;
        // Snaps to the exact target, since the last frame usually leaves elapsed just past time.
        trans.anchoredPosition = new Vector3(target, position.y);
        animating = false;
        slideRoutine = null;
    }

    private bool InputFulfilled()
    {
        // An empty array never counts as fulfilled, so the prompt stays up for the full duration.
        for (int i = 0; i < buttons.Length; i++)
        {
            if (PlayerInput.GetButton(buttons[i]))
            {
                return true;
            }
        }
        return false;
    }
}
