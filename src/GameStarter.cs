using UnityEngine;

/// <summary>
/// Sits beside Singleton in initScene: once every service is initialized it loads sharedScene
/// additively, and when that load has ended it opens the main menu (ScenesManager holds one
/// request at a time).
/// </summary>
public class GameStarter : MonoBehaviour
{
    private bool _bSharedSceneRequested = false;

    void Update()
    {
        if (_bSharedSceneRequested || Singleton.IsValid == false)
            return;

        _bSharedSceneRequested = true;
        Singleton.ScenesManager.OnSceneLoad += ScenesManager_OnSceneLoad;
        Singleton.ScenesManager.LoadSceneAdditively(ScenesManager.ESceneType.SCENE_SHARED);
    }

    private void ScenesManager_OnSceneLoad(ScenesManager.ESceneType scene, ScenesManager.LevelStatePhase phase)
    {
        if (phase == ScenesManager.LevelStatePhase.END)
        {
            Singleton.ScenesManager.OnSceneLoad -= ScenesManager_OnSceneLoad;
            Singleton.ScenesManager.ChangeScene(ScenesManager.ESceneType.SCENE_MAIN_MENU);
        }
    }
}
