/*
 * Shows collectible heroes and arenas as two paged grids, with one tab visible at a time and
 * shared left and right paging buttons. Start loads both item lists from the config viewer's
 * "characters" and "maps" categories, subscribes to crafting events and opens the heroes tab.
 * ActivateTab stores the tab and redraws. UpdateCollectionPage fills up to eight slot controls
 * from the active list, starting at that tab's start index, and enables or disables the paging
 * buttons. Paging moves only the active tab's start index, so each tab returns to the page it was
 * last left on.
 */
using System.Collections.Generic;
using static DataManager;
using UnityEngine;
using UnityEngine.UI;

public class CollectionsInputController : BaseInputController
{
    public GameObject HeroesTabButton;
    public GameObject ArenaTabButton;
    public GameObject SelectedArenaTabPanel;
    public GameObject SelectedHeroesTabPanel;
    /// <summary>
    /// UpdateCollectionPage indexes these arrays from 0 to NUMBER_OF_ITEMS_SHOWN - 1, so each one
    /// needs at least eight slots.
    /// </summary>
    public CollectionItemControl[] CollectionHeroes;
    public CollectionItemControl[] CollectionMaps;
    public Button LeftButton;
    public Button RightButton;
    public GameObject ArenaCollectionPanel;
    public GameObject HeroesCollectionPanel;
    /// <summary>
    /// Filled in Start; UpdateCollectionPage reads them, so no redraw can run before Start has
    /// loaded them.
    /// </summary>
    private List<ConfigDataManager.CollectibleItem> _mapsList;
    private List<ConfigDataManager.CollectibleItem> _heroesList;
    /// <summary>
    /// First list index shown on the current page of each tab; it starts at 0 and only moves in
    /// steps of NUMBER_OF_ITEMS_SHOWN.
    /// </summary>
    private int _mapCollectionStartIndex;
    private int _heroesCollectionStartIndex;
    /// <summary>
    /// 0 selects the heroes list, slots and index, 1 selects the maps ones; UpdateCollectionPage
    /// and the paging buttons branch on it.
    /// </summary>
    private int _activeTab;
    /// <summary>
    /// Page size: the number of slot controls filled per redraw and the step used by the paging
    /// buttons.
    /// </summary>
    private const int NUMBER_OF_ITEMS_SHOWN = 8;

    protected override void Start()
    {
        base.Start();

        _mapsList = Singleton.DataManager.ConfigManager.Viewer.GetItemListFromCategoryByName("maps");
        _heroesList = Singleton.DataManager.ConfigManager.Viewer.GetItemListFromCategoryByName("characters");
        // OnDestroy removes this handler with a new delegate for the same method; C# delegate
        // removal matches on target and method, so the pair cancels out.
        Singleton.ShopManager.OnItemCrafted += new ShopManager.ItemCraftedDelegate(OnItemCrafted);

        // Opening tab 0 also draws its first page, because ActivateTab ends with a redraw.
        ActivateTab(0);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Singleton.ShopManager.OnItemCrafted -= new ShopManager.ItemCraftedDelegate(OnItemCrafted);
    }

    private void ActivateTab(int tabNumber)
    {
        _activeTab = tabNumber;

        // A tab number other than 0 or 1 is still stored, but it changes no panels, and the redraw
        // then matches no case and does nothing.
        switch (tabNumber)
        {
            case 0: // Hero Tab
                HeroesTabButton.SetActive(false);
                ArenaTabButton.SetActive(true);

                SelectedArenaTabPanel.SetActive(false);
                SelectedHeroesTabPanel.SetActive(true);

                HeroesCollectionPanel.SetActive(true);
                ArenaCollectionPanel.SetActive(false);
                break;
            case 1:
                HeroesTabButton.SetActive(true);
                ArenaTabButton.SetActive(false);

                SelectedArenaTabPanel.SetActive(true);
                SelectedHeroesTabPanel.SetActive(false);

                HeroesCollectionPanel.SetActive(false);
                ArenaCollectionPanel.SetActive(true);
                break;
        }

        // The left and right buttons are shared by both tabs, so their interactable state has to
        // be recomputed from the newly active tab's index.
        UpdateCollectionPage();
    }

    private void UpdateCollectionPage()
    {
        switch (_activeTab)
        {
            case 0: // Hero Tab
                // Example: with 19 heroes and a start index of 16, slots 0 to 2 show items 16 to
                // 18 and slots 3 to 7 are hidden.
                for( int i = 0; i < NUMBER_OF_ITEMS_SHOWN; i++ )
                {
                    if (_heroesList.Count > _heroesCollectionStartIndex + i)
                    {
                        //HERO ITEMS
                        CollectionHeroes[i].gameObject.SetActive(true);
                        CollectionHeroes[i].SetItem(_heroesList[i + _heroesCollectionStartIndex].collectibleId);
                    }
                    else
                    {
                        CollectionHeroes[i].gameObject.SetActive(false);
                    }
                }

                // On the first page there is nothing before index 0, so paging left is disabled.
                if (_heroesCollectionStartIndex == 0)
                {
                    LeftButton.interactable = false;
                }
                else
                {
                    LeftButton.interactable=true;
                }

                // Example with 19 items: at start 8, 8 + 8 = 16 < 19 keeps Right enabled; at start
                // 16, 24 >= 19 disables it. With exactly 16 items, start 8 gives 16 >= 16, so no
                // empty page is offered. An empty list hides every slot and disables both buttons.
                if (_heroesCollectionStartIndex + NUMBER_OF_ITEMS_SHOWN >= _heroesList.Count)
                {
                    RightButton.interactable = false;
                }
                else
                {
                    RightButton.interactable=true;
                }

                break;
            case 1:
                // Same paging as the heroes tab, applied to the maps list, the map slots and the
                // map start index.
                for( int i = 0; i < NUMBER_OF_ITEMS_SHOWN; i++ )
                {
                    if (_mapsList.Count > _mapCollectionStartIndex + i)
                    {
                        //MAP ITEMS
                        CollectionMaps[i].gameObject.SetActive(true);
                        CollectionMaps[i].SetItem(_mapsList[i + _mapCollectionStartIndex].collectibleId);
                    }
                    else
                    {
                        CollectionMaps[i].gameObject.SetActive(false);
                    }
                }

                if (_mapCollectionStartIndex == 0)
                {
                    LeftButton.interactable = false;
                }
                else
                {
                    LeftButton.interactable=true;
                }

                if (_mapCollectionStartIndex + NUMBER_OF_ITEMS_SHOWN >= _mapsList.Count)
                {
                    RightButton.interactable = false;
                }
                else
                {
                    RightButton.interactable=true;
                }

                break;
        }
    }


    private void OnItemCrafted(string craftedItemID, string craftedItemCategoryID)
    {
        // Redraws the active page, so each visible slot is set again from its item id after
        // crafting.
        UpdateCollectionPage();

        // "characters" is the same category name that Start uses to load the heroes list.
        if (craftedItemCategoryID == "characters")
        {
            Singleton.RateThisAppManager.RateUsThirdScenarioPotential();
        }

        // Hands the crafted item's id and category to the collection view popup; this line does
        // not show the popup.
        Singleton.GuiManager.CollectionViewPopup.GetComponent<CollectionViewPopup>().SetCollectionItemInfo(craftedItemID, craftedItemCategoryID);
    }

    protected override void OnButtonAction(ButtonTriggerControl.ButtonActionType actionType, GameObject buttonGO)
    {
        base.OnButtonAction(actionType, buttonGO);

        // Press-down events are ignored. Each named case below also requires POINTER_UP, while the
        // default case logs an unknown name for any other action type.
        if (actionType == ButtonTriggerControl.ButtonActionType.POINTER_DOWN)
        {
            return;
        }

        switch (buttonGO.name)
        {
            case "ArenaTabButton":
                if (actionType == ButtonTriggerControl.ButtonActionType.POINTER_UP)
                {
                    // The analytics choice event is logged before the tab switch, tagged with the
                    // chosen collection type.
                    Singleton.BIManager.LogEvent<BIManager.MENU_COLLECTIONS>(BIManager.MENU_COLLECTIONS.COLLECTIONS_CHOOSE, "CollectionType", "Arenas");
                    ActivateTab(1);
                }
                break;
            case "HeroesTabButton":
                if (actionType == ButtonTriggerControl.ButtonActionType.POINTER_UP)
                {
                    Singleton.BIManager.LogEvent<BIManager.MENU_COLLECTIONS>(BIManager.MENU_COLLECTIONS.COLLECTIONS_CHOOSE, "CollectionType", "Heroes");
                    ActivateTab(0);
                }
                break;
            case "ReturnButton":
                if (actionType == ButtonTriggerControl.ButtonActionType.POINTER_UP)
                {
                    Singleton.BIManager.LogEvent<BIManager.MENU_COLLECTIONS>(BIManager.MENU_COLLECTIONS.COLLECTIONS_BACK);
                    Singleton.ScenesManager.ChangeScene(ScenesManager.ESceneType.SCENE_MAIN_MENU);
                }
                break;
            case "LeftButton":
                if (actionType == ButtonTriggerControl.ButtonActionType.POINTER_UP)
                {
                    // The step is one page; the button interactable flags keep the start index
                    // within the list.
                    if (_activeTab == 0)
                    {
                        _heroesCollectionStartIndex -= NUMBER_OF_ITEMS_SHOWN;
                    }
                    else
                    {
                        _mapCollectionStartIndex -= NUMBER_OF_ITEMS_SHOWN;
                    }
                    // Redraws so the new page and both button states reflect the moved index.
                    UpdateCollectionPage();
                }
                break;
            case "RightButton":
                if (actionType == ButtonTriggerControl.ButtonActionType.POINTER_UP)
                {
                    if (_activeTab == 0)
                    {
                        // Going past the last page is prevented only because UpdateCollectionPage
                        // makes RightButton non-interactable there.
                        _heroesCollectionStartIndex += NUMBER_OF_ITEMS_SHOWN;
                    }
                    else
                    {
                        _mapCollectionStartIndex += NUMBER_OF_ITEMS_SHOWN;
                    }
                    UpdateCollectionPage();
                }
                break;

            default:
                // Any button name not listed above reaches this case and is logged as an error.
                DebugUtils.LogError("Button " + buttonGO.name + " is not added to list!");
                break;
        }
    }

}
