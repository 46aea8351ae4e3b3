using UnityEngine;

/// <summary>
/// Play Animation SwimStart and move boat forward.
/// </summary>
public class SwimIntroHandler : MonoBehaviour
{
    public Animator SwimAnimator;
    public Transform boat;

    public float constantSwimSpeed;
    public float constantDrag;

    float inputVelocity;

    float lastInput;

    public float smoothTime = 0.3f;

    // 1F = 2.5m per second.
    public float boatspeed = 1f;

    private void Update()
    {
        //Move boat forward.
        if (boat != null)
        {
            boat.Translate(boat.forward * Time.deltaTime * boatspeed, Space.World);
        }

        //Get input from the player input script. Input recognized while holding the touch input and not just as each swipe.
        //Then smooth it out over time befor setting animator float.
        float target = Mathf.SmoothDamp(lastInput, PlayerInput.ProcessMovementInput().y, ref inputVelocity, smoothTime);
        // The smoothed value never drops below constantSwimSpeed, so the animation keeps a minimum
        // forward speed even with no input.
        target = Mathf.Max(target, constantSwimSpeed);
        SwimAnimator.SetFloat("Forward", target);

        // Feeding the clamped value back means the next smoothing step starts from at least
        // constantSwimSpeed.
        lastInput = target;

        return;
    }
}
