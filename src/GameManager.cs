/*
 * Owns the current match or mission objective and moves play through scenes. A setup method builds
 * a BaseObjectiveDescription subclass, subscribes to its result event and usually requests a
 * battle scene with a random map from that objective. When the scene starts loading, the objective
 * spawns characters and the mission result handlers are attached. When loading ends, battle scenes
 * freeze time for a warm-up before the objective timer starts. Each result then goes through
 * OnObjectiveUpdate, then slow motion, then SlowMotionDone, which either reloads the battle for
 * another round or raises mission complete or failed. Those handlers update the profile and open
 * summary or reward popups. _currentObjective, the pause flag and the two timers are the state all
 * these steps share.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using static DataManager;

public partial class GameManager : BaseSingletonObject
{
    /// <summary>
    /// Raised from OnObjectiveUpdate with both current scores and the result that caused the call.
    /// </summary>
    public delegate void GameObjectiveUpdate(int Score1, int Score2, BaseObjectiveDescription.ObjectiveResult result);
    public delegate void MissionCompleteDelegate(string missionID);
    public delegate void MissionFailedDelegate(string missionID);

    public enum GameMode
    {
        PLAYER_VS_PLAYER,
        PLAYER_VS_AI,
        AI_VS_AI,
        MISSION,
        TUTORIAL
    }

    /// <summary>
    /// Each setup method sets this. Objectives read it in PrepareToNextRound, and
    /// MissionCompleteHandler uses it to choose which popup to open.
    /// </summary>
    public GameMode currentGameMode;

    #region BaseMatchResultsDescription

    /// <summary>
    /// Base for every objective. It holds the mission's config lists, both scores and an optional
    /// countdown. Subclasses report progress through CallObjectiveUpdate, CallEnemySpawn and
    /// CallSpawnPlayer, which raise the events GameManager and other listeners handle.
    /// </summary>
    public abstract class BaseObjectiveDescription
    {
        #region Enums
        public enum ObjectiveType
        {
            KILL_X_ENEMIES,
            SURVIVE_X_SECONDS,
            WIN_A_GAME,
            WIN_A_GAME_WITHOUT_DYING,
            COLLECT_X_ITEMS,
            KING_OF_THE_HILL,
            MAIN_MENU,
            TUTORIAL
        }

        public enum ObjectiveResult
        {
            NO_RESULT_YET,
            PLAYER_1_SCORE,         //P1 is good guy in PVP case
            PLAYER_2_SCORE,         //P2 is bad guy in PVP case
            DRAW,
            MISSION_LOST,
            MISSION_TIME_ELAPSED
        }

        /// <summary>
        /// Filled by casting the config's integer missionMod. MODS_COUNT is the number of named
        /// mods, not a mod itself.
        /// </summary>
        public enum ObjectiveMod
        {
            NONE,
            REVERSED_CONTROLS,
            DEADLY_TOUCH,
            SPEED_UP,
            SLOW_DOWN,
            SHIELD,
            MODS_COUNT,
        }

        public enum MissionObjectiveStatus
        {
            MISSION_DONE,
            MISSION_FAILED,
            MISSION_IN_PROGRESS
        }
        #endregion

        #region Fields

        /// <summary>
        /// Each event starts with an empty delegate, so raising it with no subscribers does not
        /// throw.
        /// </summary>
        public event ObjectiveUpdate OnObjectiveUpdate = delegate { };
        public event EnemyCharacterSpawnEvent OnEnemyCharaterSpawn = delegate { };
        public event PlayerCharacterSpawnEvent OnPlayerCharaterSpawn = delegate { };

        protected ObjectiveMod _currentMod;
        protected ObjectiveType _currentObjective = ObjectiveType.WIN_A_GAME;
        protected int _iPlayer1Score;
        protected int _iPlayer2Score;
        /// <summary>
        /// The mission time from config. A value above zero makes the mission timed and is the
        /// length handed to the objective timer.
        /// </summary>
        protected int _iRoundTime;
        /// <summary>
        /// These three lists stay null until LoadMissionDataFromConfigInternal fills them.
        /// </summary>
        protected string[] enemyPrefabIds;
        protected string[] playerPrefabIds;
        protected string[] mapsIds;
        /// <summary>
        /// Created only by StartTimer, and only for timed missions, so it stays null for untimed
        /// ones.
        /// </summary>
        protected ScalableTimer objectiveTimer;
        protected string _missionID;
        protected bool isMissionTimeLimited;
        protected bool _isDailyMission;
        protected int _iEnemyDifficulty;
        #endregion

        #region Getters
        public ObjectiveType CurrentObjective
        {
            get { return _currentObjective; }
        }

        public int Player1Score
        {
            get { return _iPlayer1Score; }
        }

        public int Player2Score
        {
            get { return _iPlayer2Score; }
        }

        public string MissionID
        {
            get { return _missionID; }
        }

        public int EnemyDifficulty
        {
            get { return _iEnemyDifficulty; }
        }
        #endregion

        public delegate void ObjectiveUpdate(ObjectiveResult result);
        public delegate void EnemyCharacterSpawnEvent(string layer, int playerNumber, string enemyPrefabId, bool isAdditionalSpawn);
        public delegate void PlayerCharacterSpawnEvent(int playerNumber, string playerCharacterPrefab);

        /// <summary>
        /// Detaches the time-out handler if a timer was ever created.
        /// </summary>
        ~BaseObjectiveDescription()
        {
            if (objectiveTimer != null)
            {
                objectiveTimer.OnScalableTimeElapsed -= ObjectiveTimeElapsed;
            }
        }

        #region Virtuals
        /// <summary>
        /// GameManager.RegisterPlayerDeath calls this with the defeated player's number.
        /// </summary>
        public abstract void TryToRegisterPlayerDefeat(int player);

        public abstract MissionObjectiveStatus CheckObjectiveStatus();

        public virtual void PrepareToNextRound() { }

        /// <summary>
        /// Called when a battle, menu or tutorial scene begins closing, and by the mission setup
        /// methods before they replace this objective.
        /// </summary>
        public virtual void PrepareToSceneChange() { }

        /// <summary>
        /// The handler comes off before Stop. MISSION_TIME_ELAPSED is not MISSION_LOST, so
        /// CallObjectiveUpdate leaves the timer alone and only raises the event.
        /// </summary>
        protected virtual void ObjectiveTimeElapsed()
        {
            objectiveTimer.OnScalableTimeElapsed -= ObjectiveTimeElapsed;
           
            objectiveTimer.Stop();
            CallObjectiveUpdate(ObjectiveResult.MISSION_TIME_ELAPSED);
        }

        public virtual void LateUpdate() { }

        /// <summary>
        /// Each of the three lists is chosen in the same order: explicit ids in the description,
        /// else the player's unlocked collection when useUserItemsCollection is set, else the full
        /// config category. For example, an empty enemy idsList with useUserItemsCollection false
        /// yields every configured character.
        /// </summary>
        protected virtual void LoadMissionDataFromConfigInternal(ConfigDataManager.MissionDescription missionDesc, bool isDailyMission = false)
        {
            _isDailyMission = isDailyMission;
            _missionID = missionDesc.missionId;
            _iRoundTime = missionDesc.missionTime;
            // A missionTime of 0 or less leaves isMissionTimeLimited false, so StartTimer creates
            // no timer.
            if (_iRoundTime > 0)
            {
                isMissionTimeLimited = true;
            }
            _iEnemyDifficulty = missionDesc.enemyDifficulty;

            //Enemy Char ID's
            if (missionDesc.enemyCharacters.idsList != null && missionDesc.enemyCharacters.idsList.Count > 0)
            {
                CopyListToArray(out enemyPrefabIds, missionDesc.enemyCharacters.idsList);
            }
            else
            {
                if (missionDesc.enemyCharacters.useUserItemsCollection)
                {
                    CopyListToArray(out enemyPrefabIds, Singleton.DataManager.ProfileManager.Viewer.GetPlayerCollectionFromCategory("characters").UnlockList);
                }
                else
                {
                    CopyListToArray(out enemyPrefabIds, Singleton.DataManager.ConfigManager.Viewer.GetItemListFromCategoryByName("characters"));
                }
            }

            //Player Char ID's
            if (missionDesc.playerCharacters.idsList != null && missionDesc.playerCharacters.idsList.Count > 0)
            {
                CopyListToArray(out playerPrefabIds, missionDesc.playerCharacters.idsList);
            }
            else
            {
                if (missionDesc.playerCharacters.useUserItemsCollection)
                {
                    CopyListToArray(out playerPrefabIds, Singleton.DataManager.ProfileManager.Viewer.GetPlayerCollectionFromCategory("characters").UnlockList);
                }
                else
                {
                    CopyListToArray(out playerPrefabIds, Singleton.DataManager.ConfigManager.Viewer.GetItemListFromCategoryByName("characters"));
                }
            }

            //Map data       
            if (missionDesc.availableLevels.idsList != null && missionDesc.availableLevels.idsList.Count > 0)
            {
                CopyListToArray(out mapsIds, missionDesc.availableLevels.idsList);
            }
            else
            {
                if (missionDesc.availableLevels.useUserItemsCollection)
                {
                    CopyListToArray(out mapsIds, Singleton.DataManager.ProfileManager.Viewer.GetPlayerCollectionFromCategory("maps").UnlockList);
                }
                else
                {
                    CopyListToArray(out mapsIds, Singleton.DataManager.ConfigManager.Viewer.GetItemListFromCategoryByName("maps"));
                }
            }

            // The integer is cast without a range check. A value outside the enum reads as no mod
            // in IsAnyCharacterMod.
            _currentMod = (ObjectiveMod)missionDesc.missionMod;
        }
        #endregion

        #region Copy Mission Lists

        /// <summary>
        /// All three overloads copy only the id string from each entry and keep the source order.
        /// Each expects a non-null list, since Count is read first.
        /// </summary>
        protected void CopyListToArray(out string[] destArray, List<ConfigDataManager.MissionUnlockId> sourceList)
        {
            destArray = new string[sourceList.Count];
            for (int i = 0; i < sourceList.Count; i++)
            {
                destArray[i] = sourceList[i].UnlockId;
            }
        }

        protected void CopyListToArray(out string[] destArray, List<ConfigDataManager.CollectibleItem> sourceList)
        {
            destArray = new string[sourceList.Count];
            for (int i = 0; i < sourceList.Count; i++)
            {
                destArray[i] = sourceList[i].collectibleId;
            }
        }

        protected void CopyListToArray(out string[] destArray, List<ProfileDataManager.UnlockDataEntry> playerUnlockList)
        {
            destArray = new string[playerUnlockList.Count];
            for (int i = 0; i < playerUnlockList.Count; i++)
            {
                destArray[i] = playerUnlockList[i].UID;
            }
        }

        #endregion

        #region Generic Getters and Setters
        protected string PickRandomCollectibleIdFromList(string[] sourceArray)
        {
            int iRandomValue = MathUtils.Random.Range(0, sourceArray.Length - 1);
            return sourceArray[iRandomValue];
        }

        /// <summary>
        /// A new random pick is made on each call. Setup methods, SlowMotionDone and RestartGame
        /// all call it when loading a battle, so each round can land on a different map.
        /// </summary>
        public string GetMapIDToLoad()
        {
            return PickRandomCollectibleIdFromList(mapsIds);
        }

        /// <summary>
        /// A lost timed mission stops its countdown here, so the timer cannot later raise
        /// MISSION_TIME_ELAPSED for a mission that is already decided.
        /// </summary>
        protected void CallObjectiveUpdate(ObjectiveResult result)
        {
            if (IsMissionTimeLimited() && result == ObjectiveResult.MISSION_LOST)
            {
                //Stop the timer - player lost
                objectiveTimer.OnScalableTimeElapsed -= ObjectiveTimeElapsed;
                objectiveTimer.Terminate();
            }
            OnObjectiveUpdate(result);
        }

        protected void CallEnemySpawn(string layer, int playerNumber, string enemyPrefabId, bool isAdditionalSpawn)
        {
            OnEnemyCharaterSpawn(layer, playerNumber, enemyPrefabId, isAdditionalSpawn);
        }

        protected void CallSpawnPlayer(int playerNumber, string playerPrefabId)
        {
            OnPlayerCharaterSpawn(playerNumber, playerPrefabId);
        }

        public bool IsMissionTimeLimited()
        {
            return isMissionTimeLimited;
        }

        /// <summary>
        /// Returns false for untimed missions, which never create a timer.
        /// </summary>
        public bool IsTimerRunning()
        {
            if(objectiveTimer != null && objectiveTimer.IsTimerRunning)
            {
                return true;
            }
            return false;
        }

        public bool IsDailyMission()
        {
            return _isDailyMission;
        }

        /// <summary>
        /// Returns 0 when there is no timer or it is not running.
        /// </summary>
        public virtual float GetMissionTimeToEndInSeconds()
        {
            if (objectiveTimer != null && objectiveTimer.IsTimerRunning)
            {
                return objectiveTimer.GetTimeToEnd();
            }
            else
            {
                Debug.Log("return zero*");
                return 0.0f;
            }
        }

        /// <summary>
        /// Unlike the remaining-time getter, this reads from a timer even when it is not running,
        /// as long as one was created. MissionCompleteHandler uses it for the King of the Hill
        /// record.
        /// </summary>
        public virtual float GetPassedTimeInRound()
        {
            if(objectiveTimer != null)
            {
                return objectiveTimer.GetTimePassed();
            }
            else
            {
                Debug.Log("return zero");
                return 0.0f;
            }
        }

        public float GetMissionDuration()
        {
            return _iRoundTime;
        }

        /// <summary>
        /// Untimed missions (round time 0) never create a timer. Any earlier timer is detached and
        /// terminated before this method re-subscribes, so one handler follows each Start.
        /// </summary>
        public virtual void StartTimer()
        {
            if(_iRoundTime > 0)
            {
                if (objectiveTimer == null)
                {
                    objectiveTimer = new ScalableTimer();
                }
                else
                {
                    objectiveTimer.OnScalableTimeElapsed -= ObjectiveTimeElapsed;
                    objectiveTimer.Terminate();
                }

                objectiveTimer.OnScalableTimeElapsed += ObjectiveTimeElapsed;
                objectiveTimer.Start(_iRoundTime);
            }
        }

        /// <summary>
        /// Keeps the timer object, so a later StartTimer reuses it after detaching again.
        /// </summary>
        public virtual void StopTimer()
        {
            if (objectiveTimer != null)
            {
                objectiveTimer.OnScalableTimeElapsed -= ObjectiveTimeElapsed;
                objectiveTimer.Terminate();
            }
        }

        /// <summary>
        /// Only the timer and the two scores are reset. The config lists, mod and mission id stay
        /// as loaded.
        /// </summary>
        public virtual void RestartObjective()
        {
            StopTimer();
            _iPlayer1Score = 0;
            _iPlayer2Score = 0;
        }


        /// <summary>
        /// The first player id counts as the hero. An empty string means no list was loaded or the
        /// list is empty.
        /// </summary>
        public virtual string GetPlayerHeroPrefabId()
        {
            if (playerPrefabIds != null && playerPrefabIds.Length > 0)
            {
                return playerPrefabIds[0];
            }
            return string.Empty;
        }

        /// <summary>
        /// True only for the five mods that map to a booster. NONE, MODS_COUNT and any uncast value
        /// give false.
        /// </summary>
        public bool IsAnyCharacterMod()
        {
            switch (_currentMod)
            {
                case ObjectiveMod.DEADLY_TOUCH:
                case ObjectiveMod.REVERSED_CONTROLS:
                case ObjectiveMod.SHIELD:
                case ObjectiveMod.SLOW_DOWN:
                case ObjectiveMod.SPEED_UP:
                    {
                        return true;
                    }
                default:
                    {
                        return false;
                    }
            }
        }

        /// <summary>
        /// NONE and MODS_COUNT fall through to DEADLY_TOUCH, so only IsAnyCharacterMod tells a real
        /// mod apart from that fallback.
        /// </summary>
        public ItemManager.Booster GetCharacterMod()
        {
            switch (_currentMod)
            {
                case ObjectiveMod.DEADLY_TOUCH: { return ItemManager.Booster.DEADLY_TOUCH; }
                case ObjectiveMod.REVERSED_CONTROLS: { return ItemManager.Booster.INVERT_STEER; }
                case ObjectiveMod.SHIELD: { return ItemManager.Booster.SHIELD; }
                case ObjectiveMod.SLOW_DOWN: { return ItemManager.Booster.SLOW_DOWN; }
                case ObjectiveMod.SPEED_UP: { return ItemManager.Booster.SPEED_UP; }
            }
            return ItemManager.Booster.DEADLY_TOUCH;
        }

        #endregion
    }
    #endregion


    /// <summary>
    /// Length of the frozen warm-up started when a battle scene finishes loading.
    /// </summary>
    public const float WARMUP_TIME = 1.5f;

    public event GameObjectiveUpdate OnGameObjectiveUpdateChange = delegate { };
    public event MissionCompleteDelegate OnMissionComplete = delegate { };
    public event MissionFailedDelegate OnMissionFailed = delegate { };

    /// <summary>
    /// Looked up by object name each time a scene begins loading, and cleared on deinit.
    /// </summary>
    public BattleInspector battleInspector;

    /// <summary>
    /// Replaced by every setup method. OnSceneLoad, RegisterPlayerDeath, SlowMotionDone and
    /// RestartGame use it without a null check, so a setup must run before those are reached.
    /// </summary>
    private BaseObjectiveDescription _currentObjective;
    private const float SLOW_MOTION_TIME = 3;
    /// <summary>
    /// Delay passed to Destroy for removed characters, so a body stays two seconds before it is
    /// destroyed.
    /// </summary>
    private const float ENEMY_AI_DESTROY_TIME = 2;

    /// <summary>
    /// PauseGame pauses this timer instead of the time machine while the warm-up is running.
    /// </summary>
    public Timer RoundWarmUpTimer = new Timer();
    private Timer _slowmotionCountdown = new Timer();
    /// <summary>
    /// Exposed through IsPausePossible. Each battle's load END sets it back to true, and
    /// OnObjectiveUpdate recomputes it after every result.
    /// </summary>
    private bool _bCanPauseBeActivated = true;

    public IEnumerator everyplayCoroutine;

    public BaseObjectiveDescription CurrentObjective { get { return _currentObjective; } }

    ~GameManager()
    { }

    #region Setup/Initialization

    /// <summary>
    /// Only scene and Everyplay events are subscribed here. The mission result handlers are added
    /// on each scene load BEGIN instead.
    /// </summary>
    protected override void InitInternal()
    {
        base.InitInternal();

        Singleton.ScenesManager.OnSceneLoad += OnSceneLoad;
        Singleton.ScenesManager.OnSceneClose += OnSceneClose;

        Everyplay.WasClosed += OnCloseEveryplay;
    }

    /// <summary>
    /// Unsubscribing from the scene manager goes through Singleton, so it runs only while Singleton
    /// is valid. The objective's handler is removed either way.
    /// </summary>
    protected override void DeinitInternal()
    {
        if (Singleton.IsValid)
        {
            Singleton.ScenesManager.OnSceneLoad -= OnSceneLoad;
            Singleton.ScenesManager.OnSceneClose -= OnSceneClose;

            OnMissionComplete -= MissionCompleteHandler;
            OnMissionFailed -= MissionFailedHandler;


            Everyplay.WasClosed -= OnCloseEveryplay;
        }
        
        if (_currentObjective != null)
        {
            _currentObjective.OnObjectiveUpdate -= OnObjectiveUpdate;
            _currentObjective = null;
        }
        battleInspector = null;

        base.DeinitInternal();
    }
    #endregion

    /// <summary>
    /// Spawn timers stop when a battle, menu or tutorial scene begins closing. The result handlers come off
    /// too, so a late result cannot open a popup in the next scene.
    /// </summary>
    private void OnSceneClose(ScenesManager.ESceneType scene, ScenesManager.LevelStatePhase phase)
    {
        if (scene == ScenesManager.ESceneType.SCENE_BATTLE || scene == ScenesManager.ESceneType.SCENE_MAIN_MENU || scene == ScenesManager.ESceneType.SCENE_TUTORIAL)
        {
            if (phase == ScenesManager.LevelStatePhase.BEGIN)
            {
                if (_currentObjective != null)
                {
                    _currentObjective.PrepareToSceneChange();
                }

                OnMissionComplete -= MissionCompleteHandler;
                OnMissionFailed -= MissionFailedHandler;
            }
        }
    }

    /// <summary>
    /// BEGIN spawns characters and attaches the result handlers, and END starts the warm-up in
    /// battle scenes only.
    /// </summary>
    private void OnSceneLoad(ScenesManager.ESceneType sceneType, ScenesManager.LevelStatePhase phase)
    {
        if (sceneType == ScenesManager.ESceneType.SCENE_BATTLE || sceneType == ScenesManager.ESceneType.SCENE_MAIN_MENU
            || sceneType == ScenesManager.ESceneType.SCENE_TUTORIAL)
        {
            if (phase == ScenesManager.LevelStatePhase.BEGIN)
            {
                // The inspector is found by object name. Without it the method returns before
                // spawning and before attaching the mission handlers, so nothing is spawned in
                // that scene.
                GameObject battleInspectorInSceneGameObject = GameObject.Find("BattleInspector");
                if (battleInspectorInSceneGameObject == null)
                {
                    Debug.LogWarning("Can't find battle inspector on game scene");
                    return;
                }
                battleInspector = battleInspectorInSceneGameObject.GetComponent<BattleInspector>();


                BattleContextUiController bcUiInSceneGameObject = UnityEngine.Object.FindObjectOfType<BattleContextUiController>();
                if (bcUiInSceneGameObject != null)
                {
                    bcUiInSceneGameObject.ContextGuiEarlyRegister();
                }

                // The objective spawns its characters here through its spawn events.
                _currentObjective.PrepareToNextRound();

                // These are added on every load BEGIN. OnSceneClose and the handlers themselves
                // remove them, which keeps one of each per scene.
                OnMissionComplete += MissionCompleteHandler;
                OnMissionFailed += MissionFailedHandler;
            }
            else if (phase == ScenesManager.LevelStatePhase.END)
            {
                // The active scene type is read from the scenes manager here, not from the
                // sceneType argument.
                if (Singleton.ScenesManager.GetSceneType() != ScenesManager.ESceneType.SCENE_MAIN_MENU 
                    && Singleton.ScenesManager.GetSceneType() != ScenesManager.ESceneType.SCENE_TUTORIAL)
                {
                    // Time stays stopped through the warm-up. OnWarmUpTimeElapsed restores it.
                    Singleton.TimeMachine.StopTime();

                    // Added on every battle END. It is removed when it fires or by RestartGame.
                    RoundWarmUpTimer.OnTimeElapsed += OnWarmUpTimeElapsed;
                    RoundWarmUpTimer.Start(WARMUP_TIME);

                    _bCanPauseBeActivated = true;
                }
            }
        }
    }

    /// <summary>
    /// During an active, unpaused warm-up only the warm-up timer is paused, since game time is
    /// already stopped. Unpausing mirrors this: a paused, running warm-up is resumed, and otherwise
    /// the time machine unpauses.
    /// </summary>
    public void PauseGame(bool bPause)
    {
        if (bPause)
        {
            if (RoundWarmUpTimer != null && !RoundWarmUpTimer.IsTimerPaused && RoundWarmUpTimer.IsTimerRunning)
            {
                RoundWarmUpTimer.Pause();
            }
            else
            {
                Singleton.TimeMachine.PauseGame();
            }
        }
        else
        {
            if (RoundWarmUpTimer != null && RoundWarmUpTimer.IsTimerPaused && RoundWarmUpTimer.IsTimerRunning)
            {
                RoundWarmUpTimer.Resume();
            }
            else
            {
                Singleton.TimeMachine.UnpauseGame();
            }

        }
    }

    #region Setup the Game Scene and Mode

    /// <summary>
    /// The handler comes off first. Then normal time returns, the objective countdown starts, which
    /// does nothing for untimed missions, and recording begins.
    /// </summary>
    private void OnWarmUpTimeElapsed()
    {
        RoundWarmUpTimer.OnTimeElapsed -= OnWarmUpTimeElapsed;

        Singleton.TimeMachine.SetNormalTimeScale();

        _currentObjective.StartTimer();

        Singleton.EveryPlayManager.StartRecording();
    }

    public void LateUpdate()
    {
        if(_currentObjective != null)
        { 
            _currentObjective.LateUpdate();
        }
    }

    /// <summary>
    /// The old objective loses its handler and gets PrepareToSceneChange before the lookup. If the
    /// id is unknown, the method returns with the mode already set to MISSION and the detached old
    /// objective still current.
    /// </summary>
    public void MissionSetup(string missionID)
    {
        if (_currentObjective != null)
        {
            _currentObjective.OnObjectiveUpdate -= OnObjectiveUpdate;
            _currentObjective.PrepareToSceneChange();
        }

        currentGameMode = GameMode.MISSION;
        ConfigDataManager.MissionDescription tempMissionDescription = Singleton.DataManager.ConfigManager.Viewer.GetMissionDescriptionByID(missionID);
        if(tempMissionDescription == null)
        {
            return;
        }

        // Unrecognized type strings map to WIN_A_GAME, so they get a KillMatchObjective.
        BaseObjectiveDescription.ObjectiveType objectiveType = GetObjectiveTypeFromMissionTypeString(tempMissionDescription.missionType);
        switch (objectiveType)
        {
            case BaseObjectiveDescription.ObjectiveType.WIN_A_GAME:
            case BaseObjectiveDescription.ObjectiveType.WIN_A_GAME_WITHOUT_DYING:
                {
                    _currentObjective = new KillMatchObjective(tempMissionDescription);
                    break;
                }
            case BaseObjectiveDescription.ObjectiveType.KILL_X_ENEMIES:
                {
                    _currentObjective = new KillXEnemiesObjective(tempMissionDescription);
                    break;
                }
            case BaseObjectiveDescription.ObjectiveType.SURVIVE_X_SECONDS:
                {
                    _currentObjective = new SurviveObjective(tempMissionDescription);
                    break;
                }

            // MAIN_MENU and COLLECT_X_ITEMS return before any subscription, so the previous
            // objective is not reused. No mission type string gives TUTORIAL.
            case BaseObjectiveDescription.ObjectiveType.MAIN_MENU:
                {
                    Debug.LogError("To load main menu mission use MainMenuSetup instead");
                    return;
                }
            case BaseObjectiveDescription.ObjectiveType.COLLECT_X_ITEMS:
                {
                    Debug.LogError("No objective plays a collect items mission");
                    return;
                }
        }

        _currentObjective.OnObjectiveUpdate += OnObjectiveUpdate;


        // The objective is subscribed before the scene change so no result from the new battle is
        // missed.
        Singleton.ScenesManager.ChangeScene(ScenesManager.ESceneType.SCENE_BATTLE, _currentObjective.GetMapIDToLoad());
    }

    /// <summary>
    /// Same flow as MissionSetup, except the description comes from the profile's daily missions
    /// and each objective is built with the daily flag. IsDailyMission later uses that flag to
    /// choose the daily reward popup and the daily status write.
    /// </summary>
    public void DailyMissionSetup(string missionID)
    {
        if (_currentObjective != null)
        {
            _currentObjective.OnObjectiveUpdate -= OnObjectiveUpdate;
            _currentObjective.PrepareToSceneChange();
        }

        currentGameMode = GameMode.MISSION;
        ConfigDataManager.MissionDescription tempMissionDescription = Singleton.DataManager.ProfileManager.Viewer.GetDailyMissionDescriptionByID(missionID);
        if (tempMissionDescription == null)
        {
            return;
        }

        BaseObjectiveDescription.ObjectiveType objectiveType = GetObjectiveTypeFromMissionTypeString(tempMissionDescription.missionType);
        switch (objectiveType)
        {
            case BaseObjectiveDescription.ObjectiveType.WIN_A_GAME:
            case BaseObjectiveDescription.ObjectiveType.WIN_A_GAME_WITHOUT_DYING:
                {
                    _currentObjective = new KillMatchObjective(tempMissionDescription, true);
                    break;
                }
            case BaseObjectiveDescription.ObjectiveType.KILL_X_ENEMIES:
                {
                    _currentObjective = new KillXEnemiesObjective(tempMissionDescription, true);
                    break;
                }
            case BaseObjectiveDescription.ObjectiveType.SURVIVE_X_SECONDS:
                {
                    _currentObjective = new SurviveObjective(tempMissionDescription, true);
                    break;
                }

            case BaseObjectiveDescription.ObjectiveType.MAIN_MENU:
                {
                    Debug.LogError("To load main menu mission use MainMenuSetup instead");
                    return;
                }
            case BaseObjectiveDescription.ObjectiveType.COLLECT_X_ITEMS:
                {
                    Debug.LogError("No objective plays a collect items mission");
                    return;
                }
        }

        _currentObjective.OnObjectiveUpdate += OnObjectiveUpdate;


        Singleton.ScenesManager.ChangeScene(ScenesManager.ESceneType.SCENE_BATTLE, _currentObjective.GetMapIDToLoad());
    }

    /// <summary>
    /// Returns the map id instead of changing scene, so the caller does the loading. The mode is
    /// set to AI_VS_AI only when the "mainMenu" description is of type MAIN_MENU, which
    /// MainMenuMatch.PrepareToNextRound needs before it will spawn anything.
    /// </summary>
    public string MainMenuSetup()
    {
        if (_currentObjective != null)
        {
            _currentObjective.OnObjectiveUpdate -= OnObjectiveUpdate;
            _currentObjective.PrepareToSceneChange();
        }

        currentGameMode = GameMode.MISSION;
        ConfigDataManager.MissionDescription tempMissionDescription = Singleton.DataManager.ConfigManager.Viewer.GetMissionDescriptionByID("mainMenu");
        BaseObjectiveDescription.ObjectiveType objectiveType = GetObjectiveTypeFromMissionTypeString(tempMissionDescription.missionType);
        switch (objectiveType)
        {
            case BaseObjectiveDescription.ObjectiveType.MAIN_MENU:
                {
                    currentGameMode = GameMode.AI_VS_AI;
                    _currentObjective = new MainMenuMatch(tempMissionDescription);
                    _currentObjective.OnObjectiveUpdate += OnObjectiveUpdate;
                    break;
                }

            default:
                {
                    Debug.Log("MainMenu mission cannot be different objective type then MAIN_MENU");
                    break;
                }
        }

        return _currentObjective.GetMapIDToLoad();
    }

    /// <summary>
    /// Builds the tutorial objective and sets TUTORIAL mode without changing scene. The spawn
    /// happens on the next tutorial scene load BEGIN.
    /// </summary>
    public void TutorialSetup()
    {
        if (_currentObjective != null)
        {
            _currentObjective.OnObjectiveUpdate -= OnObjectiveUpdate;
            _currentObjective.PrepareToSceneChange();
        }

        currentGameMode = GameMode.TUTORIAL;
        _currentObjective = new TutorialKnowHow();

        _currentObjective.OnObjectiveUpdate += OnObjectiveUpdate;
    }

    /// <summary>
    /// The old objective only loses its handler here. PrepareToSceneChange is not called on it,
    /// unlike in the mission setups.
    /// </summary>
    public void MatchSetup(GameMode newGameMode, string mapID = "", string player1Character = "", string player2Character = "")
    {
        if (_currentObjective != null)
        {
            _currentObjective.OnObjectiveUpdate -= OnObjectiveUpdate;
        }
        currentGameMode = newGameMode;
        _currentObjective = new KillMatchObjective(BaseObjectiveDescription.ObjectiveType.WIN_A_GAME,
            mapID, player1Character, player2Character);

        _currentObjective.OnObjectiveUpdate += OnObjectiveUpdate;


        Singleton.ScenesManager.ChangeScene(ScenesManager.ESceneType.SCENE_BATTLE, _currentObjective.GetMapIDToLoad());
    }

    /// <summary>
    /// Same as MatchSetup, but with a BenchmarkKillMatchObjective.
    /// </summary>
    public void BenchmarkMatchSetup(GameMode newGameMode, string mapID = "", string player1Character = "", string player2Character = "")
    {
        if (_currentObjective != null)
        {
            _currentObjective.OnObjectiveUpdate -= OnObjectiveUpdate;
        }
        
        currentGameMode = newGameMode;
        _currentObjective = new BenchmarkKillMatchObjective(BaseObjectiveDescription.ObjectiveType.WIN_A_GAME,
            mapID, player1Character, player2Character);

        _currentObjective.OnObjectiveUpdate += OnObjectiveUpdate;


        Singleton.ScenesManager.ChangeScene(ScenesManager.ESceneType.SCENE_BATTLE, _currentObjective.GetMapIDToLoad());
    }

    public void StartDynamicMainMenu()
    {

    }

    /// <summary>
    /// Creates a King of the Hill objective in MISSION mode and loads a battle on the map it
    /// returns.
    /// </summary>
    public void KingOfTheHillSetup(string mapID = "", string player1Character = "")
    {
        if (_currentObjective != null)
        {
            _currentObjective.OnObjectiveUpdate -= OnObjectiveUpdate;
        }
        currentGameMode = GameMode.MISSION;
        _currentObjective = new KingOfTheHill(mapID, player1Character);

        _currentObjective.OnObjectiveUpdate += OnObjectiveUpdate;

        Singleton.ScenesManager.ChangeScene(ScenesManager.ESceneType.SCENE_BATTLE, _currentObjective.GetMapIDToLoad());
    }
    #endregion

    /// <summary>
    /// The "_corpse" suffix is appended to the name, so "Player2" becomes "Player2_corpse". The
    /// objective hears of the defeat before the removal check. ShouldCharacterBeRemoved decides
    /// whether the body is destroyed after ENEMY_AI_DESTROY_TIME.
    /// </summary>
    public void RegisterPlayerDeath(int playerDefeated, GameObject playerObject)
    {
        playerObject.name += "_corpse";

        playerObject.GetComponent<Character>().SetPlayerDefeted();

        Singleton.GameManager.battleInspector.RemoveEnemyFromList(playerObject);
        _currentObjective.TryToRegisterPlayerDefeat(playerDefeated);

        if (ShouldCharacterBeRemoved(playerObject))
        {
            UnityEngine.Object.Destroy(playerObject, ENEMY_AI_DESTROY_TIME);
        }
    }

    /// <summary>
    /// Same cleanup as RegisterPlayerDeath, but the objective is not told and the body is always
    /// destroyed.
    /// </summary>
    public void ForceExterminationOnAI(int player, GameObject playerObject)
    {
        playerObject.name += "_corpse";

        playerObject.GetComponent<Character>().SetPlayerDefeted();

        Singleton.GameManager.battleInspector.RemoveEnemyFromList(playerObject);

        UnityEngine.Object.Destroy(playerObject, ENEMY_AI_DESTROY_TIME);
    }

    /// <summary>
    /// Listeners first receive both scores with the result. Then slow motion, sound or the mission
    /// result is chosen, and finally the pause flag is recomputed. For example, a PLAYER_1_SCORE in
    /// a WIN_A_GAME match that is still in progress plays slow motion and applause, and disables
    /// pause until the next round loads.
    /// </summary>
    private void OnObjectiveUpdate(BaseObjectiveDescription.ObjectiveResult objectiveUpdate)
    {
        OnGameObjectiveUpdateChange(_currentObjective.Player1Score, _currentObjective.Player2Score, objectiveUpdate);
        switch (objectiveUpdate)
        {
            //Win mission
            case BaseObjectiveDescription.ObjectiveResult.PLAYER_1_SCORE:
            case BaseObjectiveDescription.ObjectiveResult.PLAYER_2_SCORE:
                {
                    StartSlowMotion();
                    Singleton.SoundManagerValvatix.PlaySFX(SoundManagerValvatix.TypeOfSFX.APPLAUSE, float.MaxValue);
                    break;
                }

            //Draw in match or defeat mission
            case BaseObjectiveDescription.ObjectiveResult.DRAW:
            case BaseObjectiveDescription.ObjectiveResult.MISSION_LOST:
                {
                    StartSlowMotion();
                    break;
                }

            // A time-out skips slow motion. In a survive mission it raises mission complete
            // directly, and in any other mission it raises mission failed.
            case BaseObjectiveDescription.ObjectiveResult.MISSION_TIME_ELAPSED:
                {
                    if (_currentObjective.CurrentObjective == BaseObjectiveDescription.ObjectiveType.SURVIVE_X_SECONDS)
                    {
                        Singleton.SoundManagerValvatix.PlaySFX(SoundManagerValvatix.TypeOfSFX.APPLAUSE, float.MaxValue);
                        Singleton.SoundManagerValvatix.DisableSFX();

                        OnMissionComplete(_currentObjective.MissionID);
                    }
                    else
                    {
                        OnMissionFailed(_currentObjective.MissionID);

                        Singleton.SoundManagerValvatix.DisableSFX();
                    }
                    break;
                }
        }

        // Pause is blocked once the mission is decided, and also after any point in a win-a-game
        // match. Every other result re-enables it.
        if (Singleton.GameManager.CurrentObjective.CheckObjectiveStatus() != BaseObjectiveDescription.MissionObjectiveStatus.MISSION_IN_PROGRESS)
        {
            _bCanPauseBeActivated = false;
        }
        else if (Singleton.GameManager.CurrentObjective.CurrentObjective == BaseObjectiveDescription.ObjectiveType.WIN_A_GAME
              || Singleton.GameManager.CurrentObjective.CurrentObjective == BaseObjectiveDescription.ObjectiveType.WIN_A_GAME_WITHOUT_DYING)
        {
            if (objectiveUpdate == BaseObjectiveDescription.ObjectiveResult.PLAYER_1_SCORE
                || objectiveUpdate == BaseObjectiveDescription.ObjectiveResult.PLAYER_2_SCORE)
            {
                _bCanPauseBeActivated = false;
            }
        }
        else
        {
            _bCanPauseBeActivated = true;
        }
    }

    public bool IsPausePossible()
    {
        return _bCanPauseBeActivated;
    }

    /// <summary>
    /// A decided mission stops its timer before slow motion, so the timer cannot expire during it.
    /// A call during slow motion restarts it with the one SlowMotionFinish handler, removed once it runs.
    /// </summary>
    private void StartSlowMotion()
    {
        if (Singleton.GameManager.CurrentObjective.CheckObjectiveStatus() != BaseObjectiveDescription.MissionObjectiveStatus.MISSION_IN_PROGRESS)
        {
            _currentObjective.StopTimer();
        }

        Singleton.TimeMachine.StartSlowMotion();

        _slowmotionCountdown.OnTimeElapsed -= SlowMotionFinish;
        _slowmotionCountdown.OnTimeElapsed += SlowMotionFinish;
        _slowmotionCountdown.Start(SLOW_MOTION_TIME);
    }

    /// <summary>
    /// Returns to the main menu with no map id.
    /// </summary>
    private void OnMatchFinish()
    {
        Singleton.ScenesManager.ChangeScene(ScenesManager.ESceneType.SCENE_MAIN_MENU, string.Empty);
    }

    /// <summary>
    /// Runs when the slow-motion countdown elapses. It removes its own handler before restoring
    /// time, so a later countdown calls it once.
    /// </summary>
    public void SlowMotionFinish()
    {
        _slowmotionCountdown.OnTimeElapsed -= SlowMotionFinish;

        Singleton.TimeMachine.SetNormalTimeScale();

        SlowMotionDone();
    }

    /// <summary>
    /// In win-a-game missions, an undecided status reloads the battle with a fresh random map for
    /// the next round. For the other mission types an undecided status does nothing and play
    /// continues. MAIN_MENU and TUTORIAL objectives get no case here.
    /// </summary>
    public void SlowMotionDone()
    {
        switch (_currentObjective.CurrentObjective)
        {
            case BaseObjectiveDescription.ObjectiveType.WIN_A_GAME:
            case BaseObjectiveDescription.ObjectiveType.WIN_A_GAME_WITHOUT_DYING:
                {
                    if (_currentObjective.CheckObjectiveStatus() == BaseObjectiveDescription.MissionObjectiveStatus.MISSION_DONE)
                    {
                        OnMissionComplete(_currentObjective.MissionID);
                    }
                    else
                    {
                        if (_currentObjective.CheckObjectiveStatus() == BaseObjectiveDescription.MissionObjectiveStatus.MISSION_FAILED)
                        {
                            OnMissionFailed(_currentObjective.MissionID);
                        }
                        else
                        {
                            Singleton.ScenesManager.ChangeScene(ScenesManager.ESceneType.SCENE_BATTLE, _currentObjective.GetMapIDToLoad());
                        }
                    }
                    break;
                }

            case BaseObjectiveDescription.ObjectiveType.KILL_X_ENEMIES:
            case BaseObjectiveDescription.ObjectiveType.SURVIVE_X_SECONDS:
            case BaseObjectiveDescription.ObjectiveType.COLLECT_X_ITEMS:
            case BaseObjectiveDescription.ObjectiveType.KING_OF_THE_HILL:
                {
                    if (_currentObjective.CheckObjectiveStatus() == BaseObjectiveDescription.MissionObjectiveStatus.MISSION_DONE)
                    {
                        OnMissionComplete(_currentObjective.MissionID);
                    }
                    else
                    {
                        if (_currentObjective.CheckObjectiveStatus() == BaseObjectiveDescription.MissionObjectiveStatus.MISSION_FAILED)
                        {
                            OnMissionFailed(_currentObjective.MissionID);
                        }
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// The match is exact and case-sensitive. Any other string, including null, becomes WIN_A_GAME,
    /// so "killXEnemies" with a capital E is read as WIN_A_GAME. No string maps to KING_OF_THE_HILL
    /// or TUTORIAL.
    /// </summary>
    public static BaseObjectiveDescription.ObjectiveType GetObjectiveTypeFromMissionTypeString(string missionType)
    {
        switch (missionType)
        {
            case "killXenemies": return BaseObjectiveDescription.ObjectiveType.KILL_X_ENEMIES;
            case "surviveXseconds": return BaseObjectiveDescription.ObjectiveType.SURVIVE_X_SECONDS;
            case "winGame": return BaseObjectiveDescription.ObjectiveType.WIN_A_GAME;
            case "winGameNoDying": return BaseObjectiveDescription.ObjectiveType.WIN_A_GAME_WITHOUT_DYING;
            case "collectItems": return BaseObjectiveDescription.ObjectiveType.COLLECT_X_ITEMS;
            case "mainMenu": return BaseObjectiveDescription.ObjectiveType.MAIN_MENU;
        }
        return BaseObjectiveDescription.ObjectiveType.WIN_A_GAME;
    }

    /// <summary>
    /// Hides the pause popup and restores normal time when the Everyplay view closes.
    /// </summary>
    public void OnCloseEveryplay()
    {
        Debug.Log("schowaj natychmiast pauze");
        Singleton.GuiManager.PausePopup.HidePopup(0.1f);
        Singleton.TimeMachine.SetNormalTimeScale();
    }

    /// <summary>
    /// In kill, survive and King of the Hill missions only enemy AI bodies are removed. In the main
    /// menu every body is removed, and in all other objectives none are.
    /// </summary>
    private bool ShouldCharacterBeRemoved(GameObject player)
    {
        switch (_currentObjective.CurrentObjective)
        {
            case BaseObjectiveDescription.ObjectiveType.KILL_X_ENEMIES:
            case BaseObjectiveDescription.ObjectiveType.SURVIVE_X_SECONDS:
            case BaseObjectiveDescription.ObjectiveType.KING_OF_THE_HILL:
                {
                    if (battleInspector.IsPlayerAnEnemyAI(player))
                    {
                        return true;
                    }
                    break;
                }

            case BaseObjectiveDescription.ObjectiveType.MAIN_MENU:
                {
                    return true;
                }
        }

        return false;
    }

    /// <summary>
    /// Removing before adding leaves exactly one result handler, even if a mission handler had
    /// already removed it. The pending warm-up and slow-motion handlers are cleared so neither
    /// fires after the restart. The mission handlers return on the next scene load BEGIN.
    /// </summary>
    public void RestartGame()
    {
        _currentObjective.OnObjectiveUpdate -= OnObjectiveUpdate;
        _currentObjective.OnObjectiveUpdate += OnObjectiveUpdate;

        RoundWarmUpTimer.OnTimeElapsed -= OnWarmUpTimeElapsed;
        _slowmotionCountdown.OnTimeElapsed -= SlowMotionFinish;

        _currentObjective.RestartObjective();
        _currentObjective.PrepareToSceneChange();
        Singleton.ScenesManager.ChangeScene(ScenesManager.ESceneType.SCENE_BATTLE, _currentObjective.GetMapIDToLoad());
    }

    /// <summary>
    /// Raises mission complete directly. The handler reacts only if it is attached, which happens
    /// after a scene load BEGIN.
    /// </summary>
    public void DebugWinMatch()
    {
        if (_currentObjective != null)
        {
            OnMissionComplete(_currentObjective.MissionID);
        }
    }

    /// <summary>
    /// All handlers come off first, so a second result for the same mission is not processed. While
    /// the tutorial is unfinished, only the KNOW_HOW_DONE state moves on to AFTER_FIGHT and returns
    /// to the menu. Other unfinished states do nothing further.
    /// </summary>
    private void MissionCompleteHandler(string missionID)
    {
        _currentObjective.OnObjectiveUpdate -= OnObjectiveUpdate;
        OnMissionComplete -= MissionCompleteHandler;
        OnMissionFailed -= MissionFailedHandler;

        if (Singleton.DataManager.ProfileManager.Viewer.GetTutorialStatus() != ProfileDataManager.TutorialStatusEnum.TUTORIAL_DONE)
        {
            if (Singleton.DataManager.ProfileManager.Viewer.GetTutorialStatus() == ProfileDataManager.TutorialStatusEnum.KNOW_HOW_DONE)
            {
                Singleton.DataManager.ProfileManager.Writer.SetTutorialStatus(ProfileDataManager.TutorialStatusEnum.AFTER_FIGHT);
                Singleton.ScenesManager.ChangeScene(ScenesManager.ESceneType.SCENE_MAIN_MENU, string.Empty);
            }
        }
        else
        {
            // Match modes show the summary, and MISSION shows either the King of the Hill summary
            // or a reward popup. TUTORIAL mode opens no popup here.
            switch (Singleton.GameManager.currentGameMode)
            {
                case GameMode.PLAYER_VS_PLAYER:
                case GameMode.PLAYER_VS_AI:
                case GameMode.AI_VS_AI:
                    {
                        //match summary
                        Singleton.EveryPlayManager.StopRecording();

                        Singleton.GuiManager.SummaryPopup.ShowPopup(0.2f);
                        break;
                    }
                case GameMode.MISSION:
                    {
                        if (_currentObjective.CurrentObjective == BaseObjectiveDescription.ObjectiveType.KING_OF_THE_HILL)
                        {
                            Singleton.BIManager.LogEvent<BIManager.KOTH_COMPLETED>(BIManager.KOTH_COMPLETED.KOTH_SCORE, "Amount", _currentObjective.Player1Score.ToString());
                            Singleton.BIManager.EndEvent<BIManager.SINGLE_KOTH>(BIManager.SINGLE_KOTH.KOTH_FIGHT);

                            Singleton.EveryPlayManager.StopRecording();

                            Singleton.GuiManager.SummaryPopup.ShowPopup(0.2f);
                        }
                        else
                        {
                            Singleton.BIManager.LogEvent<BIManager.MISSION_COMPLETED>(BIManager.MISSION_COMPLETED.MISSION_COMPLETED, "Mission", missionID);

                            Singleton.EveryPlayManager.StopRecording();

                            if (CurrentObjective.IsDailyMission())
                            {
                                Singleton.GuiManager.RewardDailyMissionPopup.ShowPopup(0.2f);
                            }
                            else
                            {
                                Singleton.GuiManager.RewardPopup.ShowPopup(0.2f);
                            }

                            Singleton.RateThisAppManager.RateUsFirstScenarioPotential();
                        }
                        break;
                    }
            }

            // An empty mission id skips every status write, so ad-hoc matches leave the profile
            // untouched. Normal missions also try to unlock the next mission in their category.
            if (!string.IsNullOrEmpty(missionID))
            {
                if (Singleton.GameManager.CurrentObjective.IsDailyMission())
                {
                    Singleton.DataManager.ProfileManager.Writer.SetDailyMissionStatus(missionID, ProfileDataManager.MissionStatusEnum.COMPLETED);
                }
                else
                {
                    string missionCategory = Singleton.DataManager.ConfigManager.Viewer.GetMissionCategoryByMissionID(missionID);
                    Singleton.DataManager.ProfileManager.Writer.SetMissionStatus(missionID, missionCategory, ProfileDataManager.MissionStatusEnum.COMPLETED);

                    TryToUnlockNextMission(missionID, missionCategory);
                }
            }

            if (_currentObjective.CurrentObjective == BaseObjectiveDescription.ObjectiveType.KING_OF_THE_HILL)
            {
                // The record stores player 1's score together with the time passed on the
                // objective timer.
                Singleton.DataManager.ProfileManager.Writer.SetKingOfTheHillsNewRecord(_currentObjective.Player1Score, _currentObjective.GetPassedTimeInRound());
            }
        }
    }

    /// <summary>
    /// Failure writes no mission status. In the tutorial branch the handlers stay attached until
    /// OnSceneClose removes them. After the tutorial they are removed here before the summary
    /// opens.
    /// </summary>
    private void MissionFailedHandler(string missionID)
    {
        if (Singleton.DataManager.ProfileManager.Viewer.GetTutorialStatus() != ProfileDataManager.TutorialStatusEnum.TUTORIAL_DONE)
        {
            if (Singleton.DataManager.ProfileManager.Viewer.GetTutorialStatus() == ProfileDataManager.TutorialStatusEnum.KNOW_HOW_DONE)
            {
                Singleton.DataManager.ProfileManager.Writer.SetTutorialStatus(ProfileDataManager.TutorialStatusEnum.AFTER_FIGHT);
                Singleton.ScenesManager.ChangeScene(ScenesManager.ESceneType.SCENE_MAIN_MENU, string.Empty);
            }
        }
        else
        {
            Singleton.BIManager.LogEvent<BIManager.MISSION_FAILED>(BIManager.MISSION_FAILED.MISSION_FAILED, "Mission", missionID);

            _currentObjective.OnObjectiveUpdate -= OnObjectiveUpdate;
            OnMissionComplete -= MissionCompleteHandler;
            OnMissionFailed -= MissionFailedHandler;

            //match summary
            Singleton.EveryPlayManager.StopRecording();

            Singleton.GuiManager.SummaryPopup.ShowPopup(0.2f);
        }
    }

    /// <summary>
    /// Only a LOCKED next mission becomes UNLOCKED. An already unlocked or completed one is left as
    /// is, and an empty next id means there is nothing to unlock.
    /// </summary>
    public void TryToUnlockNextMission(string previousMissionID, string missionCategory)
    {
        string nextMissionID = Singleton.DataManager.ConfigManager.Viewer.GetNextMissionId(previousMissionID, missionCategory);
        if (!string.IsNullOrEmpty(nextMissionID) && Singleton.DataManager.ProfileManager.Viewer.GetMissionStatus(nextMissionID) == ProfileDataManager.MissionStatusEnum.LOCKED)
        {
            Singleton.DataManager.ProfileManager.Writer.SetMissionStatus(nextMissionID, missionCategory, ProfileDataManager.MissionStatusEnum.UNLOCKED);
        }
    }

    /// <summary>
    /// Returns false both when the next mission is not locked and when there is no next mission.
    /// The second case also logs a warning.
    /// </summary>
    public bool IsNextMissionLocked(string previousMissionID, string missionCategory)
    {
        string nextMissionID = Singleton.DataManager.ConfigManager.Viewer.GetNextMissionId(previousMissionID, missionCategory);
        if (!string.IsNullOrEmpty(nextMissionID))
        {
            if (Singleton.DataManager.ProfileManager.Viewer.GetMissionStatus(nextMissionID) == ProfileDataManager.MissionStatusEnum.LOCKED)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            Debug.LogWarning("There is no next mission");
            return false;
        }
    }
}
