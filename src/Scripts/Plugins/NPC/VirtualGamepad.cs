using UnityEngine;

//The input a character moves by. It reads the player's input, relative to the camera, while it is told to;
//otherwise it gives what AI, rails or scripts set on it.
public class VirtualGamepad : MonoBehaviour
{
    [SerializeField]
    bool readPlayerInput;

    Vector3 movementInput;
    float sprintValue;
    float sneakValue;

    bool ReadingPlayer
    {
        get { return readPlayerInput && isActiveAndEnabled; }
    }

    public void ReadPlayerInput(bool read)
    {
        readPlayerInput = read;
    }

    public void SetMovementInput(Vector3 movement)
    {
        movementInput = movement;
    }

    //World-space direction and strength of the movement
    public Vector3 GetMovementInput()
    {
        if (!ReadingPlayer)
            return movementInput;

        Vector2 input = PlayerInput.ProcessMovementInput();
        Vector3 right = Vector3.right;
        if (Camera.main != null)
            right = Vector3.ProjectOnPlane(Camera.main.transform.right, Vector3.up).normalized;
        Vector3 forward = Vector3.Cross(right, Vector3.up);

        return right * input.x + forward * input.y;
    }

    public float SprintValue
    {
        get { return ReadingPlayer ? PlayerInput.GetValue(PlayerInput.Buttons.GAME_SPRINT) : sprintValue; }
        set { sprintValue = value; }
    }

    public float SneakValue
    {
        get { return ReadingPlayer ? PlayerInput.GetValue(PlayerInput.Buttons.GAME_SNEAK) : sneakValue; }
        set { sneakValue = value; }
    }

    //True on the frame the button is pressed
    public bool FlashlightButton
    {
        get { return ReadingPlayer && PlayerInput.GetButtonDown(PlayerInput.Buttons.GAME_FLASHLIGHT); }
    }
}
