/*
 * Pause panel buttons. Resume unpauses through the scene's Menu, which also saves and applies
 * settings. Exit resumes first, marks the next menu as the main menu, and loads the splash screen
 * with the current save point.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PausePanel : BasePanel
{
    #region public functions
    public void ResumeButton()
    {
        FindObjectOfType<Menu>().UnpauseGame();    
    }
    public void ExitButton()
    {
        // Resuming first clears the pause state and saves settings before the scene changes.
        ResumeButton();
        // Set before loading so the next Menu.Awake opens the main menu panel.
        Menu.MenuType = Menu.MenuTypes.Main;
        var save = SaveManager.ReadSaveFile();
        SceneHandler.LoadSplashscreen(save.Current);
    }
    #endregion
}
