using UnityEngine;

//What UnfabricManager needs from a sound event, whether it lives in the scene or is loaded from Resources
public interface IUnfabricEvent
{
    AudioSource AudioSource { get; }

    void Initialize();
    string EventName();
    float GetMaxVolume();
    AudioClip GetAudioClip();
    UnfabricPlaySettings GetPlaySettings();
}
