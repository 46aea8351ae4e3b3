/*
 * Each frame shows the gamepad or keyboard string on the required Text, based on
 * PlayerInput.lastInputDevice; any other device value leaves the text unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class TextDeviceDependant : MonoBehaviour 
{
	public Text Text;

	public string gamepad = "手柄";
	public string keyboard = "键盘";

	void Awake()
    {
		if(Text == null)
        {
			Text = GetComponent<Text>();
		}
	}

	void Update()
    {
        switch (PlayerInput.lastInputDevice)
        {
		case PlayerInput.Devices.GAMEPAD:
			Text.text = gamepad;
			break;

		case PlayerInput.Devices.KEYBOARD_MOUSE:
			Text.text = keyboard;
			break;
		}
	}
}
