/*
 * Runs the mission-select screen: a scroll view of missions grouped into category tabs, with play
 * and skip buttons that follow the status of the centred mission. The first scene-load event after
 * Start checks which categories are unlocked and opens the tab holding the current objective's
 * mission. Dragging hides play and skip. Settling on a mission shows them by its status, and
 * clicking the centred item starts it unless it is locked. Skipping goes through a confirm popup
 * whose result marks the mission skipped, tries to unlock the next one, and rebuilds the active
 * tab.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionsInputController : BaseInputController
{
	/// <summary>
	/// MissionSelector supplies the IDs shown in MissionsScrollView; both are read through the
	/// selector's current selection.
	/// </summary>
	public MissionSelector MissionSelector;
	public HorizontalScrollSnap MissionsScrollView;

	public GameObject PlayMissionButton;
	public GameObject InactivePlayButton;
	public GameObject SkipMissionActiveButton;
	public GameObject SkipMissionInactiveButton;
	/// <summary>
	/// TabButtons and SelectedTabPanels are indexed in parallel by tab number; TabLockSprites and
	/// _bIsCategoryUnlocked follow the same tab index.
	/// </summary>
	public GameObject[] TabButtons;
	public Image[] TabLockSprites;
	public GameObject[] SelectedTabPanels;

	private int _activeTab;
	/// <summary>
	/// Index of the mission last selected in the scroll view; it is reset to 0 on a tab switch and
	/// used to calibrate padding.
	/// </summary>
	private int _activeMission;
	/// <summary>
	/// One entry per tab, rebuilt by CheckMissionCategoryUnlocks; entries the loop does not reach
	/// stay false.
	/// </summary>
	private bool[] _bIsCategoryUnlocked;
	
	protected override void Start()
	{
		base.Start();
		
		Singleton.ScenesManager.OnSceneLoad += OnSceneLoad;
		MissionsScrollView.OnScrollStartDrag += OnScrollStartDrag;
		MissionsScrollView.OnItemSelectedByUser += OnItemSelectedByUser;
		// Unlike the other events here, the scene-load subscription is removed by its own handler
		// rather than in OnDestroy.
		MissionsScrollView.OnSelectedItemClicked += OnSelectedItemClicked;
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		MissionsScrollView.OnItemSelectedByUser -= OnItemSelectedByUser;
		MissionsScrollView.OnScrollStartDrag -= OnScrollStartDrag;
		MissionsScrollView.OnSelectedItemClicked -= OnSelectedItemClicked;
	}
	
	private void OnSceneLoad(ScenesManager.ESceneType scene, ScenesManager.LevelStatePhase phase)
	{
		Singleton.ScenesManager.OnSceneLoad -= OnSceneLoad;
		
		// Unlocks must be checked before a tab opens, because the tab buttons read
		// _bIsCategoryUnlocked.
		CheckMissionCategoryUnlocks();
		int missionStartingTab = 0;
		if(Singleton.GameManager.CurrentObjective != null)
		{
			// Category numbers are 1-based, so subtracting 1 gives the tab index. A mission in
			// category 2 opens tab 1, and with no current objective tab 0 opens.
			missionStartingTab = (Singleton.DataManager.ConfigManager.Viewer.GetMissionCategoryNumberByMissionID(Singleton.GameManager.CurrentObjective.MissionID) - 1);
			if(missionStartingTab < 0)
			{
				// If the lookup gives a number below 1, the highest unlocked category number minus
				// 1 is used instead. That result must still be at least 0 for ActivateTab's array
				// indexing.
				missionStartingTab = Singleton.DataManager.ProfileManager.Viewer.GetHighestMussionCategoryNumberUnlocked() - 1;
			}
		}
		ActivateTab(missionStartingTab);
	}
	
	private void OnScrollStartDrag()
	{
		// During a drag, play is shown as inactive and both skip buttons are hidden, so nothing
		// can act on a mission while the view is moving.
		PlayMissionButton.SetActive(false);
		InactivePlayButton.SetActive(true);
		SkipMissionActiveButton.gameObject.SetActive(false);
		SkipMissionInactiveButton.gameObject.SetActive(false);
	}
	
	private void OnItemSelectedByUser(int itemIndex)
	{
		// Status is read from the selector's current item, not from itemIndex; itemIndex is only
		// stored as _activeMission.
		DataManager.ProfileDataManager.MissionStatusEnum missionStatus = Singleton.DataManager.ProfileManager.Viewer.GetMissionStatus(MissionSelector.GetCurrentlySelectedItemFromScrollView());
		_activeMission = itemIndex;
		// A status not listed here leaves the play buttons as they were.
		switch(missionStatus)
		{
			case DataManager.ProfileDataManager.MissionStatusEnum.UNLOCKED:
			case DataManager.ProfileDataManager.MissionStatusEnum.SKIPPED:
			case DataManager.ProfileDataManager.MissionStatusEnum.COMPLETED:
				PlayMissionButton.SetActive(true);
				InactivePlayButton.SetActive(false);
				break;
			case DataManager.ProfileDataManager.MissionStatusEnum.LOCKED:
				PlayMissionButton.SetActive(false);
				InactivePlayButton.SetActive(true);
				break;
		}
		// Only an unlocked mission can be skipped; the active skip button needs a rewarded video
		// ready, otherwise the inactive one shows.
		if(missionStatus == DataManager.ProfileDataManager.MissionStatusEnum.UNLOCKED)
		{
			if(Singleton.AdsManager.HasRewardedVideo)
			{
				SkipMissionActiveButton.SetActive(true);
				SkipMissionInactiveButton.SetActive(false);
			}
			else
			{
				SkipMissionActiveButton.SetActive(false);
				SkipMissionInactiveButton.SetActive(true);
			}
		}
		else
		{
			SkipMissionActiveButton.SetActive(false);
			SkipMissionInactiveButton.SetActive(false);
		}
	}
	
	private void OnSelectedItemClicked()
	{
		DataManager.ProfileDataManager.MissionStatusEnum missionStatus = Singleton.DataManager.ProfileManager.Viewer.GetMissionStatus(MissionSelector.GetCurrentlySelectedItemFromScrollView());
		// Clicking the centred item starts any mission that is not locked, without the analytics
		// logging done by ChooseMissionButton.
		if(missionStatus == DataManager.ProfileDataManager.MissionStatusEnum.LOCKED) return;
		
		Singleton.GameManager.MissionSetup(MissionSelector.GetCurrentlySelectedItemFromScrollView());
	}
	
	/// <summary>
	/// Precondition: tabNumber must be a valid index into both TabButtons and SelectedTabPanels.
	/// </summary>
	private void ActivateTab(int tabNumber)
	{
		_activeTab = tabNumber;
		for(int i=0; i<TabButtons.Length; ++i)
		{
			// Every tab button is shown and every panel hidden first; then the chosen tab swaps
			// its button for its selected panel.
			TabButtons[i].SetActive(true);
			SelectedTabPanels[i].SetActive(false);
		}
		TabButtons[tabNumber].SetActive(false);
		SelectedTabPanels[tabNumber].SetActive(true);
		// The list is refilled for the tab, then padding is calibrated around _activeMission, then
		// the view jumps to the index the selector returns.
		int selectedIndex = MissionSelector.PopulateScrollViewWithItemsAndReturnActiveMissionIndex(_activeTab);
		MissionsScrollView.CalibratePaddingForCurrentResolution(_activeMission);
		MissionsScrollView.GoToItemUnderIndex(selectedIndex);
	}
	
	private void CheckMissionCategoryUnlocks()
	{
		System.Collections.Generic.List<DataManager.ConfigDataManager.MissionCategory> categoryList = Singleton.DataManager.ConfigManager.Viewer.GetMissionCategoryList();
		_bIsCategoryUnlocked = new bool[TabButtons.Length];
		// Starts at 1 because entry i-1 is decided by comparing missions completed in category i-1
		// with category i's unlock count. For example, with three categories, i=1 and i=2 set
		// entries 0 and 1, and entry 2 keeps its default of false.
		for(int i=1; i<(categoryList.Count); ++i)
		{
			int count = Singleton.DataManager.ProfileManager.Viewer.GetCompletedMissionsCountFromCategory(categoryList[i - 1].missionCategoryName);
			if(count >= categoryList[i].missionCategoryUnlockCount)
			{
				TabLockSprites[i - 1].gameObject.SetActive(false);
				_bIsCategoryUnlocked[i - 1] = true;
				// The first mission of a newly reached category is written as unlocked and the
				// popup is shown once. Later checks find the category already unlocked and skip
				// this step.
				if(!Singleton.DataManager.ProfileManager.Viewer.IsMissionCategoryUnlocked(categoryList[i].missionCategoryName))
				{
					Singleton.DataManager.ProfileManager.Writer.SetMissionStatus(categoryList[i].missionsList[0].missionId, categoryList[i].missionCategoryName, DataManager.ProfileDataManager.MissionStatusEnum.UNLOCKED);
					Singleton.GuiManager.MissionCategoryUnlockPopup.GetComponent<MissionCategoryUnlockPopup>().ShowPopupForUnlockedMissionCategory();
				}
			}
			else
			{
				TabLockSprites[i - 1].gameObject.SetActive(true);
				_bIsCategoryUnlocked[i - 1] = false;
			}
		}
	}

	protected override void OnButtonAction(ButtonTriggerControl.ButtonActionType actionType, GameObject buttonGO)
	{
		base.OnButtonAction(actionType, buttonGO);
		
		if(actionType == ButtonTriggerControl.ButtonActionType.POINTER_DOWN)
		{
			// do nothing
			return;
		}
		
		switch(buttonGO.name)
		{
		case "ChooseMissionButton":
			string missionId = MissionSelector.GetCurrentlySelectedItemFromScrollView();
			Singleton.BIManager.LogEvent(BIManager.SINGLE_MISSIONS.MISSIONS_PLAY, BIManager.EVENT_PARAMETERS.Mission.ToString(), missionId);
			Singleton.BIManager.CurrentFightMode = BIManager.STATE.SINGLE_MISSIONS;
			Singleton.GameManager.MissionSetup(missionId);
			break;
		case "SkipMissionActiveButton":
			Singleton.BIManager.LogEvent(BIManager.SINGLE_MISSIONS.MISSIONS_SKIP);
			// Removing before adding keeps a single subscription however many times the button is
			// pressed.
			Singleton.GuiManager.SkipMissionConfirmPopup.GetComponent<SkipMissionConfirmPopup>().OnSkipMissionResult -= OnSkipMissionResult;
			Singleton.GuiManager.SkipMissionConfirmPopup.GetComponent<SkipMissionConfirmPopup>().OnSkipMissionResult += OnSkipMissionResult;
			Singleton.GuiManager.SkipMissionConfirmPopup.ShowPopup();
			break;
		case "SkipMissionInactiveButton":
			Singleton.BIManager.LogEvent(BIManager.SINGLE_MISSIONS.MISSIONS_SKIP_NO_AD);
			Singleton.GuiManager.InfoPopup.GetComponent<InfoPopup>().SetPopupContent("NO VIDEO ADS!", "TRY AGAIN LATER!", true);
			Singleton.GuiManager.InfoPopup.ShowPopup();
			break;
		case "ReturnButton":
			// The back event always reports campaign "2", whichever tab is open.
			Singleton.BIManager.LogEvent<BIManager.SINGLE_MISSIONS>(BIManager.SINGLE_MISSIONS.MISSIONS_BACK, BIManager.EVENT_PARAMETERS.CampaignName.ToString(), "2");
			Singleton.ScenesManager.ChangeScene(ScenesManager.ESceneType.SCENE_CHOOSE_GAME_MODE);
			break;
		case "Tab1Button":
			// Each tab press resets _activeMission, so a tab opened from here calibrates padding
			// around its first item.
			_activeMission = 0;
			if(_bIsCategoryUnlocked[0])
			{
				Singleton.BIManager.LogEvent<BIManager.SINGLE_MISSIONS>(BIManager.SINGLE_MISSIONS.MISSIONS_CAMPAIGN_CHOOSE, BIManager.EVENT_PARAMETERS.CampaignName.ToString(), "1");
				ActivateTab(0);
			}
			else
			{
				Singleton.BIManager.LogEvent<BIManager.SINGLE_MISSIONS>(BIManager.SINGLE_MISSIONS.MISSIONS_CAMPAIGN_LOCKED_INFO, BIManager.EVENT_PARAMETERS.CampaignName.ToString(), "1");
				Singleton.GuiManager.MissionCategoryUnlockPopup.GetComponent<MissionCategoryUnlockPopup>().ShowPopupForLockedMissionCategory(0);
			}
			break;
		case "Tab2Button":
			_activeMission = 0;
			if(_bIsCategoryUnlocked[1])
			{
				Singleton.BIManager.LogEvent<BIManager.SINGLE_MISSIONS>(BIManager.SINGLE_MISSIONS.MISSIONS_CAMPAIGN_CHOOSE, BIManager.EVENT_PARAMETERS.CampaignName.ToString(), "2");
				ActivateTab(1);
			}
			else
			{
				Singleton.BIManager.LogEvent<BIManager.SINGLE_MISSIONS>(BIManager.SINGLE_MISSIONS.MISSIONS_CAMPAIGN_LOCKED_INFO, BIManager.EVENT_PARAMETERS.CampaignName.ToString(), "2");
				Singleton.GuiManager.MissionCategoryUnlockPopup.GetComponent<MissionCategoryUnlockPopup>().ShowPopupForLockedMissionCategory(1);
			}
			break;
		case "Tab3Button":
			_activeMission = 0;
			if(_bIsCategoryUnlocked[2])
			{
				Singleton.BIManager.LogEvent<BIManager.SINGLE_MISSIONS>(BIManager.SINGLE_MISSIONS.MISSIONS_CAMPAIGN_CHOOSE, BIManager.EVENT_PARAMETERS.CampaignName.ToString(), "3");
				ActivateTab(2);
			}
			else
			{
				Singleton.BIManager.LogEvent<BIManager.SINGLE_MISSIONS>(BIManager.SINGLE_MISSIONS.MISSIONS_CAMPAIGN_LOCKED_INFO, BIManager.EVENT_PARAMETERS.CampaignName.ToString(), "3");
				Singleton.GuiManager.MissionCategoryUnlockPopup.GetComponent<MissionCategoryUnlockPopup>().ShowPopupForLockedMissionCategory(2);
			}
			break;
		default:
			DebugUtils.LogError("Button " + buttonGO.name + " is not added to list!");
			break;
		}
	}
	
	private void OnSkipMissionResult(bool result)
	{
		DebugUtils.Log("Skip mission result: " + result);
		// The handler unsubscribes itself, so each popup showing delivers at most one result here.
		Singleton.GuiManager.SkipMissionConfirmPopup.GetComponent<SkipMissionConfirmPopup>().OnSkipMissionResult -= OnSkipMissionResult;
		if(result)
		{
			string missionIDToBeSkipped = MissionSelector.GetCurrentlySelectedItemFromScrollView();
			string missionCategory = Singleton.DataManager.ConfigManager.Viewer.GetMissionCategoryByMissionID(missionIDToBeSkipped);
			Singleton.BIManager.LogEvent(BIManager.MISSION_SKIP.ADS_P1_MISSION_SKIPPED, BIManager.EVENT_PARAMETERS.Mission.ToString(), missionIDToBeSkipped);
			// The mission is marked skipped before TryToUnlockNextMission is called with the same
			// ID and category.
			Singleton.DataManager.ProfileManager.Writer.SetMissionStatus(missionIDToBeSkipped, missionCategory, DataManager.ProfileDataManager.MissionStatusEnum.SKIPPED);
			Singleton.GameManager.TryToUnlockNextMission(missionIDToBeSkipped, missionCategory);
			// Rebuilding the same tab refreshes the list so the skipped and newly unlocked
			// statuses show.
			ActivateTab(_activeTab);
		}
	}
}
