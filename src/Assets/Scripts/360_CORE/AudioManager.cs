using UnityEngine;
using System.Collections;

//The game's volume buses. Master drives the listener's volume (times the player's master volume setting);
//the dialogue and ambience players read their own bus. Nothing in a scene creates it: Instance makes it
//on its own object, which is kept across scene loads.
public class AudioManager : MonoBehaviour
{
    public enum VolumeType
    {
        MasterVolume,
        AmbienceVolume,
        SFXVolume,
        DialogueVolume,
        MusicVolume,
        MenuSoundsVolume
    }

    static AudioManager instance;

    public static AudioManager Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject("AudioManager");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<AudioManager>();
            }
            return instance;
        }
    }

    float[] volumes = { 1f, 1f, 1f, 1f, 1f, 1f };
    Coroutine[] fades = new Coroutine[6];

    public float GetVolume(VolumeType type)
    {
        return volumes[(int)type];
    }

    public void SetVolume(VolumeType type, float volume)
    {
        StopFade(type);
        Apply(type, volume);
    }

    //Fades in real time, so it also runs while the game is paused
    public void FadeVolumeTo(VolumeType type, float target, float seconds)
    {
        StopFade(type);
        fades[(int)type] = StartCoroutine(Fade(type, target, seconds));
    }

    //The menu's own sources ignore the listener pause, everything else stops while in the menu
    public void EnterExitMenu(bool entering)
    {
        AudioListener.pause = entering;
    }

    void StopFade(VolumeType type)
    {
        if (fades[(int)type] != null)
        {
            StopCoroutine(fades[(int)type]);
            fades[(int)type] = null;
        }
    }

    IEnumerator Fade(VolumeType type, float target, float seconds)
    {
        float from = volumes[(int)type];
        float startTime = Time.unscaledTime;

        while (Time.unscaledTime - startTime < seconds)
        {
            Apply(type, Mathf.Lerp(from, target, (Time.unscaledTime - startTime) / seconds));
            yield return null;
        }

        Apply(type, target);
        fades[(int)type] = null;
    }

    void Apply(VolumeType type, float volume)
    {
        volumes[(int)type] = Mathf.Clamp01(volume);

        if (type == VolumeType.MasterVolume)
            AudioListener.volume = volumes[(int)type] * GameSettings.Instance.MasterVolume;
    }
}
