/*
 * Controls the menu: it picks the main or pause panel from the static MenuType, keeps the cursor
 * and controller selection right for the current input device, and handles the pause and back
 * buttons. Awake collects all BasePanel children, including inactive ones. Start shares the swap
 * audio source with them. Update re-parents sub-panels to the active root panel each frame while a
 * menu is showing. PauseGame and UnpauseGame switch the pause state, the pause panel and the menu
 * audio, and on unpause they save and apply settings.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class Menu : MonoBehaviour {

    #region enums
    public enum MenuTypes
    {
        Pause,
        Main,
    }
    #endregion

    #region public references / variables
    /// <summary>
    /// Static, so it keeps its value across scene loads; MainMenuPanel and PausePanel set it before
    /// loading so Awake opens the right root panel.
    /// </summary>
    public static MenuTypes MenuType = MenuTypes.Pause;
    public AudioSource SwapSource;
    public List<AudioSource> PauseAudioSources;
    public BasePanel MainMenuPanel;
    public BasePanel PausePanel;
    #endregion

    #region private references / variables
    private readonly List<BasePanel> menuPages = new List<BasePanel>();
    #endregion

    #region unity event functions
    void Awake()
    {
        menuPages.Clear();
        // Passing true includes inactive panels, so sub-panels that start hidden are still found.
        menuPages.AddRange(GetComponentsInChildren<BasePanel>(true));

        if (MenuType == MenuTypes.Main)
        {
            MainMenuPanel.gameObject.SetActive(true);
        }
    }
    void Start()
    {
        // These sources ignore AudioListener.pause, so they still play while the game is paused.
        foreach (AudioSource source in PauseAudioSources)
        {
            source.ignoreListenerPause = true;
        }

        // Each panel gets the same swap source.
        foreach (var child in menuPages)
        {
            child.SwapSource = SwapSource;
        }
    }
    void Update()
    {
        // set parent to the currect type of menu whenever the game is paused, or the game state is "Menu.MenuTypes.Main"
        // This ensures we always swap the correct direction from sub menus
        if (GameManager.Instance.GamePaused || MenuType == MenuTypes.Main)
            for (int i = 0; i < menuPages.Count; i++)
                if (menuPages[i].Parent == MainMenuPanel || menuPages[i].Parent == PausePanel)
                    menuPages[i].Parent = MenuType == MenuTypes.Pause ? PausePanel : MainMenuPanel;

        // A menu is showing either when the game is paused or when this is the main menu.
        var inMenu = GameManager.Instance.GamePaused || MenuType == MenuTypes.Main;
        PlayerInput.UpdateInputDevice();
        if (PlayerInput.lastInputDevice == PlayerInput.Devices.KEYBOARD_MOUSE)
        {
            // With keyboard and mouse, the cursor is visible and confined in menus, and hidden and
            // locked during play.
            Cursor.visible = inMenu;
            Cursor.lockState = CursorLockMode.None;
            Cursor.lockState = inMenu ? CursorLockMode.Confined : CursorLockMode.Locked;
        }
        else
        {
            Cursor.visible = false;
            Cursor.lockState = CursorLockMode.Locked;
            // With a controller, something must stay selected for navigation to work. If nothing
            // is, each active panel's first object is selected in turn, so the last active panel
            // in menuPages wins.
            if (inMenu && EventSystem.current.currentSelectedGameObject == null)
            {
                foreach (var panel in menuPages)
                {
                    if (panel.gameObject.activeSelf)
                    {
                        EventSystem.current.SetSelectedGameObject(panel.FirstSelectedObject);
                    }
                }
            }
        }

        // Pause Menus Inputs are only checked if the menu isnt type Main
        if (MenuType == MenuTypes.Pause)
        {
            var pauseButton = PlayerInput.GetButtonDown(PlayerInput.Buttons.GAME_PAUSE);
            var backButton = PlayerInput.GetButtonDown(PlayerInput.Buttons.MENU_BACK);

            // Pause or back closes the menu only while the pause panel itself is active; while a
            // sub-panel is shown instead, these buttons do nothing here.
            if (GameManager.Instance.GamePaused && PausePanel.gameObject.activeInHierarchy)
            {
                if (pauseButton || backButton)
                {
                    UnpauseGame();
                }
            }
            else if (pauseButton && !GameManager.Instance.PlayerOccupied)
            {
                PauseGame();
            }
        }
    }
    #endregion

    #region public functions
    public void PauseGame()
    {
        GameManager.Instance.GamePaused = true;
        PausePanel.gameObject.SetActive(true);
        AudioManager.Instance.EnterExitMenu(true);
        // Selecting the first object gives controller navigation a starting point.
        EventSystem.current.SetSelectedGameObject(PausePanel.FirstSelectedObject);
    }

    public void UnpauseGame()
    {
        GameManager.Instance.GamePaused = false;
        PausePanel.gameObject.SetActive(false);
        AudioManager.Instance.EnterExitMenu(false);
        // Settings changed in the pause menu are saved and graphics applied only when the game
        // resumes.
        GameSettings.SaveSettingsToFile();
        GraphicSettings.SaveGraphicsFile();
        GraphicSettings.Instance.ApplyAllSettings();
    }
    #endregion
}
