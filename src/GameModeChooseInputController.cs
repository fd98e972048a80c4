/*
 * Routes button releases on the mode-choice menu to the missions, quick match against AI or king
 * of the hill scenes, or back to the main menu, logging an analytics event for each choice.
 */
using UnityEngine;

public class GameModeChooseInputController : BaseInputController
{
    /// <summary>
    /// Adds nothing beyond the base Start.
    /// </summary>
    protected override void Start()
    {
        base.Start();
    }
    
    /// <summary>
    /// HANDLE BUTTONS ACTION
    /// </summary>
    /// <param name="actionType"></param>
    /// <param name="buttonGO"></param>
    protected override void OnButtonAction(ButtonTriggerControl.ButtonActionType actionType, GameObject buttonGO)
    {
        base.OnButtonAction(actionType, buttonGO);

        // Press-down events are ignored. Named buttons act only on POINTER_UP, while the default
        // case logs an unknown name for any other action type.
        if (actionType == ButtonTriggerControl.ButtonActionType.POINTER_DOWN)
        {
            return;
        }

        switch (buttonGO.name)
        {
            case "MissionsSelectButton":
                //Go to Mission Choose
                if (actionType == ButtonTriggerControl.ButtonActionType.POINTER_UP)
                {
                    Singleton.BIManager.LogEvent<BIManager.MENU_SINGLE>(BIManager.MENU_SINGLE.P1_MISSIONS_CLICK);
                    // The mission mode is stored on GameManager before the scene change is
                    // requested.
                    Singleton.GameManager.currentGameMode = GameManager.GameMode.MISSION;
                    Singleton.ScenesManager.ChangeScene(ScenesManager.ESceneType.SCENE_MISSIONS);
                }
                break;
            case "ClassicSelectButton":
                if (actionType == ButtonTriggerControl.ButtonActionType.POINTER_UP)
                {
                    Singleton.BIManager.LogEvent<BIManager.MENU_SINGLE>(BIManager.MENU_SINGLE.P1_QUICK_CLICK);
                    // A quick match is recorded as player versus AI and goes to the match
                    // preparation scene.
                    Singleton.GameManager.currentGameMode = GameManager.GameMode.PLAYER_VS_AI;
                    Singleton.ScenesManager.ChangeScene(ScenesManager.ESceneType.SCENE_MATCH_PREPARE);
                }
                break;
            case "KOTHSelectButton":
                //Go to KOTH Choose
                if (actionType == ButtonTriggerControl.ButtonActionType.POINTER_UP)
                {
                    Singleton.BIManager.LogEvent<BIManager.MENU_SINGLE>(BIManager.MENU_SINGLE.P1_KOTH_CLICK);
                    // This path leaves currentGameMode as it was. The KOTH screen hands its
                    // choices to GameManager through KingOfTheHillSetup instead.
                    Singleton.ScenesManager.ChangeScene(ScenesManager.ESceneType.SCENE_KOTH);
                }
                break;
            case "ReturnButton":
                if (actionType == ButtonTriggerControl.ButtonActionType.POINTER_UP)
                {
                    Singleton.BIManager.LogEvent<BIManager.MENU_SINGLE>(BIManager.MENU_SINGLE.P1_BACK);
                    // Back returns straight to the main menu after logging its event.
                    Singleton.ScenesManager.ChangeScene(ScenesManager.ESceneType.SCENE_MAIN_MENU);
                }
                break;

            default:
                DebugUtils.LogError("Button " + buttonGO.name + " is not added to list!");
                break;
        }
    }
}
