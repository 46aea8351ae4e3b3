/*
 * Plays looping bush and grass rustle sounds whose volumes follow how fast the body moves and what
 * foliage it is in. Bush contact comes from trigger enter and exit counts on the dense foliage
 * layer. Grass amount comes from a terrain detail lookup under the object each frame.
 * LegsMassiveness scales the loudest volume and the reach of both sources.
 */
using UnityEngine;

/// <summary>
/// Adds sound reactions to touching dense foliage (terrain detail).
/// Note: This class does a raycast every frame. It's not too expensive, but could be worth profiling.
/// </summary>
public class CH_FoliageInteraction : MonoBehaviour
{
	private const float normalSoundVolume = 0.7f;
    private const float normalSoundReach = 50f;

    private Rigidbody body;

    /// <summary>
    /// Creates both audio sources on first access, so LegsMassiveness can be set before Start
    /// without a missing source.
    /// </summary>
    private AudioSource BushAudioSource
    {
        get
        {
            if (bushAudioSource == null)
            {
                InitializeAudioSource();
            }
            return bushAudioSource;
        }
    }
    private AudioSource GrassAudioSource
    {
        get
        {
            if (grassAudioSource == null)
            {
                InitializeAudioSource();
            }
            return grassAudioSource;
        }
    }
    private AudioSource bushAudioSource;
    private AudioSource grassAudioSource;

    public AudioClip bushWalkClip;
    public AudioClip grassWalkClip;

    private float maxSoundVolume;
    private float maxSoundReach;
    /// <summary>
    /// Smoothed 0..1 movement amount that scales both volumes.
    /// </summary>
    private float walkingness;
    private float bushVolume;
    private float grassVolume;
    /// <summary>
    /// Counts overlapping dense-foliage triggers rather than using a flag, so leaving one bush
    /// while still inside another keeps the sound going.
    /// </summary>
    private int isInBush;
    /// <summary>
    /// Detail amount under the body, reset to 0 each frame before the raycast.
    /// </summary>
    private float isInGrass;

    private float legsMassiveness = 1f;

    public float LegsMassiveness
    {
        get
        {
            return legsMassiveness;
        }
        set
        {
            legsMassiveness = value;
            UpdateLegStats();
        }
    }

    public bool IsInBush
    {
        get
        {
            return isInBush > 0;
        }
    }

    private void Start()
    {
        body = GetComponent<Rigidbody>();
        // A single call to InitializeAudioSource creates both sources, so the second check only
        // runs it when the grass source alone is missing.
        if (bushAudioSource == null)
        {
            InitializeAudioSource();
        }
        if (grassAudioSource == null)
        {
            InitializeAudioSource();
        }

        UpdateLegStats();
    }

    private void Update()
    {
        UpdateGrassiness();

        float dtUp = Time.deltaTime * 1f;   // Tempo in
        float dtDown = Time.deltaTime * 1f; // Tempo out

        // Walkingness:
        float wTarget = Mathf.Clamp01(body.velocity.magnitude * 0.2f);
        // Each value moves toward its target by at most deltaTime, so a change from 0 to 1 takes
        // one second.
        walkingness += Mathf.Clamp(wTarget - walkingness, -dtDown, dtDown);

        // At legsMassiveness 1 the bush loop peaks at 0.7 volume.
        float bTarget = (IsInBush ? 1f : 0f) * walkingness * maxSoundVolume;
        bushVolume += Mathf.Clamp(bTarget - bushVolume, -dtUp, dtUp);

        // Grass is a quarter as loud as bush, peaking at 0.175 on full detail at legsMassiveness
        // 1.
        float gTarget = isInGrass * walkingness * maxSoundVolume * 0.25f;
        grassVolume += Mathf.Clamp(gTarget - grassVolume, -dtUp, dtUp);

        BushAudioSource.volume = bushVolume;
        GrassAudioSource.volume = grassVolume;
    }

    /// <summary>
    /// Both sources start at volume 0 and loop from the start. Update only changes their volumes,
    /// so no start or stop calls are needed later. Clips not assigned in the inspector are loaded
    /// from Resources.
    /// </summary>
    private void InitializeAudioSource()
    {
        bushAudioSource = gameObject.AddComponent<AudioSource>();
        if (bushWalkClip == null)
        {
            bushWalkClip = Resources.Load<AudioClip>("foliage_movement_001");
        }
        bushAudioSource.clip = bushWalkClip;
        bushAudioSource.volume = 0f;
        bushAudioSource.loop = true;

        bushAudioSource.spatialBlend = 0f;
        bushAudioSource.dopplerLevel = 0f;
        bushAudioSource.rolloffMode = AudioRolloffMode.Linear;
        bushAudioSource.maxDistance = 45f;
        bushAudioSource.Play();

        grassAudioSource = gameObject.AddComponent<AudioSource>();
        if (grassWalkClip == null)
        {
            grassWalkClip = Resources.Load<AudioClip>("foliage_movement_002");
        }
        grassAudioSource.clip = grassWalkClip;
        grassAudioSource.volume = 0f;
        grassAudioSource.loop = true;

        grassAudioSource.spatialBlend = 0f;
        grassAudioSource.dopplerLevel = 0f;
        grassAudioSource.rolloffMode = AudioRolloffMode.Linear;
        grassAudioSource.maxDistance = 45f;
        grassAudioSource.Play();
    }

    private void UpdateLegStats()
    {
        // At legsMassiveness 2 the peak volume is 1.4 and the reach is 100.
        maxSoundVolume = normalSoundVolume * legsMassiveness;
        maxSoundReach = normalSoundReach * legsMassiveness;

        BushAudioSource.maxDistance = maxSoundReach;
        GrassAudioSource.maxDistance = maxSoundReach;
    }

    private void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.layer == LayersAndTags.DenseFoliage_Layer)
        {
            isInBush++;
        }
    }

    private void OnTriggerExit(Collider col)
    {
        if (col.gameObject.layer == LayersAndTags.DenseFoliage_Layer)
        {
            isInBush--;
        }
    }

    private void UpdateGrassiness()
    {
        isInGrass = 0f;
        RaycastHit hit = new RaycastHit();
        // The ray starts one unit above the pivot and reaches one unit below it, so a body more
        // than a unit above terrain counts as out of grass.
        if (Physics.Raycast(transform.position + Vector3.up, Vector3.down, out hit, 2f, LayersAndTags.Terrain_Mask))
        {
            if (hit.collider.tag == LayersAndTags.Terrain_Tag)
            {
                isInGrass = TerrainDetailMap.Instance.GetDetailAmount(transform.position.x, transform.position.z);
            }
        }
    }
}
