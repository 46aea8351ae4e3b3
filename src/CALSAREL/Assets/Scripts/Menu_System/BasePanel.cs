/*
 * Switches between menu panels. OpenPanel plays a sound, then at the end of the frame activates
 * the target, moves UI selection to its first object and hides this panel unless both are the same
 * object. Update returns to Parent when the menu back button is pressed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
public class BasePanel : MonoBehaviour
{
    public AudioSource SwapSource;
    public BasePanel Parent;
    public GameObject FirstSelectedObject;

    private readonly List<KeyCode> exitMenuKeys = new List<KeyCode>() { escapeCode, Bbutton };
    static KeyCode escapeCode = KeyCode.Escape;
    static KeyCode Bbutton = KeyCode.JoystickButton1;

    protected virtual void Update()
    {
        if (Parent != null && PlayerInput.GetButtonDown(PlayerInput.Buttons.MENU_BACK))
        {
            OpenPanel(Parent);
        }
    }

    public void OpenPanel(BasePanel panel)
    {
        if (panel == null) { return; }
        SwapSource.Play();
        StartCoroutine(SetSelected(panel));
    }

    private IEnumerator SetSelected(BasePanel panel)
    {
        yield return new WaitForEndOfFrame();
        panel.gameObject.SetActive(true);
        if (!EventSystem.current.alreadySelecting)
        {
            // Clearing first makes the new selection register even if that object was already
            // selected.
            EventSystem.current.SetSelectedGameObject(null);
            EventSystem.current.SetSelectedGameObject(panel.FirstSelectedObject);

        }
        else
        {
            Debug.Log("嗯？根本不该这样。你很好运啊！");
        }
        if (panel.gameObject != this.gameObject)
        {
            // Done last, because deactivating this object stops the coroutine that is running on
            // it.
            this.gameObject.SetActive(false);
        }
    }
}
