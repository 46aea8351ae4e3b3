/*
 * Settings menu handler that adds nothing to MenuHandlerBase and uses only its open, close and
 * parent behaviour.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class SettingsMenuHandler : MenuHandlerBase
{
 
}
