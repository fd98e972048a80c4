/*
 * Keeps the in-battle objective HUD in step with the game. When a scene load reaches END, the
 * panel from uiObjects whose BattleUI matches the current objective type is activated and filled
 * with timer, faces and scores. Score-change events and a per-frame timer refresh keep it current
 * afterwards. Character spawn events record prefab ids for the two face slots;
 * ContextGuiEarlyRegister subscribes to them, and a scene close reaching END unsubscribes. All
 * updates write to the shared activeUiObject.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BattleContextUiController: BaseInputController {
    /// <summary>
    /// Null until the first END scene load finds a matching panel. If a later load finds no match,
    /// the previous panel stays here. RefreshFaces checks for null, so spawns before then only
    /// record ids.
    /// </summary>
    private BattleContextUiSingleInstanceController activeUiObject;
    public List<BattleContextUiSingleInstanceController> uiObjects = new List<BattleContextUiSingleInstanceController>();
    /// <summary>
    /// Set true after the first END scene load and never cleared in this class; it gates the
    /// per-frame timer refresh.
    /// </summary>
    private bool _bSceneLoaded = false;

    /// <summary>
    /// Face ids by slot: index 0 for player number 1 and index 1 for player number 2. Player and
    /// enemy spawns both write here.
    /// </summary>
    string[] faces = new string[2];

    // Use this for initialization
    protected override void Start() {
        base.Start();
        Singleton.ScenesManager.OnSceneLoad += new ScenesManager.LevelStateCallback(OnSceneLoad);
        Singleton.ScenesManager.OnSceneClose += new ScenesManager.LevelStateCallback(ScenesManager_OnSceneClose);
        Singleton.GameManager.OnGameObjectiveUpdateChange += OnScoreChange;
    }

    protected override void OnDestroy() {
        if (Singleton.IsValid) {
            Singleton.GameManager.OnGameObjectiveUpdateChange -= OnScoreChange;
            Singleton.ScenesManager.OnSceneLoad -= new ScenesManager.LevelStateCallback(OnSceneLoad);
            Singleton.ScenesManager.OnSceneClose -= new ScenesManager.LevelStateCallback(ScenesManager_OnSceneClose);
        }
    }
    /// <summary>
    /// Each call adds one subscription to the current objective's spawn events, and
    /// ScenesManager_OnSceneClose removes one. It must run before characters spawn for their faces
    /// to be captured.
    /// </summary>
    public void ContextGuiEarlyRegister() {
        Singleton.GameManager.CurrentObjective.OnPlayerCharaterSpawn += CurrentObjective_OnPlayerCharaterSpawn;
        Singleton.GameManager.CurrentObjective.OnEnemyCharaterSpawn += CurrentObjective_OnEnemyCharaterSpawn;
    }

    void OnSceneLoad(ScenesManager.ESceneType sceneType, ScenesManager.LevelStatePhase phase) {
        if (phase != ScenesManager.LevelStatePhase.END) {
            return;
        }
        InitData();
        _bSceneLoaded = true;
        if (activeUiObject != null) {
            // Hides any round-win banner left from the previous round.
            activeUiObject.HidePlayerWinPanel();
        }

    }


    void ScenesManager_OnSceneClose(ScenesManager.ESceneType scene, ScenesManager.LevelStatePhase phase) {
        if (phase != ScenesManager.LevelStatePhase.END) {
            return;
        }
        Singleton.GameManager.CurrentObjective.OnPlayerCharaterSpawn -= CurrentObjective_OnPlayerCharaterSpawn;
        Singleton.GameManager.CurrentObjective.OnEnemyCharaterSpawn -= CurrentObjective_OnEnemyCharaterSpawn;
    }

    private void CurrentObjective_OnEnemyCharaterSpawn(string layer, int playerNumber, string enemyPrefabId, bool isAdditionalSpawn) {
        // playerNumber is 1-based: 1 maps to index 0 and 2 to index 1; any other value is outside
        // the two-element array.
        faces[playerNumber - 1] = enemyPrefabId;
        RefreshFaces();
    }

    private void CurrentObjective_OnPlayerCharaterSpawn(int playerNumber, string playerCharacterPrefab) {
        Debug.Log(playerNumber + " " + playerCharacterPrefab);
        faces[playerNumber - 1] = playerCharacterPrefab;
        RefreshFaces();
    }

    private void RefreshFaces() {
        if (activeUiObject != null) {
            activeUiObject.SetFace(1, faces[0]);
            activeUiObject.SetFace(2, faces[1]);
        }
    }

    /// <summary>
    /// Time-limited missions get the timer variants of KING_OF_THE_HILL and win-a-game layouts.
    /// Objective types not listed map to NOT_SET.
    /// </summary>
    private BattleContextUiSingleInstanceController.TypeOfBattleUi ConvertGameObjectiveToUiType(GameManager.BaseObjectiveDescription.ObjectiveType objectiveType) {

        switch (objectiveType) {
            case GameManager.BaseObjectiveDescription.ObjectiveType.KING_OF_THE_HILL:

                if (Singleton.GameManager.CurrentObjective.IsMissionTimeLimited())
                    return BattleContextUiSingleInstanceController.TypeOfBattleUi.KILL_COUNTER_TIMER;
                else
                    return BattleContextUiSingleInstanceController.TypeOfBattleUi.KILL_COUNTER;

            case GameManager.BaseObjectiveDescription.ObjectiveType.SURVIVE_X_SECONDS:
                return BattleContextUiSingleInstanceController.TypeOfBattleUi.ONLY_TIMER;
  
            case GameManager.BaseObjectiveDescription.ObjectiveType.WIN_A_GAME:
            case GameManager.BaseObjectiveDescription.ObjectiveType.WIN_A_GAME_WITHOUT_DYING:

                if (Singleton.GameManager.CurrentObjective.IsMissionTimeLimited())
                    return BattleContextUiSingleInstanceController.TypeOfBattleUi.PLAYER_VS_PLAYER_TIMER;
                else
                    return BattleContextUiSingleInstanceController.TypeOfBattleUi.PLAYER_VS_PLAYER;
            
            case GameManager.BaseObjectiveDescription.ObjectiveType.KILL_X_ENEMIES:
            case GameManager.BaseObjectiveDescription.ObjectiveType.COLLECT_X_ITEMS:
                return BattleContextUiSingleInstanceController.TypeOfBattleUi.X_OF_Y;
           
            case GameManager.BaseObjectiveDescription.ObjectiveType.TUTORIAL:
                {
                    return BattleContextUiSingleInstanceController.TypeOfBattleUi.NONE;
                }
        }
        return BattleContextUiSingleInstanceController.TypeOfBattleUi.NOT_SET;

    }

    /// <summary>
    /// The panel is activated first, so SetTimer, RefreshFaces and UpdateUI write to the new panel
    /// rather than the previous one.
    /// </summary>
    private void InitData() {


        ActivateProperUI(ConvertGameObjectiveToUiType(Singleton.GameManager.CurrentObjective.CurrentObjective));
        activeUiObject.SetTimer(Singleton.GameManager.CurrentObjective.GetMissionDuration());
        RefreshFaces();
        UpdateUI();
    }

    /// <summary>
    /// Every entry with the matching type is activated and all others are deactivated; if several
    /// match, the last one becomes activeUiObject.
    /// </summary>
    private void ActivateProperUI(BattleContextUiSingleInstanceController.TypeOfBattleUi battleUi) {
        foreach (BattleContextUiSingleInstanceController ui in uiObjects) {
            if (ui.BattleUI == battleUi) {
                activeUiObject = ui;
                activeUiObject.gameObject.SetActive(true);
            } else {
                ui.gameObject.SetActive(false);
            }
        }
    }

    private void OnScoreChange(int player1Score, int player2Score, GameManager.BaseObjectiveDescription.ObjectiveResult roundResult) {
        UpdateUI(roundResult);
    }

    /// <summary>
    /// InitData uses the NO_RESULT_YET default, which shows no round-win banner. Score slots here
    /// are 0-based (0 and 1), unlike SetFace, which takes 1 and 2.
    /// </summary>
    private void UpdateUI(GameManager.BaseObjectiveDescription.ObjectiveResult roundResult = GameManager.BaseObjectiveDescription.ObjectiveResult.NO_RESULT_YET) {
        switch (Singleton.GameManager.CurrentObjective.CurrentObjective) {
            case GameManager.BaseObjectiveDescription.ObjectiveType.COLLECT_X_ITEMS:
                Debug.LogWarning("Not implemented GUI behaviour");
                break;
            case GameManager.BaseObjectiveDescription.ObjectiveType.KILL_X_ENEMIES: {
                    activeUiObject.SetObjectiveCounter(Singleton.GameManager.CurrentObjective.Player1Score, (Singleton.GameManager.CurrentObjective as GameManager.KillXEnemiesObjective).GetTargetKill());
                }
                break;
            case GameManager.BaseObjectiveDescription.ObjectiveType.WIN_A_GAME:
            case GameManager.BaseObjectiveDescription.ObjectiveType.WIN_A_GAME_WITHOUT_DYING: {
                    activeUiObject.SetPlayerScore(0, Singleton.GameManager.CurrentObjective.Player1Score);
                    activeUiObject.SetPlayerScore(1, Singleton.GameManager.CurrentObjective.Player2Score);
                    activeUiObject.OnPvPMatchRoundEnd(roundResult);
                }
                break;
            case GameManager.BaseObjectiveDescription.ObjectiveType.KING_OF_THE_HILL: {
                    activeUiObject.SetKillCounter(Singleton.GameManager.CurrentObjective.Player1Score);
                }
                break;
        }
    }

    // Update is called once per frame
    void Update() {

        // Once loaded, the timer is pushed every frame, in seconds left, for as long as the
        // objective's timer runs.
        if (_bSceneLoaded && Singleton.GameManager.CurrentObjective.IsTimerRunning()) {
            activeUiObject.SetTimer(Singleton.GameManager.CurrentObjective.GetMissionTimeToEndInSeconds());
        }

    }

    protected override void OnButtonAction(ButtonTriggerControl.ButtonActionType actionType, GameObject buttonGO) {
        base.OnButtonAction(actionType, buttonGO);
        // Buttons act only on release, matched by GameObject name.
        if (actionType == ButtonTriggerControl.ButtonActionType.POINTER_UP) {
            switch (buttonGO.name) {
                case "EveryPlayButton":
                    Singleton.EveryPlayManager.PlayLastRecording();
                    break;
            }
        }
    }
}
