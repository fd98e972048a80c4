/*
 * Runs the pre-match screen, where two character scroll views and one map scroll view are filled
 * and the fight button is enabled only while all three current picks are available. Start fills
 * the selectors, subscribes to selection and drag events on each scroll view, and labels the
 * second slot by game mode. A one-shot scene-load callback then sizes each scroll view's padding
 * around its starting item and selects the starting characters. The fight button either sends a
 * profile that has not begun the tutorial to the tutorial scene, or records the fight for
 * analytics and calls MatchSetup with the three chosen IDs.
 */
using UnityEngine;
using UnityEngine.UI;

public class MatchPrepareInputController : BaseInputController
{
	/// <summary>
	/// Each selector fills and reads one scroll view; the field order matches the scroll view
	/// fields below.
	/// </summary>
	public ItemSelector CharactersSelectorScript;
	public ItemSelector Characters2SelectorScript;
	public ItemSelector MapsSelectorScript;
	public HorizontalScrollSnap CharactersScrollView;
	public HorizontalScrollSnap Characters2ScrollView;
	public HorizontalScrollSnap MapsScrollView;
	public Button FightButton;
	public Text Player2Label;

	protected override void Start()
	{
		base.Start();

		CharactersSelectorScript.PopulateScrollViewWithItems();
		Characters2SelectorScript.PopulateScrollViewWithItems();
		MapsSelectorScript.PopulateScrollViewWithItems();
		
		CharactersScrollView.OnItemSelectedByUser += OnAnyItemSelected;
		Characters2ScrollView.OnItemSelectedByUser += OnAnyItemSelected;
		MapsScrollView.OnItemSelectedByUser += OnAnyItemSelected;

		CharactersScrollView.OnScrollStartDrag += OnAnyItemDragStart;
		Characters2ScrollView.OnScrollStartDrag += OnAnyItemDragStart;
		MapsScrollView.OnScrollStartDrag += OnAnyItemDragStart;

		// OnSceneLoad removes itself, so this subscription serves only the first load event after
		// Start.
		Singleton.ScenesManager.OnSceneLoad += OnSceneLoad;

		// Only these two modes set the label; any other mode leaves the text set in the scene.
		if(Singleton.GameManager.currentGameMode == GameManager.GameMode.PLAYER_VS_AI)
		{
			Player2Label.text = "ENEMY";
		}
		else if(Singleton.GameManager.currentGameMode == GameManager.GameMode.PLAYER_VS_PLAYER)
		{
			Player2Label.text = "PLAYER 2";
		}
	}

	private void OnSceneLoad(ScenesManager.ESceneType scene, ScenesManager.LevelStatePhase phase)
	{
		Singleton.ScenesManager.OnSceneLoad -= OnSceneLoad;
		
		// Padding is calibrated here rather than in Start, once the scene has loaded, and is
		// centred on each selector's starting item.
		CharactersScrollView.CalibratePaddingForCurrentResolution(CharactersSelectorScript.GetStartingItemIndex());
		Characters2ScrollView.CalibratePaddingForCurrentResolution(Characters2SelectorScript.GetStartingItemIndex());
		MapsScrollView.CalibratePaddingForCurrentResolution(MapsSelectorScript.GetStartingItemIndex());
		
		// Only the two character selectors are told of their starting pick; the map view keeps
		// whatever it shows.
		CharactersSelectorScript.OnItemSelected(CharactersSelectorScript.GetStartingItemIndex());
		Characters2SelectorScript.OnItemSelected(Characters2SelectorScript.GetStartingItemIndex());
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		// These unsubscriptions mirror Start; the scene-load handler unsubscribes itself.
		CharactersScrollView.OnItemSelectedByUser -= OnAnyItemSelected;
		Characters2ScrollView.OnItemSelectedByUser -= OnAnyItemSelected;
		MapsScrollView.OnItemSelectedByUser -= OnAnyItemSelected;

		CharactersScrollView.OnScrollStartDrag -= OnAnyItemDragStart;
		Characters2ScrollView.OnScrollStartDrag -= OnAnyItemDragStart;
		MapsScrollView.OnScrollStartDrag -= OnAnyItemDragStart;
	}

	private void OnAnyItemDragStart()
	{
		// The button stays disabled until a scroll view reports a settled selection, which re-runs
		// the availability check.
		FightButton.interactable = false;
	}

	private void OnAnyItemSelected(int itemIndex)
	{
		if(CanFightButtonBeActivated())
		{
			FightButton.interactable = true;
		}
		else
		{
			FightButton.interactable = false;
		}
	}

	/// <summary>
	/// Checks map, then player 1, then player 2; the first unavailable pick returns false, so the
	/// button needs all three to be available.
	/// </summary>
	private bool CanFightButtonBeActivated()
	{
		if(!MapsSelectorScript.IsCurrentlySelectedItemFromScrollViewAvailable())
		{
			return false;
		}

		if(!CharactersSelectorScript.IsCurrentlySelectedItemFromScrollViewAvailable())
		{
			return false;
		}

		if(!Characters2SelectorScript.IsCurrentlySelectedItemFromScrollViewAvailable())
		{
			return false;
		}

		return true;
	}

	protected override void OnButtonAction(ButtonTriggerControl.ButtonActionType actionType, GameObject buttonGO)
	{
		base.OnButtonAction(actionType, buttonGO);

		// Pointer-down is ignored, so button actions run only on the other action types.
		if(actionType == ButtonTriggerControl.ButtonActionType.POINTER_DOWN)
		{
			// do nothing
			return;
		}

		// Buttons are matched by GameObject name, so a renamed button falls through to the error
		// log.
		switch(buttonGO.name)
		{
			case "FightButton":
				// A profile that has not started the tutorial is sent to the tutorial scene, and
				// the current picks are not used.
				if(Singleton.DataManager.ProfileManager.Viewer.GetTutorialStatus() == DataManager.ProfileDataManager.TutorialStatusEnum.NOT_STARTED)
				{
					Singleton.ScenesManager.ChangeScene(ScenesManager.ESceneType.SCENE_TUTORIAL);
				}
				else
				{
					string mapID = MapsSelectorScript.GetCurrentlySelectedItemFromScrollView();
					string characterID1 = CharactersSelectorScript.GetCurrentlySelectedItemFromScrollView();
					string characterID2 = Characters2SelectorScript.GetCurrentlySelectedItemFromScrollView();

					if(Singleton.GameManager.currentGameMode == GameManager.GameMode.PLAYER_VS_AI)
					{
						// Player versus AI: the fight event is stored and started before the fight
						// mode is set.
						StartEventFight(BIManager.SINGLE_QUICK.QUICK_FIGHT, characterID1, characterID2, mapID);
						Singleton.BIManager.CurrentFightMode = BIManager.STATE.SINGLE_QUICK;
					}

					if(Singleton.GameManager.currentGameMode == GameManager.GameMode.PLAYER_VS_PLAYER)
					{
						StartEventFight(BIManager.MENU_VERSUS.P2_FIGHT, characterID1, characterID2, mapID);

						// StartEventFight has already stored an event; this replaces it with one
						// built from the same values.
						BIManager.FightEvent fEvent = new BIManager.FightEvent(BIManager.MENU_VERSUS.P2_FIGHT.ToString(), characterID1, characterID2, mapID);
						Singleton.BIManager.CurrentFightEvent = fEvent;
						Singleton.BIManager.CurrentFightMode = BIManager.STATE.VERSUS_FIGHT;
					}
					
					// Runs for any game mode, including one that matched neither branch above and
					// logged nothing.
					Singleton.GameManager.MatchSetup(Singleton.GameManager.currentGameMode, mapID, characterID1, characterID2);
				}
				break;
			case "ReturnButton":
				// The back target depends on mode: versus returns to the main menu, against the AI
				// to the mode chooser, and any other mode to the main menu.
				if(Singleton.GameManager.currentGameMode == GameManager.GameMode.PLAYER_VS_PLAYER)
				{
					Singleton.BIManager.LogEvent(BIManager.MENU_VERSUS.P2_BACK);
					Singleton.ScenesManager.ChangeScene(ScenesManager.ESceneType.SCENE_MAIN_MENU);
				}
				else if(Singleton.GameManager.currentGameMode == GameManager.GameMode.PLAYER_VS_AI)
				{
					Singleton.BIManager.LogEvent(BIManager.SINGLE_QUICK.QUICK_BACK);
					Singleton.ScenesManager.ChangeScene(ScenesManager.ESceneType.SCENE_CHOOSE_GAME_MODE);
				}
				else
				{
					Singleton.ScenesManager.ChangeScene(ScenesManager.ESceneType.SCENE_MAIN_MENU);
				}
				break;
			default:
				DebugUtils.LogError("Button " + buttonGO.name + " is not added to list!");
				break;
		}
	}

	/// <summary>
	/// T is constrained to a struct so enum values such as QUICK_FIGHT can be passed; its ToString
	/// gives the event name. The event is stored on BIManager, then started with three name/value
	/// pairs for both characters and the map.
	/// </summary>
	void StartEventFight<T>(T gameModeEvent, string player1Character, string player2Character, string mapID) where T : struct
	{
		BIManager.FightEvent fEvent = new BIManager.FightEvent(gameModeEvent.ToString(), player1Character, player2Character, mapID);
		
		Singleton.BIManager.CurrentFightEvent = fEvent;
		
		Singleton.BIManager.StartEvent(gameModeEvent,
		                                         BIManager.EVENT_PARAMETERS.Player1.ToString(),     player1Character,
		                                         BIManager.EVENT_PARAMETERS.Player2.ToString(),     player2Character,
		                                         BIManager.EVENT_PARAMETERS.MapName.ToString(),     mapID
		                                         );
	}
}
