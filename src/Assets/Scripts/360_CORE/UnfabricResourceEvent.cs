/*
 * Wraps a clip loaded at run time plus a template AudioSource as an IUnfabricEvent: its name comes
 * from the clip, its max volume from the template's volume, and play settings are fresh defaults
 * with no fades or random variance.
 */
using UnityEngine;

/// <summary>
/// This class is used to trigger audio events based on resources
/// </summary>
public class UnfabricResourceEvent : IUnfabricEvent
{
    public AudioSource source;
    public AudioClip clip;

    public AudioSource AudioSource
    {
        get
        {
            return source;
        }
    }

    #region INTERFACE_METHODS
    public void Initialize()
    {
    }

    public string EventName()
    {
        return clip.name;
    }

    public float GetMaxVolume()
    {
        return source.volume;
    }

    public AudioClip GetAudioClip()
    {
        return clip;
    }

    public UnfabricPlaySettings GetPlaySettings()
    {
        return new UnfabricPlaySettings();
    }
    #endregion

}
