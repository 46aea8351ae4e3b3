using UnityEngine;
using System.Collections.Generic;

//The sounds of an ambience zone: looping clips at a volume. A global mix stays on after the player leaves its zone.
[System.Serializable]
public class AmbienceMix {
    public List<AudioClip> clips = new List<AudioClip>();
    public float volume = 1.0f;
    public float metersToTransition = 5.0f; //How far the player walks while it blends in or out
    public bool IsGlobal = false;
}

//Keeps the active ambience mixes and blends between them: the newest one fades in, the others fade out,
//as the player walks the transition distance of the mix that was just set or removed (or at once).
public class AmbientSoundsManager : MonoBehaviour {

    class ActiveMix {
        public AmbienceMix mix;
        public float weight = 0.0f;
        public bool removed = false;
        public List<AudioSource> sources = new List<AudioSource>();
    }

    static AmbientSoundsManager instance;

    public static AmbientSoundsManager Instance {
        get {
            if (instance == null)
                instance = FindObjectOfType<AmbientSoundsManager>();
            if (instance == null)
                instance = new GameObject("AmbientSoundsManager").AddComponent<AmbientSoundsManager>();
            return instance;
        }
    }

    List<ActiveMix> mixes = new List<ActiveMix>(); //The last one not removed is the one blending in
    float transitionMeters = 1.0f;
    Transform player;
    Vector3 lastPlayerPosition;

    public void SetActiveAmbienceMix(AmbienceMix mix, bool instantBlend) {
        ActiveMix active = mixes.Find(x => x.mix == mix);
        if (active == null) {
            active = new ActiveMix();
            active.mix = mix;
            StartSources(active);
        } else {
            mixes.Remove(active);
        }
        active.removed = false;
        mixes.Add(active);
        transitionMeters = mix.metersToTransition;

        if (instantBlend)
            Blend(1.0f);
        ApplyVolumes();
    }

    public void RemoveAmbienceMix(AmbienceMix mix, bool instantBlend) {
        ActiveMix active = mixes.Find(x => x.mix == mix);
        if (active == null)
            return;
        active.removed = true;
        transitionMeters = mix.metersToTransition;

        if (instantBlend)
            Blend(1.0f);
        ApplyVolumes();
    }

    void Awake() {
        if (instance == null)
            instance = this;
    }

    void Update() {
        if (player == null) {
            GameObject playerObject = GameObject.FindWithTag("Player");
            if (playerObject == null)
                return;
            player = playerObject.transform;
            lastPlayerPosition = player.position;
        }

        float meters = Vector3.Distance(player.position, lastPlayerPosition);
        lastPlayerPosition = player.position;

        Blend(meters / Mathf.Max(transitionMeters, 0.01f));
        ApplyVolumes();
    }

    //Moves every mix's weight by amount (0-1) toward its target: 1 for the newest mix not removed, 0 for the rest
    void Blend(float amount) {
        ActiveMix target = mixes.FindLast(x => !x.removed);
        foreach (ActiveMix active in mixes.ToArray()) {
            active.weight = Mathf.Clamp01(active.weight + (active == target ? amount : -amount));
            if (active.removed && active.weight <= 0.0f) {
                foreach (AudioSource source in active.sources) {
                    if (source != null)
                        Destroy(source.gameObject);
                }
                mixes.Remove(active);
            }
        }
    }

    void StartSources(ActiveMix active) {
        foreach (AudioClip clip in active.mix.clips) {
            if (clip == null)
                continue;
            GameObject go = new GameObject("Ambience " + clip.name);
            go.transform.parent = transform;
            AudioSource source = go.AddComponent<AudioSource>();
            source.playOnAwake = false;
            source.clip = clip;
            source.loop = true;
            source.spatialBlend = 0.0f;
            source.volume = 0.0f;
            source.Play();
            active.sources.Add(source);
        }
    }

    void ApplyVolumes() {
        float busVolume = AudioManager.Instance.GetVolume(AudioManager.VolumeType.AmbienceVolume);
        foreach (ActiveMix active in mixes) {
            foreach (AudioSource source in active.sources) {
                if (source != null)
                    source.volume = active.mix.volume * active.weight * busVolume;
            }
        }
    }
}
