/*
 * Main menu button handlers: exit quits the application, and start has an empty body.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class MainMenuHandler : MenuHandlerBase
{
    public void StartGameButton()
    {
    }
    public void ExitGameButton()
    {
        Application.Quit();
    }
}
