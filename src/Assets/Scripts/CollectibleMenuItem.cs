/*
 * A UI list entry for one collectible. It shows the collectible's name, or a gray placeholder if
 * the save file does not mark it unlocked. It also wires pointer and navigation events: hovering
 * selects the entry, selecting it highlights it and sends its hierarchy index to the collection
 * panel, and submitting or clicking an unlocked entry fills the panel's header and body text.
 * Awake registers the events, but Initialize must supply the parent group before Display runs or
 * any event fires, because the panel and its colors are reached through that group.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CollectibleMenuItem : MonoBehaviour
{
    public EventTrigger EventTrigger;
    public Text Text;

    public GameObject arrow;

    public Collectible collectible;

    public Selectable Selectable;

    public int hierarchyIndex;

    private CollectibleMenuGroup parentGroup;


    private Color original;

    /// <summary>
    /// Reads the save file on every access and asks whether this collectible's id is unlocked, so
    /// an unlock saved elsewhere shows up on the next read.
    /// </summary>
    public bool Unlocked
    {
        get
        {
            bool unlocked = false;
            SaveManager.SaveFile save = SaveManager.ReadSaveFile();
            unlocked = save.IsItemUnlocked(collectible.id);

            return unlocked;
        }


    }

    /// <summary>
    /// The parent group is stored before Display runs because Display takes the normal color from
    /// the group's collection panel.
    /// </summary>
    public void Initialize(Collectible collectible, CollectibleMenuGroup parent)
    {
        parentGroup = parent;
        this.collectible = collectible;
     

        Display();
    }

    CollectionPanel panel
    {
        get
        {
            return parentGroup.CollectionPanel;
        }
    }

    void Awake()
    {

        // Registers the trigger entries once, when the object wakes, before any pointer or
        // navigation event can reach it.
        SetupEvents(this.EventTrigger, this.gameObject);


        // Caches the label color as set in the editor, before Display or selection recolors it.
        original = Text.color;
    }

    /// <summary>
    /// Selection always uses the highlight color, locked or not, and tells the panel which entry
    /// index is now current.
    /// </summary>
    void OnSelected()
    {
        parentGroup.CollectionPanel.SetItem(hierarchyIndex);

        Text.color = parentGroup.CollectionPanel.HightlightedColor;
    }

    /// <summary>
    /// Restores the same color Display would pick: the panel's normal color when unlocked, gray
    /// otherwise.
    /// </summary>
    void OnDeselect()
    {
        if (Unlocked)
        {
            Text.color = parentGroup.CollectionPanel.NormalColor;
        }
        else
        {
            Text.color = Color.gray;
        }
        Debug.Log("Deselect: " + collectible.name);
    }

    /// <summary>
    /// Locked entries ignore submit. Unlocked ones set the panel's scroll slider back to 0 and show
    /// this collectible's description and name.
    /// </summary>
    void OnSubmit()
    {
 

        if (Unlocked)
        {
            parentGroup.CollectionPanel.scrollSlider.value = 0;
            parentGroup.CollectionPanel.Contentfield.text = collectible.description;
            parentGroup.CollectionPanel.ContentHeader.text = collectible.name;
        }

    }

    /// <summary>
    /// A locked entry shows "???" in gray, so its name stays hidden until the save file unlocks it.
    /// </summary>
    public void Display()
    {
        string name;
        Color color;
        if (Unlocked)
        {
            name = collectible.name;
            color = parentGroup.CollectionPanel.NormalColor;
        }
        else
        {
            name = "???";
            color = Color.gray;
        }

        Text.text = name;
        Text.color = color;
    }

    /// <summary>
    /// Adds five entries to the given EventTrigger. Pointer enter makes ob the EventSystem's
    /// selection, which fires the Select entry, so mouse hover and keyboard navigation share the
    /// OnSelected path.
    /// </summary>
    void SetupEvents(EventTrigger eventtrigger, GameObject ob)
    {


        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.PointerEnter;
        entry.callback.AddListener((eventData) =>
        {

            EventSystem.current.SetSelectedGameObject(ob);
        });
        eventtrigger.triggers.Add(entry);

        EventTrigger.Entry entrySelect = new EventTrigger.Entry();
        entrySelect.eventID = EventTriggerType.Select;
        entrySelect.callback.AddListener((eventData) =>
        {
            OnSelected();
        });

        eventtrigger.triggers.Add(entrySelect);

        EventTrigger.Entry entrySubmit = new EventTrigger.Entry();
        entrySubmit.eventID = EventTriggerType.Submit;
        entrySubmit.callback.AddListener((e) =>
        {

            OnSubmit();
        });
        eventtrigger.triggers.Add(entrySubmit);

        EventTrigger.Entry entryDeselect = new EventTrigger.Entry();
        entryDeselect.eventID = EventTriggerType.Deselect;
        entryDeselect.callback.AddListener((eventdata) =>
        {

            OnDeselect();
        });

        eventtrigger.triggers.Add(entryDeselect);

        // A click goes to OnSubmit just like the Submit event, so mouse and controller
        // confirmation behave the same.
        EventTrigger.Entry entryClick = new EventTrigger.Entry();
        entryClick.eventID = EventTriggerType.PointerClick;
        entryClick.callback.AddListener((e) =>
        {


            OnSubmit();
        });

        eventtrigger.triggers.Add(entryClick);
    }

}
