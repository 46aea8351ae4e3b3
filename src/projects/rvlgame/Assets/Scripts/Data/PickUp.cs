/*
 * Represents a collectible in the scene and holds the collectible text data shared by all pickups.
 * PickUpThis only raises the static OnPickUp event. In this code PickUpManager listens and calls
 * Collect once its inspection ends, which hides the object, unlocks the ID in the save file, plays
 * the pickup sound and fires follow-up events. The static Collectibles property loads a JSON text
 * asset for the current subtitle language and caches it until that language changes.
 */
using UnityEngine;
using System.Collections.Generic;

public class PickUp : MonoBehaviour
{
    public delegate void PickUpAction(PickUp pickUp);

    static string _itemDataName = "CollectibleDescriptions";
    public static event PickUpAction OnPickUp;
    public static CollectibleInfo Collectibles {
        get {
            // Reloads when nothing is cached or the subtitle language differs from the one last
            // loaded, so a language switch takes effect on the next read.
            if (_collectibles == null || GameSettings.Instance.SubtitleLanguage != prevSetting) {
                _collectibles = GetCollectiblesFromFile();
                prevSetting = GameSettings.Instance.SubtitleLanguage;
            }
            return _collectibles; 
        }
    }
    static GameSettings.subtitleType prevSetting;
    static CollectibleInfo _collectibles;

    /// <summary>
    /// Name of pickup sound
    /// </summary>
    public string pickupSound = "PagePickup";
    public string pickupStinger = "PagePickupStinger";

    /// <summary>
    /// ID is both the save-file unlock key and the value matched against Collectible.id in the
    /// loaded data.
    /// </summary>
    public int ID;

    public Transform LookTransform;
    public GameObject CollectObject;
    public List<EventPlay> TriggerEventsAfterPickup = new List<EventPlay>();

    public void PickUpThis()
    {
        // The event is static, so every subscribed listener hears every pickup; the null check
        // skips the call when nobody is subscribed.
        if (OnPickUp != null)
            OnPickUp(this);

        Debug.Log("Pickup");
    }

    public void Collect()
    {
        CollectObject.SetActive(false);
        SaveManager.ReadSaveFile().UnlockItem(this.ID);

        UnfabricManager.PlayEvent(pickupSound, gameObject);

        // Null entries in the list are skipped, and the rest fire in list order.
        for (int i = 0; i < TriggerEventsAfterPickup.Count; i++)
        {
            if (TriggerEventsAfterPickup[i] != null)
                TriggerEventsAfterPickup[i].TriggerEvent();
        }
    }

    static string ItemDataPath
    {
        // Builds a Resources path such as Text/<subtitle string>/CollectibleDescriptions, which
        // Resources.Load takes without a file extension.
        get { return "Text/" + GameSettings.Instance.SubtitleString() + "/" + _itemDataName; }
    }

    static CollectibleInfo GetCollectiblesFromFile(string datapath = null) {

        if (datapath == null)
            datapath = ItemDataPath;

        TextAsset text = Resources.Load(datapath) as TextAsset;
        CollectibleInfo Data = JsonUtility.FromJson<CollectibleInfo>(text.text);

        return Data;
    }
    
    /// <summary>
    /// Linear search over SID. Returns the first matching title, or a fixed message string rather
    /// than null when no id matches.
    /// </summary>
    public static string StoryFromSID(int id)
    {
        foreach (var sid in Collectibles.SID)
        {
            if (sid.id == id)
                return sid.title;
        }

        return "Pickup.StoryFromSID(): Found no matching SID";
    }

    /// <summary>
    /// Same search, but returns the whole entry, or null when no entry has that id.
    /// </summary>
    public static StoryID StoryIDfromSID(int id)
    {
        foreach (var sid in Collectibles.SID)
        {
            if (sid.id == id)
                return sid;
        }

        return null;
    }
}

[System.Serializable]
public class Collectible
{
    public int id;
    /// <summary>
    /// Links the collectible to a StoryID.id; that entry's type decides which of the two
    /// descriptions PickUpManager shows.
    /// </summary>
    public int sid;
    public string name;
    public string description;
    public string itemdescription;
}

[System.Serializable]
public class CollectibleInfo
{
    public Collectible[] Collectibles;

    /// <summary>
    /// Built-in story entries with ids 1 to 4, which StoryIDfromSID matches against a collectible's
    /// sid.
    /// </summary>
    public StoryID[] SID = new StoryID[] {
        new StoryID() {
            id = 1,
            title = "Eriks Journal",
            type = StoryID.StoryType.Journal
        },
        new StoryID() {
            id = 2,
            title = "Villagers",
            type = StoryID.StoryType.Journal
        },
        new StoryID() {
            id = 3,
            title = "Veslefrikk",
            type = StoryID.StoryType.Story
        },
        new StoryID() {
            id = 4,
            title = "Troll eating contest",
            type = StoryID.StoryType.Story
        }
    };
}

[System.Serializable]
public class StoryID
{
    [System.Serializable]
    public enum StoryType
    {
        Journal,
        Story,
    }
    public string title;
    public int id;
    /// <summary>
    /// Journal is the default; PickUpManager shows description for Journal entries and
    /// itemdescription for Story entries.
    /// </summary>
    public StoryType type = StoryType.Journal;
}
