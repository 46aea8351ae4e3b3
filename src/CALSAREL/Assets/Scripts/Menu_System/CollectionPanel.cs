/*
 * Drives a collectibles panel made of collapsible groups, each with a selector and a list of
 * items. On enable it gives every item a running hierarchy number after its group's number, clears
 * the detail texts and selects the header reset button. SetNavigation links group selectors and
 * item selectables into one explicit up/down chain that follows which groups are open. SetItem
 * turns a hierarchy number into a position among the visible rows, and hands that position and the
 * visible row count to the ScrollRectHelper.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CollectionPanel : BasePanel
{
    #region  classes
    /// <summary>
    /// Serializable wrapper that lets a list of collectible items be stored as a single inspector
    /// field.
    /// </summary>
    [Serializable]
    public class CollectionHolder
    {
        public List<CollectibleMenuItem> collection;
    }

    #endregion
    #region references
    public Transform contentParent;
    public StoryID.StoryType panelType;
    public Text ContentHeader;
    public Text Contentfield;
    public Selectable headerRestButton;
    public Slider scrollSlider;
    public Color NormalColor;
    public Color HightlightedColor;
    public ScrollRect collectionScrollRect;
    public ScrollRectHelper buttonContainerHelper;
    public RectTransform contentPanel;
    public CollectibleMenuGroup GroupPrefab; 
    #endregion
    #region private variables
    /// <summary>
    /// Ordered list of groups; both the navigation chain and the visible-row counting follow this
    /// order.
    /// </summary>
    public List<CollectibleMenuGroup> groups;
    List<GameObject> navigation;
    #endregion
    #region event functions
    void OnEnable()
    {
        // Items are numbered by counting on from their group's own number, so a group at 5 with
        // three items gives them 6, 7 and 8. Group numbers are not changed here, so they must
        // leave room for their items.
        foreach (var group in groups)
        {
            int hierarchyPos = group.hierarchyIndex;
            foreach (var item in group.items)
            {
                hierarchyPos++;
                item.hierarchyIndex = hierarchyPos;
            }
        }
        ContentHeader.text = String.Empty;
        Contentfield.text = String.Empty;
        if (groups != null)
            EventSystem.current.SetSelectedGameObject(headerRestButton.gameObject);
    }
    #endregion
    #region Methods / Main Logic
    /// <summary>
    /// Navigation is fixed when this runs, so it must be called again whenever a group opens or
    /// closes. An open group is expected to hold at least one item, because its first and last
    /// items are read.
    /// </summary>
    public void SetNavigation()
    {
        // set up navigation between labels. 
        for (int i = 0; i < groups.Count; i++)
        {
            var group = groups[i];
            Navigation navigation;
            navigation = new Navigation();
            navigation.mode = Navigation.Mode.Explicit;
            // Moving up from a selector goes to the header button for the first group, to the last
            // item of the previous group if that group is open, and otherwise to the previous
            // group's selector.
            navigation.selectOnUp = (i == 0) ? headerRestButton : ((groups[i - 1].Open) ? groups[i - 1].items[groups[i - 1].items.Count - 1].Selectable : (groups[i - 1].selector));
            // Moving down enters this group's first item when it is open; otherwise it skips to
            // the next group's selector, and the last closed group has nowhere to go.
            navigation.selectOnDown = (group.Open) ? ((group.items[0].Selectable)) : ((i < groups.Count - 1) ? ((groups[i + 1].selector)) : null);
            navigation.selectOnLeft = scrollSlider;
            group.selector.navigation = navigation;

            for (int j = 0; j < group.items.Count; j++)
            {
                var item = group.items[j];
                Navigation itemnavigation;
                itemnavigation = new Navigation();
                itemnavigation.mode = Navigation.Mode.Explicit;
                itemnavigation.selectOnUp = (j == 0) ? group.selector : (group.items[j - 1].Selectable);
                // The last item of a group leads down to the next group's selector, which keeps
                // the chain unbroken across groups.
                itemnavigation.selectOnDown = (j < group.items.Count - 1) ? group.items[j + 1].Selectable : (i < groups.Count - 1) ? (groups[i + 1].selector) : null;
                itemnavigation.selectOnLeft = scrollSlider;
                itemnavigation.selectOnRight = null;
                item.Selectable.navigation = itemnavigation;
            }
        }
    }
    /// <summary>
    /// Counts the visible rows, meaning every group selector plus the items of open groups, and
    /// records the row whose hierarchy number matches index. With group A open holding two items
    /// and group B closed, the rows are A, A1, A2 and B, so a match on A2 gives activeIndex 2 and
    /// totalActiveCount 4. If nothing matches, activeIndex stays 0.
    /// </summary>
    public void SetItem(int index)
    {
        int totalActiveCount = 0;
        int activeIndex = 0;
        for (int i = 0; i < groups.Count; i++)
        {
            var group = groups[i];
            if (group.hierarchyIndex == index)
                activeIndex = totalActiveCount;
            totalActiveCount++;

            if (groups[i].Open)
            {
                for (int j = 0; j < groups[i].items.Count; j++)
                {
                    var item = group.items[j];
                    if (item.hierarchyIndex == index)
                        activeIndex = totalActiveCount;
                    totalActiveCount++;
                }
            }
        }

        // Turning off automatic counting makes the helper use FixedCount, because closed groups'
        // items may still be active children of the content and would inflate its own count.
        buttonContainerHelper.auto = false;
        buttonContainerHelper.FixedCount = totalActiveCount;
        buttonContainerHelper.SetSelectedItem(activeIndex);
    }

    #endregion
    #region private functions
    void OnDisable()
    {
    }
    #endregion
}
