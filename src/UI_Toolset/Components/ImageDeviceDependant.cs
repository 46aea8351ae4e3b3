/*
 * Each frame sets the Image's sprite from the Default pair based on the last input device. When
 * LanguageSupport is on, Default is replaced by the current subtitle language's pair on enable and
 * whenever GameSettings reports a subtitle change. The handler is added in OnEnable and removed in
 * OnDisable.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ImageDeviceDependant : MonoBehaviour {
    [Serializable]
    public class SpritePair {
        public Sprite gamepad;
        public Sprite keyboard;
    }

	/// <summary>
	/// With LanguageSupport on, this gets overwritten by a language pair, so the inspector value
	/// only holds until then.
	/// </summary>
	public SpritePair Default;
	Image image;
	public bool LanguageSupport;
	public SpritePair ENG;
	public SpritePair NOR;
	public SpritePair RUS;
	public SpritePair FRA;
	public SpritePair DEU;
	public SpritePair ESP;
	public SpritePair ITA;
	
	void Awake() {
		if(image == null) {
			image = this.GetComponent<Image>();
		}
	}
	
	void Update() {
		image.sprite = GetImageDevice(Default, PlayerInput.lastInputDevice);
	}
	
	void OnEnable() {
		GameSettings.OnSubtitleChange += OnLanguageChange;
		if (LanguageSupport) {
			OnLanguageChange(GameSettings.Instance.SubtitleLanguage);
        }
	}
	
	void OnDisable() {
		GameSettings.OnSubtitleChange -= OnLanguageChange;
	}
	
	void OnLanguageChange(GameSettings.subtitleType language) {
		if ( LanguageSupport ) {
			Default = GetImageLanguage( language );
        }
	}
	
	
	SpritePair GetImageLanguage(GameSettings.subtitleType type) {
		// Switches on the current GameSettings value, not on the type argument; any language
		// without a case gives null.
		switch (GameSettings.Instance.SubtitleLanguage) {
        case GameSettings.subtitleType.ENG:
			return ENG;
        case GameSettings.subtitleType.NOR:
			return NOR;
        case GameSettings.subtitleType.RUS:
			return RUS;
        case GameSettings.subtitleType.FRA:
			return FRA;
        case GameSettings.subtitleType.DEU:
			return DEU;
        case GameSettings.subtitleType.ESP:
			return ESP;
        case GameSettings.subtitleType.ITA:
			return ITA;
        default:
			return null;
        }
	}
	

    Sprite GetImageDevice(SpritePair pair, PlayerInput.Devices device) {
        switch (device) {
        case PlayerInput.Devices.GAMEPAD:
            return pair.gamepad;
        case PlayerInput.Devices.KEYBOARD_MOUSE:
            return pair.keyboard;
        // Any device other than the two listed gets the gamepad sprite.
        default:
            return pair.gamepad;
        }
    }
}
