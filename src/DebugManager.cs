using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Debug switches used by the debug popup and the benchmark: god mode, the steering choice, the
/// particle counter, a run through every battle map, and the benchmark start.
/// </summary>
public class DebugManager : BaseSingletonObject
{
    /// <summary>
    /// Real seconds each map is shown, counted from the end of its load, during LoadAllBattleScenes.
    /// </summary>
    private const float BATTLE_SCENE_SHOW_TIME = 10f;

    private bool _bGodMode;
    private bool _bOldSteering;

    private readonly Queue<string> _battleScenesToLoad = new Queue<string>();
    private readonly Timer _battleSceneTimer = new Timer();
    private bool _bLoadingAllBattleScenes;

    public DebugParticleCounter DebugParticleCounter { get; private set; }

    public DebugManager()
    {
        DebugParticleCounter = new DebugParticleCounter();
    }

    protected override void InitInternal()
    {
        base.InitInternal();

        _bGodMode = false;
        _bOldSteering = false;
    }

    protected override void DeinitInternal()
    {
        StopLoadingAllBattleScenes();
        base.DeinitInternal();
    }

    public void SetGodMode(bool godMode)
    {
        _bGodMode = godMode;
    }

    /// <summary>
    /// God mode spares the fighter under manual control (see Character).
    /// </summary>
    public bool IsGodModeSet()
    {
        return _bGodMode;
    }

    /// <summary>
    /// False: human fighters get the new steering, CharacterInputControlNew.
    /// </summary>
    public bool IsOldSteeringActve()
    {
        return _bOldSteering;
    }

    public void StartBenchmark()
    {
        Singleton.BenchmarkManager.Start();
    }

    /// <summary>
    /// Plays an AI match on every "maps" id in turn, each for BATTLE_SCENE_SHOW_TIME after its load
    /// ends, then returns to the main menu. Reaching any other scene ends the run.
    /// </summary>
    public void LoadAllBattleScenes()
    {
        StopLoadingAllBattleScenes();

        List<DataManager.ConfigDataManager.CollectibleItem> maps = Singleton.DataManager.ConfigManager.Viewer.GetItemListFromCategoryByName("maps");
        if (maps == null || maps.Count == 0)
        {
            DebugUtils.LogWarning("LoadAllBattleScenes: no maps in config");
            return;
        }

        for (int i = 0; i < maps.Count; ++i)
        {
            _battleScenesToLoad.Enqueue(maps[i].collectibleId);
        }

        _bLoadingAllBattleScenes = true;
        Singleton.ScenesManager.OnSceneLoad += OnSceneLoad;
        _battleSceneTimer.OnTimeElapsed += LoadNextBattleScene;
        LoadNextBattleScene();
    }

    private void LoadNextBattleScene()
    {
        if (_battleScenesToLoad.Count == 0)
        {
            StopLoadingAllBattleScenes();
            DebugUtils.Log("LoadAllBattleScenes: done");
            Singleton.ScenesManager.ChangeScene(ScenesManager.ESceneType.SCENE_MAIN_MENU);
            return;
        }

        string mapId = _battleScenesToLoad.Dequeue();
        DebugUtils.Log("LoadAllBattleScenes: " + mapId);
        Singleton.GameManager.MatchSetup(GameManager.GameMode.AI_VS_AI, mapId);
    }

    private void OnSceneLoad(ScenesManager.ESceneType scene, ScenesManager.LevelStatePhase phase)
    {
        if (phase != ScenesManager.LevelStatePhase.END)
        {
            return;
        }

        if (scene == ScenesManager.ESceneType.SCENE_BATTLE)
        {
            _battleSceneTimer.Start(BATTLE_SCENE_SHOW_TIME);
        }
        else
        {
            StopLoadingAllBattleScenes();
        }
    }

    private void StopLoadingAllBattleScenes()
    {
        _battleScenesToLoad.Clear();
        if (!_bLoadingAllBattleScenes)
        {
            return;
        }

        _bLoadingAllBattleScenes = false;
        _battleSceneTimer.OnTimeElapsed -= LoadNextBattleScene;
        if (Singleton.ScenesManager != null)
        {
            Singleton.ScenesManager.OnSceneLoad -= OnSceneLoad;
        }
    }
}
