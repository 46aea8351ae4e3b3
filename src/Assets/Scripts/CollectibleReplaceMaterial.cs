/*
 * Swaps the material on the first Renderer in this object or its children to match the
 * spoken-audio language in GameSettings. It applies the current setting when enabled and follows
 * later changes through the static OnSpokenChange event until disabled.
 */
using UnityEngine;

public class CollectibleReplaceMaterial : MonoBehaviour
{
    public Material ENGMaterial;

    public Material NORMaterial;

    private Renderer renderer;



    void Awake()
    {
        // Searches this object and its children only when no renderer is already held.
        if (renderer == null)
        {
            renderer = GetComponentInChildren<Renderer>();

        }
    }


    void OnEnable()
    {
        GameSettings.OnSpokenChange += OnLanguageChange;

        // Applies the language already in force, because subscribing alone changes nothing until
        // the event next fires.
        OnLanguageChange(GameSettings.Instance.AudioLanguage);


    }

    void OnDisable()
    {
        // Unsubscribing keeps the static event from calling into a disabled object.
        GameSettings.OnSpokenChange -= OnLanguageChange;
    }

    void OnLanguageChange(GameSettings.audioType language)
    {
        renderer.material = GetMaterial(language);


    }

    Material GetMaterial(GameSettings.audioType language)
    {
        switch (language)
        {
            case GameSettings.audioType.ENG:
                return ENGMaterial;

            case GameSettings.audioType.NOR:
                return NORMaterial;

        }

        // Any language other than ENG or NOR falls back to the English material.
        return ENGMaterial;
    }


}
