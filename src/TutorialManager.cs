/*
 * Steers the first-run tutorial by listening for scene loads. When a scene begins, it reads the
 * profile's tutorial status; for a matching status and scene, it attaches the click blocker popup
 * to a named button or panel found with GameObject.Find and shows it. Entering the lottery after
 * the fight advances the status to IN_LOTTERY. HideTutorialHelpText and EndTutorial act only in
 * that status, and EndTutorial moves it to TUTORIAL_DONE.
 */
using UnityEngine;

public class TutorialManager : BaseSingletonObject
{
    protected override void InitInternal()
    {
        base.InitInternal();

        // Needs the ScenesManager to be reachable through Singleton when this initializes.
        Singleton.ScenesManager.OnSceneLoad += ScenesManager_OnSceneLoad;
    }

    private void ScenesManager_OnSceneLoad(ScenesManager.ESceneType scene, ScenesManager.LevelStatePhase phase)
    {
        if (scene == ScenesManager.ESceneType.SCENE_MAIN_MENU && phase == ScenesManager.LevelStatePhase.BEGIN)
        {
            // NOT_STARTED and AFTER_FIGHT are different values, so at most one of these two blocks
            // fires for a given load.
            if (Singleton.DataManager.ProfileManager.Viewer.GetTutorialStatus() == DataManager.ProfileDataManager.TutorialStatusEnum.NOT_STARTED)
            {
                // GameObject.Find matches by name among active objects only, so the target must be
                // active when the scene begins.
                Singleton.GuiManager.ClickBlocker.GetComponent<ClickBlocker>().AttachToGUIGameObject(GameObject.Find("PlayButton"));
                Singleton.GuiManager.ClickBlocker.ShowPopup();
            }


            if (Singleton.DataManager.ProfileManager.Viewer.GetTutorialStatus() == DataManager.ProfileDataManager.TutorialStatusEnum.AFTER_FIGHT)
            {
                Singleton.GuiManager.ClickBlocker.GetComponent<ClickBlocker>().AttachToGUIGameObject(GameObject.Find("LotteryButton"));
                Singleton.GuiManager.ClickBlocker.ShowPopup();
            }
        }

        if (scene == ScenesManager.ESceneType.SCENE_CHOOSE_GAME_MODE && phase == ScenesManager.LevelStatePhase.BEGIN)
        {
            if (Singleton.DataManager.ProfileManager.Viewer.GetTutorialStatus() == DataManager.ProfileDataManager.TutorialStatusEnum.NOT_STARTED)
            {
                Singleton.GuiManager.ClickBlocker.GetComponent<ClickBlocker>().AttachToGUIGameObject(GameObject.Find("TutorialSelectorClassicSelectButton"));
                Singleton.GuiManager.ClickBlocker.ShowPopup();
            }

        }

        if (scene == ScenesManager.ESceneType.SCENE_MATCH_PREPARE && phase == ScenesManager.LevelStatePhase.BEGIN)
        {
            if (Singleton.DataManager.ProfileManager.Viewer.GetTutorialStatus() == DataManager.ProfileDataManager.TutorialStatusEnum.NOT_STARTED)
            {
                Singleton.GuiManager.ClickBlocker.GetComponent<ClickBlocker>().AttachToGUIGameObject(GameObject.Find("FightButton"));
                Singleton.GuiManager.ClickBlocker.ShowPopup();
            }
        }

        if (scene == ScenesManager.ESceneType.SCENE_LOTTERY && phase == ScenesManager.LevelStatePhase.BEGIN)
        {
            if (Singleton.DataManager.ProfileManager.Viewer.GetTutorialStatus() == DataManager.ProfileDataManager.TutorialStatusEnum.AFTER_FIGHT)
            {
                // The status changes before the popup is shown, so reloading the lottery does not
                // repeat these hints.
                Singleton.DataManager.ProfileManager.Writer.SetTutorialStatus(DataManager.ProfileDataManager.TutorialStatusEnum.IN_LOTTERY);

                Singleton.GuiManager.ClickBlocker.GetComponent<ClickBlocker>().AttachToGUIGameObject(GameObject.Find("LotteryPanel"));
                Singleton.GuiManager.ClickBlocker.ShowPopup();
                Singleton.GuiManager.ShowSimpleMessageText("Swipe lottery left or right.", false, false);
                Singleton.GuiManager.ShowSimpleMessageText("Come back for daily free spin!", false, false);
            }
        }
    }

    public void HideTutorialHelpText()
    {
        // Does nothing outside IN_LOTTERY.
        if (Singleton.DataManager.ProfileManager.Viewer.GetTutorialStatus() == DataManager.ProfileDataManager.TutorialStatusEnum.IN_LOTTERY)
        {
            // AutoHide and HideOther with an empty text clear the help messages shown on entering the
            // lottery.
            Singleton.GuiManager.ShowSimpleMessageText("", true, true);
            Singleton.GuiManager.ClickBlocker.HidePopup();
        }
    }

    public void EndTutorial()
    {
        // Only the IN_LOTTERY status advances; any other status is left unchanged.
        if (Singleton.DataManager.ProfileManager.Viewer.GetTutorialStatus() == DataManager.ProfileDataManager.TutorialStatusEnum.IN_LOTTERY)
            Singleton.DataManager.ProfileManager.Writer.SetTutorialStatus(DataManager.ProfileDataManager.TutorialStatusEnum.TUTORIAL_DONE);
    }
}
