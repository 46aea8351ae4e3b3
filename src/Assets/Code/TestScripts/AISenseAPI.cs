using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Global sound store shared by all AI. All state is static, so constructing an instance does
/// nothing.
/// </summary>
public class AIHearingSystem
{
    static List<AISound> sounds = new List<AISound>();

    //Every 0.1 sec to prevent constant O(n)
    static float lastCheckedExpiration = 0f;

    public AIHearingSystem()
    {
    }

    //Put this near Time.Time
    public static void RegisterSound(AISound sound)//instead of "new AISound()" just use "AISound{gameObject, source, position, loudness, duration } when calling"
    {
        // The start time is stamped on registration, overwriting any value the caller set.
        sound.startTime = Time.timeSinceLevelLoad;

        //Ignores redundant long-range stealth sounds
        if (sound.duration <= 100f) //Let's hope there's no disasters that last longer than that
        {
            // Sounds lasting more than 100 seconds are dropped rather than stored.
            sounds.Add(sound);
        }

        CleanUpSoundList();
    }

    //For the AI system to use when gathering sounds for AI that use something else than all stored sounds
    //Use GetHeardSounds
    public static List<AISound> GetAllCurrentSounds()
    {
        CleanUpSoundList();

        // This returns the live list, so callers that change it change the shared store.
        return sounds;
    }

    public static List<AISound> GetHeardSounds(Vector3 earPosition, float hearingAbility)
    {
        CleanUpSoundList();

        List<AISound> heardSounds = new List<AISound>();

        for (int i = 0; i < sounds.Count; i++)
        {
            float sqrDistance = (sounds[i].position - earPosition).sqrMagnitude; //Only calculate root distance if necessary
            float heardLoudnessLimit = sounds[i].loudness * hearingAbility;

            // A sound is heard when loudness times hearingAbility exceeds the distance, compared
            // in squares with a 0.1 margin. For example, loudness 10 and ability 0.5 give a limit
            // of 5 (squared, 25). A sound 4.9 away (24.01) is heard; one 5 away (25) is not.
            if(heardLoudnessLimit* heardLoudnessLimit - sqrDistance > 0.1f)
            {
                heardSounds.Add(sounds[i]);
            }
        }
        return heardSounds;
    }

    //Run every frame after sound recognition
    static void CleanUpSoundList()
    {
        // Runs at most once per 0.1 s of level time. Abs also lets a pass run when level time
        // restarts lower after a load.
        bool runCheck = (Mathf.Abs(Time.timeSinceLevelLoad - lastCheckedExpiration) >= 0.1f); //Run every 0.1 seconds
        if (!runCheck)
            return;

        // Expired entries are collected first, because removing from the list inside the foreach
        // would throw.
        List<AISound> expiredSounds = new List<AISound>();

        foreach (AISound sound in sounds)
        {
            // Sounds stamped later than the current time predate a level reload and are removed as
            // well.
            if ((Time.timeSinceLevelLoad >= sound.startTime + sound.duration)||(Time.timeSinceLevelLoad < sound.startTime))
            {
                expiredSounds.Add(sound);
            }
        }

        foreach (AISound sound in expiredSounds)
        {
            sounds.Remove(sound);
        }

        lastCheckedExpiration = Time.timeSinceLevelLoad;
    }
}



//Could be redone into struct, but this is not Game Boy Advance programming
public class AISound
{
    AISound()
    {
    }

    public AISound(GameObject source, float loudness, float soundDuration)
    {
        this.source = source;
        this.position = source.transform.position;
        this.loudness = loudness;
        this.duration = soundDuration;
    }

    public GameObject source;
    public Vector3 position;
    public float loudness;//Max Distance of hearable sound
    public float duration;

    public float startTime;
}
