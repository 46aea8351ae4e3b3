/*
 * Toggles a Draug vision mode with the Q key. Awake collects every Draug present in the scene, and
 * Start records each one's renderer and material, the default skybox and the main camera.
 * DraugVision then switches materials, the ethereal fade, particles, the skybox and the cameras
 * together, and turning it off restores the recorded defaults.
 */
using UnityEngine;
using System.Collections.Generic;

public class DraugController : MonoBehaviour
{

    // Use this for initialization
    void Awake()
    {
        // Only Draugs that exist when Awake runs are collected; ones spawned later are never
        // toggled.
        Draug[] draugs = FindObjectsOfType<Draug>();

        targetObjects = new GameObject[draugs.Length];
        for (int i = 0; i < draugs.Length; i++)
        {
            targetObjects[i] = draugs[i].gameObject;
        }
    }

    void Start()
    {
        foreach (GameObject go in targetObjects)
        {
            Draug d = go.GetComponent<Draug>();
            Renderer ren = d.Renderer;
            // A Draug with no Renderer is left out of the swappers and so is never changed by
            // vision mode.
            if (ren == null)
            {
                continue;
            }

            swappers.Add(new Swapper() { Material = ren.material, Renderer = ren, GameObject = go, Draug = d});
        }
        defaultSky = RenderSettings.skybox;
        defaultCamera = Camera.main;
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Q))
        {
            swap = !swap;
            DraugVision(swap);
        }
    }

    class Swapper
    {
        public Draug Draug;
        public Material Material;
        public GameObject GameObject;
        public Renderer Renderer;
    }

    public Material SwapMaterial;
    public Material SkyboxMaterial;
    public GameObject SwapCamera;
    GameObject[] targetObjects;
    Material defaultSky;
    Camera defaultCamera;
    bool swap = false;

    List<Swapper> swappers = new List<Swapper>();
    private void DraugVision(bool on)
    {
        foreach (Swapper s in swappers)
        {
            // When vision is turned off, each renderer gets back the material recorded in Start.
            s.Renderer.material = on ? SwapMaterial : s.Material;
            s.Draug.EnableEtheral(on);
            // BeingWatched is true while vision is off and false while it is on, which switches
            // DraugFollow between approaching the player directly and keeping ObserveRange away.
            s.Draug.BeingWatched = !on;
            foreach (ParticleSystem p in s.Draug.ParticleSystems)
            {
                p.gameObject.SetActive(on);
                if (on)
                {
                    p.Play();
                }
                else
                {
                    p.Stop();
                }
            }
        }
        RenderSettings.skybox = on ? SkyboxMaterial : defaultSky;
        // The main camera and SwapCamera are swapped, so exactly one of them is active after each
        // toggle.
        defaultCamera.enabled = !on;
        SwapCamera.SetActive(on);
    }
}
