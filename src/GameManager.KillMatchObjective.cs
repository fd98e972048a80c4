/*
 * Kill-count duel objectives. On each round, PrepareToNextRound reopens scoring and spawns two
 * fighters for the current GameMode from the pick lists the constructor built. Deaths arrive
 * through TryToRegisterPlayerDefeat, which raises a score and records a pending round result.
 * LateUpdate then sends that result once through CallObjectiveUpdate and blocks scoring until the
 * next PrepareToNextRound. CheckObjectiveStatus compares both scores with the target to report
 * done, failed or in progress. BenchmarkKillMatchObjective repeats this logic, but differs in its
 * AI_VS_AI spawn lists and has no config constructor.
 */
using static DataManager;

public partial class GameManager : BaseSingletonObject
{
    #region Kill X Match Objective
    /// <summary>
    /// Round-based duel. A defeat gives a point to the other side, and the outcome is reported at
    /// the end of the frame so both deaths in one frame can be seen.
    /// </summary>
    public class KillMatchObjective : BaseObjectiveDescription
    {
        /// <summary>
        /// Used when the caller passes no MatchPoints, so the match is first to 5 points.
        /// </summary>
        private const int DEFAULT_MATCH_POINTS = 5;
        /// <summary>
        /// The target score. It is compared with &gt;=, so reaching it exactly counts. It is set by
        /// the first constructor or read from config.
        /// </summary>
        private int _iMatchEndScoreCondition;
        /// <summary>
        /// DRAW blocks scoring until PrepareToNextRound sets NO_RESULT_YET, so deaths before the
        /// first spawn count for nothing.
        /// </summary>
        private ObjectiveResult _currentResult = ObjectiveResult.DRAW;
        /// <summary>
        /// Raised by a scoring death. It is cleared in LateUpdate once the result is sent, or in
        /// PrepareToNextRound.
        /// </summary>
        private bool _bWaitUntilEndOfFrame = false;
        /// <summary>
        /// Set once the round's result has gone out. TryToRegisterPlayerDefeat returns at once
        /// until PrepareToNextRound clears it.
        /// </summary>
        private bool _bBlockScoring = false;
        /// <summary>
        /// Pick list for the second fighter in PLAYER_VS_AI and PLAYER_VS_PLAYER.
        /// </summary>
        private string[] player2PrefabIds;

        #region Setup and Init
        /// <summary>
        /// Empty or "random" ids take the player's unlocked items. The AI_VS_AI and mission enemy
        /// pool is always the full configured character list.
        /// </summary>
        public KillMatchObjective(ObjectiveType objectiveType = ObjectiveType.WIN_A_GAME,
            string mapId = "",
            string player1PrefabId = "", string player2PrefabId = "", int MatchPoints = DEFAULT_MATCH_POINTS)
        {
            _currentObjective = objectiveType;

            _iMatchEndScoreCondition = MatchPoints;

            // "random", null and the empty string all mean the same: the pool is every map the
            // player has unlocked.
            if (string.IsNullOrEmpty(mapId) || mapId == "random")
            {
                CopyListToArray(out mapsIds, Singleton.DataManager.ProfileManager.Viewer.GetPlayerCollectionFromCategory("maps").UnlockList);
            }
            else
            {
                // A fixed id leaves a single candidate in the list.
                mapsIds = new string[] { mapId };
            }


            if (string.IsNullOrEmpty(player1PrefabId) || player1PrefabId == "random")
            {
                CopyListToArray(out playerPrefabIds, Singleton.DataManager.ProfileManager.Viewer.GetPlayerCollectionFromCategory("characters").UnlockList);
            }
            else
            {
                playerPrefabIds = new string[] { player1PrefabId };
            }

            if (string.IsNullOrEmpty(player2PrefabId) || player2PrefabId == "random")
            {
                // Player 2's random pool is also the player's own unlocked characters, not the
                // configured list.
                CopyListToArray(out player2PrefabIds, Singleton.DataManager.ProfileManager.Viewer.GetPlayerCollectionFromCategory("characters").UnlockList);
            }
            else
            {
                player2PrefabIds = new string[] { player2PrefabId };
            }

            // Filled whatever the arguments are. MISSION and AI_VS_AI spawn from it.
            CopyListToArray(out enemyPrefabIds, Singleton.DataManager.ConfigManager.Viewer.GetItemListFromCategoryByName("characters"));
        }

        /// <summary>
        /// Both the target score and the objective type come from config; see the override below.
        /// </summary>
        public KillMatchObjective(ConfigDataManager.MissionDescription missionDescDataRef, bool isDailyMission = false)
        {
            LoadMissionDataFromConfigInternal(missionDescDataRef, isDailyMission);
            // Scores start at zero for a config mission.
            _iPlayer1Score = 0;
            _iPlayer2Score = 0;
        }
        #endregion

        #region Virtuals
        /// <summary>
        /// The first death of a round gives the other side the point. A second death that frame
        /// from the other side makes the round a DRAW and gives that side a point as well. Any
        /// later death is ignored. Example: both die in one frame and the scores go from 2:1 to
        /// 3:2.
        /// </summary>
        public override void TryToRegisterPlayerDefeat(int player)
        {
            // After the frame's result has been sent, deaths change nothing until the next round.
            if (_bBlockScoring)
            {
                return;
            }

            if (player == 1)
            {
                // Player 1 died after player 2 already died this round, so the round becomes a
                // DRAW and player 2 still gains a point.
                if (_currentResult == ObjectiveResult.PLAYER_1_SCORE)
                {
                    _currentResult = ObjectiveResult.DRAW;
                }
                else if (_currentResult == ObjectiveResult.NO_RESULT_YET)
                {
                    _currentResult = ObjectiveResult.PLAYER_2_SCORE;
                }
                else
                {
                    // Ignored when the result is already DRAW or PLAYER_2_SCORE, so the same
                    // fighter dying twice scores once. Example: from 1:1, player 1 dies twice in
                    // one frame. The first death gives 1:2 and the second returns here.
                    return;
                }
                _iPlayer2Score++;
                // Marks the result for LateUpdate to send at the end of the frame.
                _bWaitUntilEndOfFrame = true;
            }
            else if (player == 2)
            {
                // Mirror of the player 1 branch: player 2 dying after player 1 already died makes
                // a DRAW and still gives player 1 the point.
                if (_currentResult == ObjectiveResult.PLAYER_2_SCORE)
                {
                    _currentResult = ObjectiveResult.DRAW;
                }
                else if (_currentResult == ObjectiveResult.NO_RESULT_YET)
                {
                    _currentResult = ObjectiveResult.PLAYER_1_SCORE;
                }
                else
                {
                    // Ignored when the result is already DRAW or PLAYER_1_SCORE.
                    return;
                }
                _iPlayer1Score++;
                _bWaitUntilEndOfFrame = true;
            }
            else
            {
                // Any other number only logs an error; neither score nor result changes.
                DebugUtils.LogError("IncreasePlayerScore wrong parameter!");
            }
        }

        /// <summary>
        /// In free play WIN_A_GAME ends when either side reaches the target; in a mission, reaching
        /// it as player 2 fails. WIN_A_GAME_WITHOUT_DYING fails on the first point player 2 scores.
        /// </summary>
        public override MissionObjectiveStatus CheckObjectiveStatus()
        {
            switch (Singleton.GameManager.currentGameMode)
            {
                case GameMode.PLAYER_VS_AI:
                case GameMode.PLAYER_VS_PLAYER:
                case GameMode.AI_VS_AI:
                    {
                        switch (_currentObjective)
                        {
                            case ObjectiveType.WIN_A_GAME:
                                {
                                    // Either side reaching the target ends free play, so the match
                                    // is done even when player 2 wins. With a target of 5, 3:5
                                    // gives MISSION_DONE.
                                    if (_iPlayer1Score >= _iMatchEndScoreCondition || _iPlayer2Score >= _iMatchEndScoreCondition)
                                    {
                                        return MissionObjectiveStatus.MISSION_DONE;
                                    }
                                    return MissionObjectiveStatus.MISSION_IN_PROGRESS;
                                }

                            case ObjectiveType.WIN_A_GAME_WITHOUT_DYING:
                                {
                                    // The target is checked first. A draw frame that takes 4:0 to
                                    // 5:1 therefore returns MISSION_DONE, not MISSION_FAILED.
                                    if (_iPlayer1Score >= _iMatchEndScoreCondition)
                                    {
                                        return MissionObjectiveStatus.MISSION_DONE;
                                    }
                                    // Any point for player 2 fails, however far from the target it
                                    // is.
                                    if (_iPlayer2Score > 0)
                                    {
                                        return MissionObjectiveStatus.MISSION_FAILED;
                                    }
                                    return MissionObjectiveStatus.MISSION_IN_PROGRESS;
                                }
                        }
                        // An objective type other than these two breaks out to the warning below.
                        break;
                    }

                case GameMode.MISSION:
                    {
                        switch (_currentObjective)
                        {
                            case ObjectiveType.WIN_A_GAME:
                                {
                                    // Player 1 is checked first, so a draw that takes 4:4 to 5:5
                                    // counts as done.
                                    if (_iPlayer1Score >= _iMatchEndScoreCondition)
                                    {
                                        return MissionObjectiveStatus.MISSION_DONE;
                                    }
                                    if (_iPlayer2Score >= _iMatchEndScoreCondition)
                                    {
                                        return MissionObjectiveStatus.MISSION_FAILED;
                                    }
                                    return MissionObjectiveStatus.MISSION_IN_PROGRESS;
                                }

                            case ObjectiveType.WIN_A_GAME_WITHOUT_DYING:
                                {
                                    if (_iPlayer1Score >= _iMatchEndScoreCondition)
                                    {
                                        return MissionObjectiveStatus.MISSION_DONE;
                                    }
                                    if (_iPlayer2Score > 0)
                                    {
                                        return MissionObjectiveStatus.MISSION_FAILED;
                                    }
                                    return MissionObjectiveStatus.MISSION_IN_PROGRESS;
                                }
                        }
                        break;
                    }
            }

            // Any other mode or objective type lands here and reports in progress, so this method
            // never ends such a match.
            UnityEngine.Debug.LogWarning("Should not get here");
            return MissionObjectiveStatus.MISSION_IN_PROGRESS;
        }


        /// <summary>
        /// This runs at every battle scene load. It re-arms scoring and spawns both fighters for
        /// the mode. PLAYER_VS_AI takes its AI fighter from player2PrefabIds, not from the enemy
        /// pool.
        /// </summary>
        public override void PrepareToNextRound()
        {
            // The base preparation runs before scoring is reopened and fighters are spawned.
            base.PrepareToNextRound();

            // NO_RESULT_YET is the only state in which a first death scores.
            _currentResult = ObjectiveResult.NO_RESULT_YET;
            // Clearing both flags drops any result still pending from the last round and lifts the
            // scoring block.
            _bWaitUntilEndOfFrame = false;
            _bBlockScoring = false;

            switch (Singleton.GameManager.currentGameMode)
            {
                case GameMode.MISSION:
                    {
                        // MISSION pits the player's pick against an enemy from the full configured
                        // list.
                        CallSpawnPlayer(1, PickRandomCollectibleIdFromList(playerPrefabIds));
                        CallEnemySpawn("Player2", 2, PickRandomCollectibleIdFromList(enemyPrefabIds), false);
                        break;
                    }

                case GameMode.PLAYER_VS_AI:
                    {
                        CallSpawnPlayer(1, PickRandomCollectibleIdFromList(playerPrefabIds));
                        // The AI opponent comes from player2PrefabIds, which holds the player's
                        // own unlocked characters when "random" was given.
                        CallEnemySpawn("Player2", 2, PickRandomCollectibleIdFromList(player2PrefabIds), false);
                        break;
                    }

                case GameMode.PLAYER_VS_PLAYER:
                    {
                        CallSpawnPlayer(1, PickRandomCollectibleIdFromList(playerPrefabIds));
                        // Both fighters are spawned through CallSpawnPlayer, one for each human
                        // side.
                        CallSpawnPlayer(2, PickRandomCollectibleIdFromList(player2PrefabIds));
                        break;
                    }

                // Both AI fighters come from the configured enemy pool. Any mode not listed spawns
                // nothing.
                case GameMode.AI_VS_AI:
                    {
                        //Spawn P1
                        CallEnemySpawn("Player1", 1, PickRandomCollectibleIdFromList(enemyPrefabIds), false);
                        //Spawn P2
                        CallEnemySpawn("Player2", 2, PickRandomCollectibleIdFromList(enemyPrefabIds), false);
                        break;
                    }
            }
        }
        #endregion

        #region Generic
        /// <summary>
        /// Called from LateUpdate, so every death in a frame has been counted. Scoring locks before
        /// the result goes out, so death handling cannot change it.
        /// </summary>
        private void CheckForResultBlockOnFrameEnd()
        {
            if (_bWaitUntilEndOfFrame)
            {
                // Cleared first, so the result goes out only once per round.
                _bWaitUntilEndOfFrame = false;
                _bBlockScoring = true;
                // The value sent is PLAYER_1_SCORE, PLAYER_2_SCORE or DRAW, as left by the deaths
                // of this frame.
                CallObjectiveUpdate(_currentResult);
            }
        }

        public override void LateUpdate()
        {
            // The base update runs before the end-of-frame result check.
            base.LateUpdate();
            CheckForResultBlockOnFrameEnd();
        }
        #endregion

        #region Mission Specific
        protected override void LoadMissionDataFromConfigInternal(ConfigDataManager.MissionDescription missionDesc, bool isDailyMission = false)
        {
            base.LoadMissionDataFromConfigInternal(missionDesc, isDailyMission);
            // The objective type is parsed from the mission's type string and replaces any
            // default.
            _currentObjective = GameManager.GetObjectiveTypeFromMissionTypeString(missionDesc.missionType);
            // missionParameter is the score needed to win.
            _iMatchEndScoreCondition = missionDesc.missionParameter;
        }
        #endregion
    }
    #endregion

    #region Benchmark Kill X Match Objective
    /// <summary>
    /// Copy of KillMatchObjective with no mission constructor. In AI_VS_AI it spawns from the two
    /// chosen player lists, so benchmark fighters can be fixed.
    /// </summary>
    public class BenchmarkKillMatchObjective : BaseObjectiveDescription
    {
        /// <summary>
        /// Same role and default as in KillMatchObjective.
        /// </summary>
        private const int DEFAULT_MATCH_POINTS = 5;
        private int _iMatchEndScoreCondition;
        /// <summary>
        /// Starts at DRAW, so deaths before PrepareToNextRound score nothing.
        /// </summary>
        private ObjectiveResult _currentResult = ObjectiveResult.DRAW;
        private bool _bWaitUntilEndOfFrame = false;
        private bool _bBlockScoring = false;
        /// <summary>
        /// Here this list also feeds the second fighter in AI_VS_AI.
        /// </summary>
        private string[] player2PrefabIds;

        #region Setup and Init
        /// <summary>
        /// Builds the maps, both player lists and the enemy pool the same way as
        /// KillMatchObjective's first constructor.
        /// </summary>
        public BenchmarkKillMatchObjective(ObjectiveType objectiveType = ObjectiveType.WIN_A_GAME,
            string mapId = "",
            string player1PrefabId = "", string player2PrefabId = "", int MatchPoints = DEFAULT_MATCH_POINTS)
        {
            _currentObjective = objectiveType;

            _iMatchEndScoreCondition = MatchPoints;

            if (string.IsNullOrEmpty(mapId) || mapId == "random")
            {
                CopyListToArray(out mapsIds, Singleton.DataManager.ProfileManager.Viewer.GetPlayerCollectionFromCategory("maps").UnlockList);
            }
            else
            {
                mapsIds = new string[] { mapId };
            }


            if (string.IsNullOrEmpty(player1PrefabId) || player1PrefabId == "random")
            {
                // In AI_VS_AI this list feeds fighter 1, so a fixed id pins that fighter.
                CopyListToArray(out playerPrefabIds, Singleton.DataManager.ProfileManager.Viewer.GetPlayerCollectionFromCategory("characters").UnlockList);
            }
            else
            {
                playerPrefabIds = new string[] { player1PrefabId };
            }

            if (string.IsNullOrEmpty(player2PrefabId) || player2PrefabId == "random")
            {
                CopyListToArray(out player2PrefabIds, Singleton.DataManager.ProfileManager.Viewer.GetPlayerCollectionFromCategory("characters").UnlockList);
            }
            else
            {
                player2PrefabIds = new string[] { player2PrefabId };
            }

            // MISSION still spawns its enemy from this pool.
            CopyListToArray(out enemyPrefabIds, Singleton.DataManager.ConfigManager.Viewer.GetItemListFromCategoryByName("characters"));
        }
        #endregion

        #region Virtuals
        /// <summary>
        /// Same rules as KillMatchObjective: the first death scores, a second in the same frame
        /// makes a DRAW, and later deaths are ignored.
        /// </summary>
        public override void TryToRegisterPlayerDefeat(int player)
        {
            // Blocked once the round's result has been sent.
            if (_bBlockScoring)
            {
                return;
            }

            if (player == 1)
            {
                if (_currentResult == ObjectiveResult.PLAYER_1_SCORE)
                {
                    _currentResult = ObjectiveResult.DRAW;
                }
                else if (_currentResult == ObjectiveResult.NO_RESULT_YET)
                {
                    _currentResult = ObjectiveResult.PLAYER_2_SCORE;
                }
                else
                {
                    return;
                }
                _iPlayer2Score++;
                _bWaitUntilEndOfFrame = true;
            }
            else if (player == 2)
            {
                if (_currentResult == ObjectiveResult.PLAYER_2_SCORE)
                {
                    _currentResult = ObjectiveResult.DRAW;
                }
                else if (_currentResult == ObjectiveResult.NO_RESULT_YET)
                {
                    _currentResult = ObjectiveResult.PLAYER_1_SCORE;
                }
                else
                {
                    return;
                }
                _iPlayer1Score++;
                _bWaitUntilEndOfFrame = true;
            }
            else
            {
                DebugUtils.LogError("IncreasePlayerScore wrong parameter!");
            }
        }

        /// <summary>
        /// Same status rules as KillMatchObjective: in free play either side reaching the target
        /// ends the match, while in MISSION player 2 reaching it fails.
        /// </summary>
        public override MissionObjectiveStatus CheckObjectiveStatus()
        {
            switch (Singleton.GameManager.currentGameMode)
            {
                case GameMode.PLAYER_VS_AI:
                case GameMode.PLAYER_VS_PLAYER:
                case GameMode.AI_VS_AI:
                    {
                        switch (_currentObjective)
                        {
                            case ObjectiveType.WIN_A_GAME:
                                {
                                    if (_iPlayer1Score >= _iMatchEndScoreCondition || _iPlayer2Score >= _iMatchEndScoreCondition)
                                    {
                                        return MissionObjectiveStatus.MISSION_DONE;
                                    }
                                    return MissionObjectiveStatus.MISSION_IN_PROGRESS;
                                }

                            case ObjectiveType.WIN_A_GAME_WITHOUT_DYING:
                                {
                                    if (_iPlayer1Score >= _iMatchEndScoreCondition)
                                    {
                                        return MissionObjectiveStatus.MISSION_DONE;
                                    }
                                    if (_iPlayer2Score > 0)
                                    {
                                        return MissionObjectiveStatus.MISSION_FAILED;
                                    }
                                    return MissionObjectiveStatus.MISSION_IN_PROGRESS;
                                }
                        }
                        break;
                    }

                case GameMode.MISSION:
                    {
                        switch (_currentObjective)
                        {
                            case ObjectiveType.WIN_A_GAME:
                                {
                                    if (_iPlayer1Score >= _iMatchEndScoreCondition)
                                    {
                                        return MissionObjectiveStatus.MISSION_DONE;
                                    }
                                    if (_iPlayer2Score >= _iMatchEndScoreCondition)
                                    {
                                        return MissionObjectiveStatus.MISSION_FAILED;
                                    }
                                    return MissionObjectiveStatus.MISSION_IN_PROGRESS;
                                }

                            case ObjectiveType.WIN_A_GAME_WITHOUT_DYING:
                                {
                                    if (_iPlayer1Score >= _iMatchEndScoreCondition)
                                    {
                                        return MissionObjectiveStatus.MISSION_DONE;
                                    }
                                    if (_iPlayer2Score > 0)
                                    {
                                        return MissionObjectiveStatus.MISSION_FAILED;
                                    }
                                    return MissionObjectiveStatus.MISSION_IN_PROGRESS;
                                }
                        }
                        break;
                    }
            }

            UnityEngine.Debug.LogWarning("Should not get here");
            return MissionObjectiveStatus.MISSION_IN_PROGRESS;
        }


        /// <summary>
        /// AI_VS_AI uses playerPrefabIds and player2PrefabIds instead of the enemy pool.
        /// </summary>
        public override void PrepareToNextRound()
        {
            base.PrepareToNextRound();

            // Reopens scoring for the round and drops any pending result.
            _currentResult = ObjectiveResult.NO_RESULT_YET;
            _bWaitUntilEndOfFrame = false;
            _bBlockScoring = false;

            switch (Singleton.GameManager.currentGameMode)
            {
                case GameMode.MISSION:
                    {
                        CallSpawnPlayer(1, PickRandomCollectibleIdFromList(playerPrefabIds));
                        CallEnemySpawn("Player2", 2, PickRandomCollectibleIdFromList(enemyPrefabIds), false);
                        break;
                    }

                case GameMode.PLAYER_VS_AI:
                    {
                        CallSpawnPlayer(1, PickRandomCollectibleIdFromList(playerPrefabIds));
                        CallEnemySpawn("Player2", 2, PickRandomCollectibleIdFromList(player2PrefabIds), false);
                        break;
                    }

                case GameMode.PLAYER_VS_PLAYER:
                    {
                        CallSpawnPlayer(1, PickRandomCollectibleIdFromList(playerPrefabIds));
                        CallSpawnPlayer(2, PickRandomCollectibleIdFromList(player2PrefabIds));
                        break;
                    }

                case GameMode.AI_VS_AI:
                    {
                        //Spawn P1
                        CallEnemySpawn("Player1", 1, PickRandomCollectibleIdFromList(playerPrefabIds), false);
                        //Spawn P2
                        CallEnemySpawn("Player2", 2, PickRandomCollectibleIdFromList(player2PrefabIds), false);
                        break;
                    }
            }
        }
        #endregion

        #region Generic
        private void CheckForResultBlockOnFrameEnd()
        {
            if (_bWaitUntilEndOfFrame)
            {
                // Cleared first, so the result goes out only once per round.
                _bWaitUntilEndOfFrame = false;
                _bBlockScoring = true;
                CallObjectiveUpdate(_currentResult);
            }
        }

        public override void LateUpdate()
        {
            base.LateUpdate();
            CheckForResultBlockOnFrameEnd();
        }
        #endregion

        #region Mission Specific
        protected override void LoadMissionDataFromConfigInternal(ConfigDataManager.MissionDescription missionDesc, bool isDailyMission = false)
        {
            // Reads the objective type and target from config, as KillMatchObjective does.
            base.LoadMissionDataFromConfigInternal(missionDesc, isDailyMission);
            _currentObjective = GameManager.GetObjectiveTypeFromMissionTypeString(missionDesc.missionType);
            _iMatchEndScoreCondition = missionDesc.missionParameter;
        }
        #endregion
    }
    #endregion
}
