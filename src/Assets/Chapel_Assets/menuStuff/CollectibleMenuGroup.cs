/*
 * A collection-menu header for one story. It spawns one menu item per collectible whose sid
 * matches its StoryID, shows the story title once any item is unlocked, and expands or collapses
 * its items when submitted or clicked. Awake wires pointer and selection events to the handlers.
 * OnEnable builds the items on first use, refreshes them and starts collapsed. Selection changes
 * recolor the title and tell the collection panel which hierarchy index is current. Every open or
 * close asks the panel to rebuild navigation.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CollectibleMenuGroup : MonoBehaviour {
    public CollectibleMenuItem MenuItemPrefab;
    public EventTrigger EventTrigger;
    public StoryID SID;

    public CollectionPanel CollectionPanel;
    public Selectable selector;
    public GameObject indicatorArrow;
    public int hierarchyIndex;

    public Text titleText;
    /// <summary>
    /// An empty list on enable is the signal to create items, so items already present are reused
    /// on later enables.
    /// </summary>
    public List<CollectibleMenuItem> items;

    Color oColor;

    bool _open = false;
    public bool Open {
        get {
            return _open;
        }
        set {
            // Showing or hiding the item objects is the whole open state. Navigation is rebuilt
            // afterwards so it matches which items are active.
            foreach(CollectibleMenuItem item in items) {
                item.gameObject.SetActive(value);
            }

            _open = value;
            CollectionPanel.SetNavigation();
        }
    }

    public void Awake() {
        SetupEvents(EventTrigger);
    }

    public void OnEnable() {
        oColor = titleText.color;

        if(items.Count == 0) {
            items = new List<CollectibleMenuItem>();
            CollectibleInfo _info = PickUp.Collectibles;
            // Items get consecutive indices starting from the group's own index. For example, a
            // group at 5 with three collectibles gives its items 5, 6 and 7.
            int hierarchyindex = hierarchyIndex;

            foreach (Collectible collectible in _info.Collectibles.Where(c => c.sid == SID.id)) {
                GameObject g = GameObject.Instantiate(MenuItemPrefab.gameObject);
                g.transform.SetParent(this.transform, false);
                CollectibleMenuItem menuItem = g.GetComponent<CollectibleMenuItem>();
                menuItem.Initialize(collectible, this);
                menuItem.hierarchyIndex = hierarchyindex++;
                items.Add(menuItem);
            }
        }
        Display();
        // Setting through the property closes the group and refreshes navigation every time the
        // object is enabled.
        Open = false;
    }

    private void Display() {
        // Re-fetches the StoryID by id so the title reflects current data. Items are likewise
        // re-initialized from the current collectible list, matched by id; First throws if an id
        // is not found.
        SID = PickUp.StoryIDfromSID(SID.id);
        if (Unlocked()) {
            titleText.text = SID.title;
        } else {
            titleText.text = "???";
        }

        foreach (CollectibleMenuItem item in items) {
            item.Initialize(PickUp.Collectibles.Collectibles.Where(x => x.id == item.collectible.id).First(), this);
            item.Display();
        }
    }

    private bool Unlocked() {
        bool unlocked = false;
        foreach (CollectibleMenuItem item in items) {
            // True as soon as any item is unlocked. With no items, the title stays "???".
            unlocked = unlocked || item.Unlocked;
        }
        return unlocked;
    }

    private void OnSubmit() {
        Open = !Open;
        this.CollectionPanel.SetItem(this.hierarchyIndex);
    }

    private void OnSelected() {
        titleText.color = this.CollectionPanel.HightlightedColor;
        this.CollectionPanel.SetItem(hierarchyIndex);
        Debug.Log(SID.title + ": selected");
    }

    private void OnDeselect()
    {
        if (Unlocked())
        {
            titleText.color = this.CollectionPanel.NormalColor;
        }
        else
        {
            // Locked groups fall back to gray instead of the panel's normal color.
            titleText.color = Color.gray;
        }
        Debug.Log(SID.title + ": Deselected");
    }

    private void SetupEvents(EventTrigger eventtrigger) {
        EventTrigger.Entry entryOnPointEnter = new EventTrigger.Entry {
            eventID = EventTriggerType.PointerEnter
        };
        // Hovering selects the trigger's object, which fires the Select entry below. This way,
        // mouse hover and keyboard selection share one highlight path.
        entryOnPointEnter.callback.AddListener((data) => {
            EventSystem.current.SetSelectedGameObject(this.EventTrigger.gameObject);
        });
        eventtrigger.triggers.Add(entryOnPointEnter);

        EventTrigger.Entry entryOnSelect = new EventTrigger.Entry {
            eventID = EventTriggerType.Select
        };
        entryOnSelect.callback.AddListener((data) => OnSelected());
        eventtrigger.triggers.Add(entryOnSelect);

        EventTrigger.Entry entryOnSubmit = new EventTrigger.Entry {
            eventID = EventTriggerType.Submit
        };
        entryOnSubmit.callback.AddListener((data) => OnSubmit());
        eventtrigger.triggers.Add(entryOnSubmit);

        EventTrigger.Entry entryOnPointerClick = new EventTrigger.Entry {
            eventID = EventTriggerType.PointerClick
        };
        // Click and Submit both toggle, so a mouse click behaves like pressing submit.
        entryOnPointerClick.callback.AddListener((data) => OnSubmit());
        eventtrigger.triggers.Add(entryOnPointerClick);

        EventTrigger.Entry entryOnDeselect = new EventTrigger.Entry {
            eventID = EventTriggerType.Deselect
        };
        entryOnDeselect.callback.AddListener((data) => OnDeselect());
        eventtrigger.triggers.Add(entryOnDeselect);
    }
}
