/*
 * Base selector for maps and characters that builds one card per collectible in the chosen
 * category and reports which item the scroll view has snapped to. PopulateScrollViewWithItems
 * orders the entries as items the player does not own, then a "random" entry, then owned items. It
 * instantiates the cards in that order and records the index of the random entry as the starting
 * item. Awake connects the scroll view's user-select and drag-start events to the virtual
 * OnItemSelected and OnItemDeselected hooks that subclasses override, and OnDestroy disconnects
 * them.
 */
using System.Collections.Generic;
using static DataManager;
using UnityEngine;
using UnityEngine.UI;

public class ItemSelector : MonoBehaviour
{
    #region PUBLIC_FIELDS

    /// <summary>
    /// Chooses the config category name, "maps" or "characters", used both for the item list and
    /// for the ownership check.
    /// </summary>
    public ItemSelectionType SelectorType;

    public GameObject ItemAvatarPrefab;
    public HorizontalScrollSnap ScrollSnapViewReference;

    public enum ItemSelectionType
    {
        MAPS,
        CHARACTERS,
    }
    #endregion

    #region PROTECTED_FIELDS

    protected ScrollRect _scrollRectRef;
    /// <summary>
    /// Item entries in card order; null until PopulateScrollViewWithItems runs.
    /// </summary>
    protected List<ItemDesc> ItemsCollection;
    /// <summary>
    /// Index of the random entry, which equals the number of items the player does not own.
    /// </summary>
    protected int _startingItemIndex;
    #endregion

    /// <summary>
    /// One scroll entry: its collectible id and whether the player owns it. The random entry is
    /// marked available.
    /// </summary>
    public struct ItemDesc
    {
        public string ItemID;
        public bool IsAvailable;

        public ItemDesc(string ID, bool isAvailable)
        {
            ItemID = ID;
            IsAvailable = isAvailable;
        }
    }

    #region START_METHODS

    public virtual void Awake()
    {
        if (ScrollSnapViewReference != null)
        {
            _scrollRectRef = ScrollSnapViewReference.GetComponent<ScrollRect>();
        }

        ScrollSnapViewReference.OnItemSelectedByUser += OnItemSelected;
        ScrollSnapViewReference.OnScrollStartDrag += OnItemDeselected;
    }

    public virtual void OnDestroy()
    {
        ScrollSnapViewReference.OnItemSelectedByUser -= OnItemSelected;
        ScrollSnapViewReference.OnScrollStartDrag -= OnItemDeselected;
    }

    public virtual void PopulateScrollViewWithItems()
    {
        string collectionTypeName = string.Empty;

        switch (SelectorType)
        {
            case ItemSelectionType.CHARACTERS:
                collectionTypeName = "characters";
                break;
            case ItemSelectionType.MAPS:
                collectionTypeName = "maps";
                break;
        }

        ItemsCollection = new List<ItemDesc>();

        List<ConfigDataManager.CollectibleItem> wantedItemCollectionData = Singleton.DataManager.ConfigManager.Viewer.GetItemListFromCategoryByName(collectionTypeName);

        foreach (ConfigDataManager.CollectibleItem entry in wantedItemCollectionData)
        {
            bool isItemAvailable = Singleton.DataManager.ProfileManager.Viewer.IsItemAlreadyInPlayersCollection(entry.collectibleId, collectionTypeName);

            if (isItemAvailable == false)
            {
                ItemsCollection.Add(new ItemDesc(entry.collectibleId, isItemAvailable));
            }
        }

        // Example: 3 items the player does not own and 2 owned items put the unowned ones at 0 to
        // 2, random at 3 and the owned ones at 4 and 5, so the starting index is 3.
        _startingItemIndex = ItemsCollection.Count;

        ItemsCollection.Add(new ItemDesc("random", true));

        
        // A second pass over the same config list asks the profile again and adds only owned
        // items, which keeps config order within each group.
        foreach (ConfigDataManager.CollectibleItem entry in wantedItemCollectionData)
        {
            bool isItemAvailable = Singleton.DataManager.ProfileManager.Viewer.IsItemAlreadyInPlayersCollection(entry.collectibleId, collectionTypeName);

            if (isItemAvailable == true)
            {
                ItemsCollection.Add(new ItemDesc(entry.collectibleId, isItemAvailable));
            }
        }

        for (int i = 0; i < ItemsCollection.Count; i++)
        {
            GameObject newCollectionItem = Instantiate(ItemAvatarPrefab);
            newCollectionItem.name = "Item_" + i;

            var avatarControl = newCollectionItem.GetComponent<ItemAvatarControl>();

            // The card gets its id and availability before it is parented. The subclass hook runs
            // last, after the anchored position reset.
            avatarControl.SetAvatar(ItemsCollection[i].ItemID, ItemsCollection[i].IsAvailable);

            newCollectionItem.transform.SetParent(_scrollRectRef.content);
            newCollectionItem.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0.0f, 0.0f, 0.0f);

            PerformAdditionalSetupForCollectionItem(newCollectionItem);
        }
    }

    /// <summary>
    /// Hook called once for each new card after it is placed; subclasses add per-card styling here.
    /// </summary>
    protected virtual void PerformAdditionalSetupForCollectionItem(GameObject newCollectionItem)
    {

    }

    #endregion

    public int GetStartingItemIndex()
    {
        return _startingItemIndex;
    }

    public string GetCurrentlySelectedItemFromScrollView()
    {
        // Relies on the card order matching ItemsCollection, which holds because cards are created
        // in list order.
        return ItemsCollection[ScrollSnapViewReference.CurrentItem()].ItemID;
    }

    public bool IsCurrentlySelectedItemFromScrollViewAvailable()
    {
        return ItemsCollection[ScrollSnapViewReference.CurrentItem()].IsAvailable;
    }



    /// <summary>
    /// Receives the index the user picked in the scroll view; the base version does nothing.
    /// </summary>
    public virtual void OnItemSelected(int itemIndex)
    {

    }

    public virtual void OnItemDeselected()
    {

    }
}
