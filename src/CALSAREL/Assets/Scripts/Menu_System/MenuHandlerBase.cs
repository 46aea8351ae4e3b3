/*
 * Base for menus that open and close each other. OpenMenu hides the current menu, shows the
 * target, records the current menu as the target's parent if it has none, and selects the target's
 * first usable control. CloseThisMenu with true goes back to that parent; otherwise it hides the
 * menu. Selection is kept only while a joystick is reported, and is cleared otherwise.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MenuHandlerBase : MonoBehaviour {

    /// <summary>
    /// Filled in by OpenMenu the first time a menu is opened with no parent, and used by
    /// CloseThisMenu(true) to go back.
    /// </summary>
    public MenuHandlerBase parent;

    public void OpenMenu(MenuHandlerBase menu)
    {
        // The current menu is hidden without reopening its parent before the target is shown.
        CloseThisMenu(false);
        menu.gameObject.SetActive(true);
        if (menu.parent == null)
            menu.parent = this;

        // if we have input devices allow selecting Selectable gameobjects
        var selectable = FindFirstEnabledSelectable(menu.gameObject);
        SetSelected(selectable);
    }
    public void OpenThisMenu()
    {
        OpenMenu(this);
    }
    /// <summary>
    /// When activateParent is true and a parent exists, the parent is opened instead, which also
    /// hides this menu through OpenMenu.
    /// </summary>
    public void CloseThisMenu(bool activateParent)
    {
        if (parent!= null && activateParent)
        {
            OpenMenu(parent);
            return;
        }
        SetSelected(null);
        gameObject.SetActive(false);
    }

   
    /// <summary>
    /// Searches in GetComponentsInChildren order, including inactive children, but returns only one
    /// that is active and interactable; returns null when none is.
    /// </summary>
    public static GameObject FindFirstEnabledSelectable(GameObject gameObject)
    {
        GameObject go = null;
        var selectables = gameObject.GetComponentsInChildren<Selectable>(true);
        foreach (var selectable in selectables)
        {
            if (selectable.IsActive() && selectable.IsInteractable())
            {
                go = selectable.gameObject;
                break;
            }
        }
        return go;
    }
    public static void SetSelected(GameObject go)
    {
        EventSystem.current.SetSelectedGameObject(go);

        // Input.GetJoystickNames returns one entry per reported joystick, so any entry keeps the
        // selection.
        if (Input.GetJoystickNames().Length > 0)
            // keep the selection only if we have a joystick connected
            return;

        EventSystem.current.SetSelectedGameObject(null);
    }
}
