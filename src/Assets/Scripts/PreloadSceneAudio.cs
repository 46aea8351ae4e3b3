/*
 * Loads the audio data of clips the scene is known to play, so they are ready in advance, and
 * unloads them when the component is disabled. Start gathers every EventPlay and CinemaAudio in
 * the scene once. PreloadCoroutine then loads clips from a manual name list, from audio and
 * dialogue event steps, and from cutscene audio. The routine field marks a pass in progress.
 * Update starts a new pass when the audio language differs from the one last loaded, and OnEnable
 * restarts a pass after a disable.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class PreloadSceneAudio : MonoBehaviour 
{
    List<EventPlay> allEvents = new List<EventPlay>();
    List<CinemaDirector.CinemaAudio> allCDAudio = new List<CinemaDirector.CinemaAudio>();
    public List<AudioClip> preloadedClips = new List<AudioClip>();
    public List<string> manualDialogueLoad = new List<string>();

    GameSettings.audioType loadedLanguage;
    /// <summary>
    /// Set only after Start's first pass begins. OnEnable runs before Start on the first enable, so
    /// this flag stops a second pass from starting there.
    /// </summary>
    bool levelFullyLoaded;
    Coroutine routine;

    void Start()
    {
        allEvents.AddRange(FindObjectsOfType<EventPlay>());
        allCDAudio.AddRange(FindObjectsOfType<CinemaDirector.CinemaAudio>());

        routine = StartCoroutine(PreloadCoroutine());
        levelFullyLoaded = true;
    }

    void OnEnable()
    {
        if (levelFullyLoaded && routine == null)
            routine = StartCoroutine(PreloadCoroutine());
    }

    void Update()
    {
        if (routine == null && loadedLanguage != GameSettings.Instance.AudioLanguage)
            routine = StartCoroutine(PreloadCoroutine());
    }

    void OnDisable()
    {
        // Clearing the handle lets OnEnable or Update start a fresh pass later.
        routine = null;

        foreach (AudioClip clip in preloadedClips)
        {
            clip.UnloadAudioData();
        }
    }

    IEnumerator PreloadCoroutine()
    {
        // The language is recorded at the start of the pass, so Update sees it as current and
        // doesn't restart while this pass runs.
        loadedLanguage = GameSettings.Instance.AudioLanguage;

        foreach (AudioClip clip in preloadedClips)
        {
            clip.UnloadAudioData();
        }
        preloadedClips.Clear();

        foreach (string clipName in manualDialogueLoad)
        {
            AudioClip clip = Resources.Load<AudioClip>(DialogueSystem.audioFolderPath + clipName);

            // Only clips that don't preload themselves and aren't loaded yet are taken. Each load
            // is followed by a one-frame yield, so the loads spread over several frames.
            if (clip != null && clip.preloadAudioData == false && clip.loadState != AudioDataLoadState.Loaded)
            {
                clip.LoadAudioData();
                if (!preloadedClips.Contains(clip))
                    preloadedClips.Add(clip);
                yield return null;
            }
        }

        //load clips from eventplays
        foreach (EventPlay ePlay in allEvents)
        {
            foreach (EventStep eStep in ePlay.eventsToPlay)
            {
                if (eStep.typeOfEvent == EventStep.EventActionType.AUDIO_PLAY_FABRIC)
                {
                    UnfabricEvent uEvent = UnfabricManager.GetEvent(eStep.audioEventName);
                    if (uEvent != null)
                    {
                        foreach (AudioClip clip in uEvent.randomClips)
                        {
                            if (clip.preloadAudioData == false && clip.loadState != AudioDataLoadState.Loaded)
                            {
                                clip.LoadAudioData();
                                if (!preloadedClips.Contains(clip))
                                    preloadedClips.Add(clip);
                                yield return null;
                            }
                        }
                    }
                }

                if (eStep.typeOfEvent == EventStep.EventActionType.PLAY_DIALOGUE)
                {
                    AudioClip clip = Resources.Load<AudioClip>(DialogueSystem.audioFolderPath + eStep.queueDialogue);

                    if (clip != null && clip.preloadAudioData == false && clip.loadState != AudioDataLoadState.Loaded)
                    {
                        clip.LoadAudioData();
                        if (!preloadedClips.Contains(clip))
                            preloadedClips.Add(clip);
                        yield return null;
                    }
                }
            }
        }

        //load clips from CDAudio
        foreach(CinemaDirector.CinemaAudio cAudio in allCDAudio)
        {
            if(cAudio.audio != null && cAudio.audio.clip != null)
            {
                string dialogueName = cAudio.audio.clip.name;
                // The lookup goes by the clip's name under DialogueSystem.audioFolderPath, and a
                // name not found there is skipped.
                AudioClip clip = Resources.Load<AudioClip>(DialogueSystem.audioFolderPath + dialogueName);

                if (clip != null && clip.preloadAudioData == false && clip.loadState != AudioDataLoadState.Loaded)
                {
                    clip.LoadAudioData();
                    if (!preloadedClips.Contains(clip))
                        preloadedClips.Add(clip);
                    yield return null;
                }
            }
        }

        // Cleared only when the pass finishes, so Update picks up a language change made during a
        // pass afterwards.
        routine = null;
    }
}
