/*
 * Plays named audio events through a fixed pool of AudioSources built in Awake, reached by static
 * methods through one scene instance. PlayEvent finds a scene UnfabricEvent by GameObject name,
 * and PlayResource wraps a clip from Resources.Load. Both claim a free pool slot in
 * StartPlayProcess, copy the event's template source settings onto it and start DoPlayAudio for
 * that slot. That coroutine waits for the clip to load, then each frame follows the location,
 * applies fade, SFX volume and distance falloff, and pauses the source when out of range or
 * paused. It ends in StopPlayProcess, which frees the slot.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class UnfabricManager : MonoBehaviour 
{
    /// <summary>
    /// Set in Awake, and the last manager to wake wins; every static entry point logs an error and
    /// returns a null or false result while this is unset.
    /// </summary>
    static UnfabricManager instance;

    /// <summary>
    /// Gates only the missing-event warning in PlayEvent; the error logs elsewhere are
    /// unconditional.
    /// </summary>
    public bool logWarnings;
    
    /// <summary>
    /// Filled once in Awake from the UnfabricEvents present then, so events added to the scene
    /// later are not found by PlayEvent.
    /// </summary>
    List<UnfabricEvent> eventList = new List<UnfabricEvent>();
    /// <summary>
    /// One slot per pooled AudioSource; DoPlayAudio addresses a slot by its index in this array.
    /// </summary>
    UnfabricPlayProcess[] playProcesses;

    /// <summary>
    /// Read only in Awake, so it fixes the pool size; once all slots are active, play requests
    /// return null.
    /// </summary>
    public int audioPoolSize = 30;

    #region STATIC_METHODS

    public static bool ManagerInScene { get { return instance != null; } }

    public static UnfabricPlayProcess PlayEvent(string audioName, GameObject location = null)
    {
        if (instance == null)
        {
            Debug.LogError("No UnfabricManager in scene!");
            return null;
        }

        if (string.IsNullOrEmpty(audioName))
        {
            return null;
        }

        // Matches on the event's GameObject name; with duplicate names the first found is used.
        UnfabricEvent audioEvent = instance.eventList.Find(x => x.gameObject.name == audioName);

        if (audioEvent == null)
        {
            if (instance.logWarnings) Debug.LogWarning("No audio event '" + audioName + "' exists in this scene.");
        }
        else
        {
            return instance.StartPlayProcess(audioEvent, location);
        }

        return null;
    }

    public static UnfabricPlayProcess PlayResource(string audioName, AudioSource templateAudioSource, GameObject location = null)
    {
        if (instance == null)
        {
            Debug.LogError("No UnfabricManager in scene!");
            return null;
        }

        if (string.IsNullOrEmpty(audioName))
        {
            return null;
        }

        // A new wrapper is built per call; if Resources.Load finds no clip at that path, clip
        // stays null and the method logs and returns null.
        UnfabricResourceEvent resourceEvent = new UnfabricResourceEvent();
        resourceEvent.source = templateAudioSource;
        resourceEvent.clip = Resources.Load<AudioClip>(audioName);
        resourceEvent.Initialize();

        if (resourceEvent.clip != null)
        {
            return instance.StartPlayProcess(resourceEvent, location);
        }

        Debug.LogError("UnfabricEvent failed to load resource: " + audioName);       
        return null;
    }

    public static bool IsEventActive(string audioName, GameObject location = null)
    {
        if (instance == null)
        {
            Debug.LogError("No UnfabricManager in scene!");
            return false;
        }

        if (string.IsNullOrEmpty(audioName))
        {
            return false;
        }

        for (int i = 0; i < instance.playProcesses.Length; i++)
        {
            // For resource events EventName is the clip name, so a resource sound is matched by
            // its asset name.
            if (instance.playProcesses[i].active && instance.playProcesses[i].eventType.EventName() == audioName)
            {
                // A null location matches a process at any location; a given location must be the
                // same GameObject the sound was started with.
                if (location == instance.playProcesses[i].location || location == null)
                {
                    return true;
                }
            }
        }

        return false;
    }

    public static void StopEvent(string audioName, GameObject location = null)
    {
        if (instance == null)
        {
            Debug.LogError("No UnfabricManager in scene!");
            return;
        }

        if (string.IsNullOrEmpty(audioName))
        {
            return;
        }
        
        for (int i = 0; i < instance.playProcesses.Length; i++)
        {
            if (instance.playProcesses[i].active && instance.playProcesses[i].eventType.EventName() == audioName)
            {
                if (location == instance.playProcesses[i].location || location == null)
                {
                    // Fade-outs under 0.01 s stop at once instead of fading.
                    if (instance.playProcesses[i].eventType.GetPlaySettings().fadeOutTime < 0.01f)
                    {
                        instance.StopPlayProcess(instance.playProcesses[i]);
                    }
                    else if (instance.playProcesses[i].volumeMltpFadeTo > 0)
                    {
                        // Freezes the running fade-in at its current value to fade down from.
                        // Example: fadeInTime 2, started 1 s ago from 0 to 1, gives volumeFadeFrom
                        // 0.5, and DoPlayAudio then goes 0.5→0 over fadeOutTime.
                        instance.playProcesses[i].volumeFadeFrom = Mathf.Lerp(instance.playProcesses[i].volumeFadeFrom, instance.playProcesses[i].volumeMltpFadeTo, Mathf.Clamp01((Time.time - instance.playProcesses[i].startFadeTime) / Mathf.Max(instance.playProcesses[i].eventType.GetPlaySettings().fadeInTime, 0.01f)));
                        instance.playProcesses[i].startFadeTime = Time.time;
                        instance.playProcesses[i].volumeMltpFadeTo = 0;
                    }
                }
            }
        }
    }

    public static UnfabricEvent GetEvent(string eventName)
    {
        if (instance == null)
        {
            Debug.LogError("No UnfabricManager in scene!");
            return null;
        }
        // For a component, name is its GameObject's name, so this matches the same way PlayEvent
        // does.
        return instance.eventList.Find(x => x.name == eventName);
    }

    #endregion

    #region PRIVATE_METHODS

    void Awake()
    {
        // A second manager only logs; it still replaces the instance and builds its own pool.
        if (UnfabricManager.instance != null)
        {
            Debug.LogError("More than one Unfabric manager in scene!");
            Debug.Log(this.gameObject);
        }

        UnfabricManager.instance = this;

        // Events are initialized once here, so Initialize must be done before any play request
        // reads their settings or clips.
        eventList.AddRange(FindObjectsOfType<UnfabricEvent>());

        for (int i = 0; i < eventList.Count; i++)
        {
            eventList[i].Initialize();
        }

        playProcesses = new UnfabricPlayProcess[audioPoolSize];

        // Pooled sources are children of a holder under the manager, and idle ones are parked at
        // the manager's position.
        GameObject poolParent = new GameObject();
        poolParent.name = "AudioSource Pool";
        poolParent.transform.parent = transform;
        poolParent.transform.position = transform.position;

        //Instantiate AudioSources
        for (int i = 0; i < audioPoolSize; i++)
        {
            GameObject newAudioSource = new GameObject();
            newAudioSource.transform.parent = poolParent.transform;
            // "free" marks an idle slot in the hierarchy; StartPlayProcess renames it to the event
            // name while it plays.
            newAudioSource.name = "free";
            newAudioSource.transform.position = transform.position;
            playProcesses[i] = new UnfabricPlayProcess();
            playProcesses[i].audioSource = newAudioSource.AddComponent<AudioSource>();
            playProcesses[i].audioSource.playOnAwake = false;            
            // Sources start inactive; StartPlayProcess activates one when its slot is claimed.
            newAudioSource.SetActive(false);
        }
    }

    void Update()
    {
        // Restarts DoPlayAudio for any slot marked active that holds no coroutine handle; the
        // restarted run recomputes its end time from the source's current playback time.
        for (int i = 0; i < playProcesses.Length; i++)
        {
            //If the play process lacks a coroutine then it must have been paused by time
            if (playProcesses[i].active && playProcesses[i].coroutine == null)
            {
                playProcesses[i].coroutine = StartCoroutine(DoPlayAudio(i));
            }
        }
    }

    #endregion

    /// <summary>
    /// Claims the lowest-index inactive slot; returns null when the pool is full or the event has
    /// no clip, and in both cases the slot stays inactive.
    /// </summary>
    UnfabricPlayProcess StartPlayProcess(IUnfabricEvent audioEvent, GameObject location)
    {
        int index = 0;
        UnfabricPlayProcess process = null;

        for (int i = 0; i < playProcesses.Length; i++)
        {
            if (!(playProcesses[i].active))
            {
                index = i;
                process = playProcesses[i];

                break;
            }
        }

        if (process == null)
        {
            return null;
        }

        UnfabricPlaySettings settings = audioEvent.GetPlaySettings();

        // Each play fades in from 0 to 1 starting now; with fadeInTime 0 the 0.01 s floor in
        // DoPlayAudio makes this near-instant.
        process.startFadeTime = Time.time;
        process.volumeFadeFrom = 0;
        process.volumeMltpFadeTo = 1;

        AudioClip clip = audioEvent.GetAudioClip();

        if (clip == null)
        {
            return null;
        }

        process.audioSource.gameObject.SetActive(true);
        process.audioSource.gameObject.name = audioEvent.EventName();

        //Make sure clips load!
        if (!clip.preloadAudioData && clip.loadState == AudioDataLoadState.Unloaded)
        {
            // Loads data for clips not set to preload, so DoPlayAudio usually finds the clip
            // loaded or loading.
            clip.LoadAudioData();
        }

        // Copies the event's template AudioSource onto the pooled one, because pooled sources are
        // reused by different events.
        process.audioSource.outputAudioMixerGroup = audioEvent.AudioSource.outputAudioMixerGroup;
        process.audioSource.mute = audioEvent.AudioSource.mute;
        process.audioSource.bypassEffects = audioEvent.AudioSource.bypassEffects;
        process.audioSource.bypassListenerEffects = audioEvent.AudioSource.bypassListenerEffects;
        process.audioSource.bypassReverbZones = audioEvent.AudioSource.bypassReverbZones;
        process.audioSource.loop = audioEvent.AudioSource.loop;
        process.audioSource.priority = audioEvent.AudioSource.priority;
        // Random pitch offset comes from settings as (min, max); template pitch 1 with (-0.1, 0.1)
        // gives 0.9 to 1.1.
        process.audioSource.pitch = audioEvent.AudioSource.pitch + UnityEngine.Random.Range(settings.randomPitchVariance.x, settings.randomPitchVariance.y);
        process.audioSource.panStereo = audioEvent.AudioSource.panStereo;
        process.audioSource.spatialBlend = audioEvent.AudioSource.spatialBlend;
        process.audioSource.reverbZoneMix = audioEvent.AudioSource.reverbZoneMix;
        process.audioSource.dopplerLevel = audioEvent.AudioSource.dopplerLevel;
        process.audioSource.spread = audioEvent.AudioSource.spread;
        process.audioSource.rolloffMode = audioEvent.AudioSource.rolloffMode;
        process.audioSource.minDistance = audioEvent.AudioSource.minDistance;
        process.audioSource.maxDistance = audioEvent.AudioSource.maxDistance;
        process.audioSource.time = 0;

        do
        {
            process.audioSource.clip = clip;
        }
        while (process.audioSource.clip == null);
                
        // Starts silent; DoPlayAudio sets the faded, scaled volume on its first pass.
        process.audioSource.volume = 0;
        process.audioSource.Play();
        
        if (settings.randomizeFileStart)
        {
            // Random start anywhere within the clip length, set after Play; DoPlayAudio subtracts
            // this offset when computing the end time.
            process.audioSource.time = UnityEngine.Random.Range(0, process.audioSource.clip.length);
        }
        else
        {
            process.audioSource.time = 0;
        }

        // active and eventType must be set before StartCoroutine, because DoPlayAudio runs until
        // its first yield right away and reads eventType if the clip is already loaded.
        process.active = true;
        process.location = location;
        process.eventType = audioEvent;
        process.coroutine = StartCoroutine(DoPlayAudio(index));

        return process;
    }

    /// <summary>
    /// Returns a slot to the pool: silences, stops and parks the source, stops its coroutine and
    /// clears the slot state.
    /// </summary>
    void StopPlayProcess(UnfabricPlayProcess process)
    {
        process.audioSource.volume = 0;
        process.audioSource.playOnAwake = false;        
        process.audioSource.Stop();
        // Kept before clearing the source so the unload check below still knows which clip was
        // playing.
        AudioClip stopClip = process.audioSource.clip;
        process.audioSource.clip = null;
        process.audioSource.transform.position = transform.position;
        process.audioSource.gameObject.SetActive(false);
        process.audioSource.gameObject.name = "free";


        if (process.coroutine != null)
        {
            StopCoroutine(process.coroutine);
        }

        process.coroutine = null;
        process.location = null;
        process.active = false;

        // Only resource clips are unloaded, and only when no other active slot plays the same
        // clip; active is already false, so this slot is not counted.
        if (process.eventType.GetType() == typeof(UnfabricResourceEvent) && !Array.Exists(playProcesses, x => x.active && x.audioSource.clip == stopClip))
        {
            stopClip.UnloadAudioData();
        }
    }

    /// <summary>
    /// Drives one slot by index until the clip ends or fades to zero. All timing uses Time.time, so
    /// it follows time scale.
    /// </summary>
    IEnumerator DoPlayAudio(int pIndex)
    {
        float loadStartTime = Time.time;

        if (playProcesses[pIndex].audioSource.clip.loadState == AudioDataLoadState.Unloaded)
        {
            playProcesses[pIndex].audioSource.clip.LoadAudioData();
        }
        
        while (playProcesses[pIndex].audioSource.clip.loadState == AudioDataLoadState.Loading)
        {
            // Polls once per frame until loading finishes.
            yield return new WaitForEndOfFrame();
        }

        //If it failed to load, just exit
        if (playProcesses[pIndex].audioSource.clip.loadState == AudioDataLoadState.Failed)
        {        
            StopPlayProcess(playProcesses[pIndex]);            
            yield break;
        }

        float playStartTime = Time.time;

        // Real-time length at the current pitch; a 10 s clip at pitch 2 plays for 5 s.
        float audioDuration = playProcesses[pIndex].audioSource.clip.length / playProcesses[pIndex].audioSource.pitch;
        // Subtracts the start offset: 10 s clip, pitch 2, start at 4 s gives 2 s already covered,
        // so it ends 3 s after playStartTime.
        float endTime = playStartTime + audioDuration - playProcesses[pIndex].audioSource.time / playProcesses[pIndex].audioSource.pitch;
        bool audioEnabled = true;
        UnfabricPlaySettings playSettings = playProcesses[pIndex].eventType.GetPlaySettings();
        // Max volume is the event's volume plus a random offset from settings, fixed for the whole
        // play.
        float maxVolume = playProcesses[pIndex].eventType.GetMaxVolume() + UnityEngine.Random.Range(playSettings.randomVolumeVariance.x, playSettings.randomVolumeVariance.y);

        while (true)
        {
            if (playProcesses[pIndex].location != null)
            {
                playProcesses[pIndex].audioSource.transform.position = playProcesses[pIndex].location.transform.position;
            }

            // Distance from the main camera as a fraction of maxDistance, floored at 0.01 to avoid
            // dividing by zero; 30 m away with max 20 gives 1.5.
            float distFactor = (Camera.main.transform.position - playProcesses[pIndex].audioSource.transform.position).magnitude / Mathf.Max(playProcesses[pIndex].audioSource.maxDistance, 0.01f);

            //Fade
            float fadeLerp = (Time.time - playProcesses[pIndex].startFadeTime) / Mathf.Max((playProcesses[pIndex].volumeFadeFrom < playProcesses[pIndex].volumeMltpFadeTo) ? playSettings.fadeInTime : playSettings.fadeOutTime, 0.01f);
            fadeLerp = Mathf.Clamp01(fadeLerp);
            float fadeMultiplier = Mathf.Lerp(playProcesses[pIndex].volumeFadeFrom, playProcesses[pIndex].volumeMltpFadeTo, fadeLerp);
            float currentVolume = maxVolume * fadeMultiplier * AudioManager.Instance.GetVolume(AudioManager.VolumeType.SFXVolume);

            if (distFactor > 0.5f && playProcesses[pIndex].audioSource.rolloffMode == AudioRolloffMode.Logarithmic)
            {
                // Extra falloff for logarithmic sources past half of maxDistance, scaled by
                // spatialBlend: distFactor 0.75 with full blend gives ×0.5, and 1.0 gives ×0.
                currentVolume *= 1f - (((distFactor - 0.5f) * 2) * playProcesses[pIndex].audioSource.spatialBlend);
            }

            playProcesses[pIndex].audioSource.volume = currentVolume;

            //Disable audio when camera is too far away, get around ul weird setting where distant audio is capped to 0.1
            bool isInRange = (distFactor <= 1f) || playProcesses[pIndex].audioSource.spatialBlend < 0.9f;
            bool gameIsPaused = Time.timeScale < 0.1f;

            
            if (audioEnabled && (!isInRange || gameIsPaused)) 
            {
                // Deactivating the pooled object does not stop this coroutine, because the
                // coroutine runs on the manager, so it keeps tracking and can resume the sound.
                playProcesses[pIndex].audioSource.Stop();
                playProcesses[pIndex].audioSource.gameObject.SetActive(false);
                audioEnabled = false;
            }
            else if (!audioEnabled && isInRange && !gameIsPaused)
            {
                playProcesses[pIndex].audioSource.gameObject.SetActive(true);
                playProcesses[pIndex].audioSource.Play();
                // Maps elapsed real time back to clip time. Example: duration 5, endTime 103, now
                // 100 gives (100−103+5)%5 = 2 s, ×pitch 2 = 4 s into the clip; the modulo wraps
                // looping sounds.
                playProcesses[pIndex].audioSource.time = (Time.time - endTime + audioDuration) % audioDuration * playProcesses[pIndex].audioSource.pitch;
                audioEnabled = true;
            }

            if (!playProcesses[pIndex].audioSource.loop)
            {
                //If there is a fadeout and We're about to finish then start fading
                if (playProcesses[pIndex].volumeMltpFadeTo > 0 && endTime - Time.time < playSettings.fadeOutTime)
                {
                    // Back-dates the fade start so the fade reaches zero exactly at endTime.
                    // Example: endTime 50, fadeOut 2, noticed at 48.5, gives start 48, so the fade
                    // is already 25% done.
                    playProcesses[pIndex].startFadeTime = endTime - playSettings.fadeOutTime;
                    playProcesses[pIndex].volumeFadeFrom = fadeMultiplier;
                    playProcesses[pIndex].volumeMltpFadeTo = 0;
                }
            
                if (Time.time >= endTime)
                {
                    break;
                }
            }

            // Ends a fade-out once the volume is fully down, which is how StopEvent's fades and
            // looping sounds finish.
            if (playProcesses[pIndex].volumeMltpFadeTo <= 0 && playProcesses[pIndex].audioSource.volume <= 0)
            {
                break;
            }

            yield return new WaitForEndOfFrame();
        }

        StopPlayProcess(playProcesses[pIndex]);
    }
}

#region CLASSES

/// <summary>
/// Mutable state of one pool slot, owned by UnfabricManager. The fade fields are 0–1 volume
/// multipliers, and the shown code only ever sets the target to 1 or 0.
/// </summary>
public class UnfabricPlayProcess
{
    public bool active;
    public IUnfabricEvent eventType;
    public AudioSource audioSource;
    public GameObject location;
    public Coroutine coroutine;

    public float startFadeTime;
    public float volumeFadeFrom;
    public float volumeMltpFadeTo = 1;
}

/// <summary>
/// Fade times are in seconds of scaled time; each variance vector is a (min, max) range added to
/// pitch or volume.
/// </summary>
public class UnfabricPlaySettings
{
    public float fadeInTime;
    public float fadeOutTime;
    public bool randomizeFileStart;
    public Vector2 randomPitchVariance = new Vector2(0, 0);
    public Vector2 randomVolumeVariance = new Vector2(0, 0);
}

#endregion
