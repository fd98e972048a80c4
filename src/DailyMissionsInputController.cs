/*
 * Runs the daily missions screen: a snapping horizontal scroll view filled by MissionSelector,
 * plus a play button, an inactive play button and a come-back node with a countdown, shown one at
 * a time. Start subscribes to the scene load and to the scroll view's drag, selection and click
 * events. When this scene finishes loading, missions are refreshed, the list is repopulated and
 * the view jumps to the first unlocked mission. Dragging and selecting switch the three nodes by
 * mission status, clicking the selected item can start it, and Update polls for new missions while
 * the come-back node is visible.
 */
using static DataManager;
using UnityEngine;
using UnityEngine.UI;

public class DailyMissionsInputController : BaseInputController
{
    public DailyMissionSelector MissionSelector;
    public HorizontalScrollSnap MissionsScrollView;
    public GameObject PlayMissionButton;
    public GameObject InactivePlayButton;
    public GameObject ComeBackNode;
    public Text ComeBackTimerText;
    /// <summary>
    /// Index of the item the user last selected; it is only set while some mission is playable and
    /// is passed to padding calibration.
    /// </summary>
    private int _activeMission;
    private bool[] _bIsCategoryUnlocked;

    protected override void Start()
    {
        base.Start();
        // Removed inside OnSceneLoad once this scene reaches END, not in OnDestroy.
        Singleton.ScenesManager.OnSceneLoad += new ScenesManager.LevelStateCallback(this.OnSceneLoad);
        
        MissionsScrollView.OnScrollStartDrag += OnScrollStartDrag;
        MissionsScrollView.OnItemSelectedByUser += OnItemSelectedByUser;
        MissionsScrollView.OnSelectedItemClicked += OnSelectedItemClicked;
    }

    protected override void Update()
    {
        base.Update();

        // The polling below only runs while the come-back node is shown, and it runs every frame.
        if (ComeBackNode.activeSelf == true)
        {
            if (Singleton.DataManager.ProfileManager.Viewer.IsAnyDailyMissionToPlay() == true)
            {
                // When a mission becomes playable, the missions are refreshed and repopulated, and
                // the view scrolls to the active index returned by the selector.
                Singleton.DataManager.ProfileManager.RefreshDailyMissions();
                var activeMission = MissionSelector.PopulateScrollViewWithItemsAndReturnActiveMissionIndex();

                MissionsScrollView.CalibratePaddingForCurrentResolution(_activeMission);
                MissionsScrollView.GoToItemUnderIndex(activeMission);
            }
            else
            {
                // While nothing is playable, the countdown to the next daily refresh is formatted
                // and shown.
                ComeBackTimerText.text = Usefull.FormatTimeSpan(Singleton.DataManager.ProfileManager.Viewer.GetTimeToRefreshDailyMission());
            }
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        MissionsScrollView.OnItemSelectedByUser -= OnItemSelectedByUser;
        MissionsScrollView.OnScrollStartDrag -= OnScrollStartDrag;
        MissionsScrollView.OnSelectedItemClicked -= OnSelectedItemClicked;
    }

    /// <summary>
    /// Here we are refreshing screen with new missions (if new missions uppear)
    /// and we are focusing player on the first mission with active status
    /// </summary>
    /// <param name="scene"></param>
    /// <param name="phase"></param>
    private void OnSceneLoad(ScenesManager.ESceneType scene, ScenesManager.LevelStatePhase phase)
    {
        // Other scenes and phases are ignored, and the handler stays subscribed until this scene
        // reaches END.
        if (scene == ScenesManager.ESceneType.SCENE_DAILY_MISSIONS && phase == ScenesManager.LevelStatePhase.END)
        {
            Singleton.ScenesManager.OnSceneLoad -= new ScenesManager.LevelStateCallback(this.OnSceneLoad);

            // Refreshing before populating makes the scroll view list the current missions; the
            // populate call's returned index is ignored here in favour of the scan below.
            Singleton.DataManager.ProfileManager.RefreshDailyMissions();
            MissionSelector.PopulateScrollViewWithItemsAndReturnActiveMissionIndex();
            
            // Scans backwards so the lowest index with status UNLOCKED wins; if none match, the
            // view stays on item 0.
            int index = 0;
            var daily = Singleton.DataManager.ProfileManager.Viewer.GetDailyMissions();
            for (int i = daily.Count - 1; i >= 0; i--)
            {
                if (daily[i].missionStatus == (int)ProfileDataManager.MissionStatusEnum.UNLOCKED)
                {
                    index = i;
                }
            }

            // Padding is calibrated before the jump, so the item at the chosen index can be
            // positioned.
            MissionsScrollView.CalibratePaddingForCurrentResolution(_activeMission);
            MissionsScrollView.GoToItemUnderIndex(index);
        }
    }
   

    private void OnScrollStartDrag()
    {
        // A drag always hides the play button. If no mission is playable the come-back node is
        // shown instead, otherwise the inactive play button is shown until a selection settles.
        if (Singleton.DataManager.ProfileManager.Viewer.IsAnyDailyMissionToPlay() == false)
        {
            PlayMissionButton.SetActive(false);
            InactivePlayButton.SetActive(false);
            ComeBackNode.SetActive(true);
        }
        else
        {
            PlayMissionButton.SetActive(false);
            InactivePlayButton.SetActive(true);
            ComeBackNode.SetActive(false);
        }
    }

    private void OnItemSelectedByUser(int itemIndex)
    {
        // Returns early, leaving _activeMission unchanged when no mission is playable.
        if (Singleton.DataManager.ProfileManager.Viewer.IsAnyDailyMissionToPlay() == false)
        {
            PlayMissionButton.SetActive(false);
            InactivePlayButton.SetActive(false);
            ComeBackNode.SetActive(true);
            return;
        }

        // The status is read for the selector's currently selected mission key; itemIndex is only
        // stored.
        DataManager.ProfileDataManager.MissionStatusEnum missionStatus = Singleton.DataManager.ProfileManager.Viewer.GetDailyMissionStatus(MissionSelector.GetCurrentlySelectedItemFromScrollView());
        _activeMission = itemIndex;

        // Statuses other than UNLOCKED and COMPLETED leave the three nodes as they were, for
        // example still showing the inactive button set by a drag.
        switch (missionStatus)
        {
            case ProfileDataManager.MissionStatusEnum.UNLOCKED:
                PlayMissionButton.SetActive(true);
                InactivePlayButton.SetActive(false);
                ComeBackNode.SetActive(false);
                break;
            case ProfileDataManager.MissionStatusEnum.COMPLETED:
                PlayMissionButton.SetActive(false);
                InactivePlayButton.SetActive(true);
                ComeBackNode.SetActive(false);
                break;
        } 
    }

    private void OnSelectedItemClicked()
    {
        DataManager.ProfileDataManager.MissionStatusEnum missionStatus = Singleton.DataManager.ProfileManager.Viewer.GetDailyMissionStatus(MissionSelector.GetCurrentlySelectedItemFromScrollView());

        // Clicking the selected item starts it only when it is unlocked, using the same setup call
        // as ChooseMissionButton.
        if (missionStatus == ProfileDataManager.MissionStatusEnum.UNLOCKED)
        {
            Singleton.GameManager.DailyMissionSetup(MissionSelector.GetCurrentlySelectedItemFromScrollView());
        }
    }


    /// <summary>
    /// Function handles all buttons actions
    /// </summary>
    /// <param name="actionType"></param>
    /// <param name="buttonGO"></param>
    protected override void OnButtonAction(ButtonTriggerControl.ButtonActionType actionType, GameObject buttonGO)
    {
        base.OnButtonAction(actionType, buttonGO);

        if (actionType == ButtonTriggerControl.ButtonActionType.POINTER_DOWN)
        {
            return;
        }

        // These cases act on every action type except POINTER_DOWN, and ChooseMissionButton starts
        // the selected mission without checking its status.
        switch (buttonGO.name)
        {
            case "ChooseMissionButton":
                string selectedMissionKey = MissionSelector.GetCurrentlySelectedItemFromScrollView();
                Singleton.GameManager.DailyMissionSetup(selectedMissionKey);
                break;
            case "ReturnButton":
                Singleton.ScenesManager.ChangeScene(ScenesManager.ESceneType.SCENE_MAIN_MENU);
                break;

            default:
                DebugUtils.LogError("Button " + buttonGO.name + " is not added to list!");
                break;
        }
    }
}
