/*
 * Pause menu handlers: Resume closes the menu, unpauses and hides the cursor; Exit reads the save
 * file and loads the splash screen with its current checkpoint.
 */
using UnityEngine;

public class PauseMenuHandler : MenuHandlerBase
{
    public void ResumeButton()
    {
        CloseThisMenu(false);
        GameManager.Instance.GamePaused = false;
        Cursor.visible = false;
    }
    public void ExitButton()
    {
        var save = SaveManager.ReadSaveFile();
        SceneHandler.LoadSplashscreen(save.Current);
    }
}
