/*
 * Main menu actions. Continue loads the checkpoint stored in the save file, and Quit writes the
 * save file before exiting. A static flag stops either action while a start is under way.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;

public class MainMenuPanel : BasePanel {

    #region unity event functions
    /// <summary>
    /// Static, so it is shared by every instance and outlives scene loads; while true,
    /// ContinueButton and QuitButton do nothing.
    /// </summary>
    public static bool IsStarting = false;
    #endregion

    #region public functions

    public void ContinueButton()
    {
        if (!IsStarting)
            StartCoroutine(StartGameFromMenu());
    }

    public void QuitButton()
    {
        if (!IsStarting)
        {
            SaveManager.WriteSaveFile(null);
            Application.Quit();
        }
    }

    /// <summary>
    /// The whole body runs in the coroutine's first step, so IsStarting is set and cleared within
    /// that step. MenuType is switched to Pause before the load so that the Menu component runs in
    /// pause mode once the game is in play.
    /// </summary>
    public IEnumerator StartGameFromMenu()
    {
        IsStarting = true;
        Menu.MenuType = Menu.MenuTypes.Pause;
        this.gameObject.SetActive(false);
        SceneHandler.LoadCheckPoint(SaveManager.ReadSaveFile().Current,true);
        IsStarting = false;
        yield break;
    }
    #endregion
}
