/*
 * Runs the king of the hill setup screen. Two ItemSelectors fill snapping scroll views with
 * characters and maps, and the fight button is interactable only while both selected items are
 * available. Start populates both views and subscribes to their events. The first scene-load
 * callback calibrates padding and selects the starting character. Dragging either view disables
 * the fight button until a selection settles, and Fight logs an analytics fight event and passes
 * both ids to GameManager.KingOfTheHillSetup.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class KOTHInputController : BaseInputController
{
    public ItemSelector CharactersSelectorScript;
    public ItemSelector MapsSelectorScript;
    public HorizontalScrollSnap CharactersScrollView;
    public HorizontalScrollSnap MapsScrollView;
    public Button FightButton;

    protected override void Start()
    {
        base.Start();
        // Both views are populated before the scene-load callback reads their starting item
        // indexes.
        CharactersSelectorScript.PopulateScrollViewWithItems();
        MapsSelectorScript.PopulateScrollViewWithItems();

        //Events initialization
        CharactersScrollView.OnItemSelectedByUser += OnAnyItemSelected;
        MapsScrollView.OnItemSelectedByUser += OnAnyItemSelected;
        CharactersScrollView.OnScrollStartDrag += OnAnyItemDragStart;
        MapsScrollView.OnScrollStartDrag += OnAnyItemDragStart;

        // Removed on the callback's first call rather than in OnDestroy.
        Singleton.ScenesManager.OnSceneLoad += new ScenesManager.LevelStateCallback(this.OnSceneLoad);
    }

    private void OnSceneLoad(ScenesManager.ESceneType scene, ScenesManager.LevelStatePhase phase)
    {
        // SET FIRST ITEM AS FIRST PICK
        Singleton.ScenesManager.OnSceneLoad -= new ScenesManager.LevelStateCallback(this.OnSceneLoad);
        // The callback unsubscribes on its first call whatever the scene or phase, so the setup
        // below runs once. Each view's padding is calibrated to its selector's starting item.
        CharactersScrollView.CalibratePaddingForCurrentResolution(CharactersSelectorScript.GetStartingItemIndex());
        MapsScrollView.CalibratePaddingForCurrentResolution(MapsSelectorScript.GetStartingItemIndex());

        // Only the character selector gets an explicit initial selection; the maps view is only
        // calibrated.
        CharactersSelectorScript.OnItemSelected(CharactersSelectorScript.GetStartingItemIndex());
    }
    
    protected override void OnDestroy()
    {
        base.OnDestroy();
        CharactersScrollView.OnItemSelectedByUser -= OnAnyItemSelected;
        MapsScrollView.OnItemSelectedByUser -= OnAnyItemSelected;
        CharactersScrollView.OnScrollStartDrag -= OnAnyItemDragStart;
        MapsScrollView.OnScrollStartDrag -= OnAnyItemDragStart;
    }

    private void OnAnyItemDragStart()
    {
        // While either view moves, the current pick is unsettled, so fighting is blocked.
        FightButton.interactable = false;
    }

    /// <summary>
    /// itemIndex is not used: both selectors' current items are checked whichever view fired.
    /// </summary>
    private void OnAnyItemSelected(int itemIndex)
    {
        if (CanFightButtonBeActivated())
        {
            FightButton.interactable = true;
        }
        else
        {
            FightButton.interactable = false;
        }
    }


    private bool CanFightButtonBeActivated()
    {
        // Example: if the map is available but the character is not, the second check returns
        // false and the button stays disabled.
        if (MapsSelectorScript.IsCurrentlySelectedItemFromScrollViewAvailable() == false)
        {
            return false;
        }

        if (CharactersSelectorScript.IsCurrentlySelectedItemFromScrollViewAvailable() == false)
        {
            return false;
        }

        return true;
    }


   /// <summary>
   /// Function handles all buttons actions
   /// </summary>
   /// <param name="actionType">Type of button action in invoking moment</param>
   /// <param name="buttonGO">GameObject for button that invoked</param>
    protected override void OnButtonAction(ButtonTriggerControl.ButtonActionType actionType, GameObject buttonGO)
    {
        base.OnButtonAction(actionType, buttonGO);

        if (actionType == ButtonTriggerControl.ButtonActionType.POINTER_DOWN)
        {
            return;
        }

        // Cases act on every action type except POINTER_DOWN. The Fight case reads both current
        // selections itself.
        switch (buttonGO.name)
        {
            case "FightButton":
                string mapUnlockableItemID = MapsSelectorScript.GetCurrentlySelectedItemFromScrollView();
                string p1CharacterUnlockableItemID = CharactersSelectorScript.GetCurrentlySelectedItemFromScrollView();
                // The analytics fight event and fight mode are set before KingOfTheHillSetup is
                // called.
                this.StartEventFight(p1CharacterUnlockableItemID, mapUnlockableItemID);
                Singleton.BIManager.CurrentFightMode = BIManager.STATE.SINGLE_KOTH;
                Singleton.GameManager.KingOfTheHillSetup(mapUnlockableItemID, p1CharacterUnlockableItemID);
                break;
            case "ReturnButton":
                Singleton.BIManager.LogEvent<BIManager.SINGLE_KOTH>(BIManager.SINGLE_KOTH.KOTH_BACK);
                Singleton.ScenesManager.ChangeScene(ScenesManager.ESceneType.SCENE_CHOOSE_GAME_MODE);
                break;

            default:
                DebugUtils.LogError("Button " + buttonGO.name + " is not added to list!");
                break;
        }
    }

    private void StartEventFight( string player1Character, string mapID )
    {
        // Builds the fight event with the player's character, an empty third argument and the map,
        // and stores it as BIManager's current fight event.
        BIManager.FightEvent fightEvent = new BIManager.FightEvent(BIManager.SINGLE_KOTH.KOTH_FIGHT.ToString(), player1Character, string.Empty, mapID);
        Singleton.BIManager.CurrentFightEvent = fightEvent;
        // Also starts a KOTH_FIGHT analytics event tagged with the character and the map name.
        Singleton.BIManager.StartEvent<BIManager.SINGLE_KOTH>(BIManager.SINGLE_KOTH.KOTH_FIGHT, "Player1", player1Character, "MapName", mapID);
    }
}
