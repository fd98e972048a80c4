/*
 * Runs the endless survival objective. PrepareToNextRound spawns player 1 and a first enemy and
 * starts a fixed 10 s spawn timer, and every expiry of that timer adds one enemy.
 * TryToRegisterPlayerDefeat handles each death: enemy deaths score kills and arm a 2 s replacement
 * when none are left alive, while player 1's death records the end and shuts down both timers.
 * StartTimer, StopTimer and LateUpdate replace the base countdown with a stopwatch, and
 * GetPassedTimeInRound reports its value. CheckObjectiveStatus returns MISSION_DONE on player 1's
 * death, so the run never reports failure.
 */
using UnityEngine;
using static DataManager;

public partial class GameManager : BaseSingletonObject
{
    #region KingOfTheHill X Seconds
    /// <summary>
    /// Endless run: enemies keep spawning and the run ends only when the player dies. Kills and
    /// survived time become the record.
    /// </summary>
    public class KingOfTheHill : BaseObjectiveDescription
    {
        /// <summary>
        /// Enemies spawned minus enemies killed; reaching 0 means none are alive and triggers the
        /// quick respawn.
        /// </summary>
        private int _iEnemiesCounter;
        /// <summary>
        /// Seconds survived, summed from game delta time while _bCountTime is set.
        /// </summary>
        private float _fTimeSurvived;
        /// <summary>
        /// Seconds before a replacement appears after the last living enemy dies.
        /// </summary>
        private const float IMMEDIATLY_SPAWN_NEW_ENEMY_TIME = 2.0f;
        /// <summary>
        /// 10 seconds between spawns is fixed, because the King of the Hill constructor reads no
        /// config.
        /// </summary>
        private float _fTimeToSpawnNext = 10;
        /// <summary>
        /// Stopwatch switch. StartTimer sets it, StopTimer clears it, and LateUpdate adds time only
        /// while it is true.
        /// </summary>
        private bool _bCountTime;
        private ScalableTimer _spawnTimer = new ScalableTimer();
        private ScalableTimer _spawnImmediatlyTimer = new ScalableTimer();

        #region Setup and Init

        public KingOfTheHill(string mapId = "", string player1PrefabId = "")
        {
            _currentObjective = ObjectiveType.KING_OF_THE_HILL;
            _bCountTime = false;

            // An empty value, null or "random" picks from every map unlocked in the player's
            // profile; any other value plays that single map.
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
                // As with maps, player 1 is chosen at random from the unlocked characters unless
                // one character is named.
                CopyListToArray(out playerPrefabIds, Singleton.DataManager.ProfileManager.Viewer.GetPlayerCollectionFromCategory("characters").UnlockList);
            }
            else
            {
                playerPrefabIds = new string[] { player1PrefabId };
            }

            // Enemies are drawn from every character listed in the config, whether or not the
            // player has unlocked it.
            CopyListToArray(out enemyPrefabIds, Singleton.DataManager.ConfigManager.Viewer.GetItemListFromCategoryByName("characters"));
        }

        ~KingOfTheHill()
        {
            if (_spawnTimer != null)
            {
                _spawnTimer.OnScalableTimeElapsed -= OnSpawnNextEnemy;
            }

            if (_spawnImmediatlyTimer != null)
            {
                _spawnImmediatlyTimer.OnScalableTimeElapsed -= OnImmediatlySpawnEnemy;
            }
        }

        protected override void LoadMissionDataFromConfigInternal(ConfigDataManager.MissionDescription missionDesc, bool isDailyMission = false)
        {
            // Passes straight to the base loader; nothing here reads a spawn interval or kill
            // target from the config.
            base.LoadMissionDataFromConfigInternal(missionDesc, isDailyMission);
        }
        #endregion

        public override void TryToRegisterPlayerDefeat(int player)
        {
            // A player 2 score above 0 means player 1 has already died; later deaths are ignored
            // so the run end is recorded once.
            if (_iPlayer2Score > 0)
            {
                return;
            }

            // Player 1's death ends the run. It becomes a point for player 2 and stops all
            // spawning.
            if (player == 1)
            {
                _iPlayer2Score++;
                CallObjectiveUpdate(ObjectiveResult.MISSION_LOST);

                if (_spawnTimer != null)
                {
                    _spawnTimer.Terminate();
                    _spawnTimer.OnScalableTimeElapsed -= OnSpawnNextEnemy;
                }

                if (_spawnImmediatlyTimer != null)
                {
                    _spawnImmediatlyTimer.Terminate();
                    _spawnImmediatlyTimer.OnScalableTimeElapsed -= OnImmediatlySpawnEnemy;
                }
            }
            else
            {
                // Any other player is an enemy. Kills count up with no target, so kills never stop
                // the spawning.
                _iPlayer1Score++;
                CallObjectiveUpdate(ObjectiveResult.PLAYER_1_SCORE);

                _iEnemiesCounter--;

                // Example: one enemy alive is killed, the count goes from 1 to 0, the 2 s timer is
                // armed, and the regular timer waits until OnImmediatlySpawnEnemy restarts it.
                if (_iEnemiesCounter == 0)
                {
                    _spawnImmediatlyTimer.OnScalableTimeElapsed += OnImmediatlySpawnEnemy;
                    _spawnImmediatlyTimer.Start(IMMEDIATLY_SPAWN_NEW_ENEMY_TIME);
                    _spawnTimer.Terminate();
                }
            }
        }

        public override void PrepareToNextRound()
        {
            base.PrepareToNextRound();

            // Only mission mode is handled; in any other mode nothing spawns and no spawn timer
            // starts.
            switch (Singleton.GameManager.currentGameMode)
            {
                case GameMode.MISSION:
                    {
                        CallSpawnPlayer(1, PickRandomCollectibleIdFromList(playerPrefabIds));
                        CallEnemySpawn("Player2", 2, PickRandomCollectibleIdFromList(enemyPrefabIds), false);
                        // The opening enemy is counted, so killing it drops the count to 0 and
                        // arms the quick replacement.
                        _iEnemiesCounter++;

                        break;
                    }

                default:
                    {
                        DebugUtils.LogError("No GameMode other than Mission is allowed for King of the Hill mode!");
                        return;
                    }
            }

            // From now on one enemy is added every 10 s until player 1 dies or the scene changes.
            _spawnTimer.OnScalableTimeElapsed += OnSpawnNextEnemy;
            _spawnTimer.Start(_fTimeToSpawnNext);
        }

        public override void PrepareToSceneChange()
        {
            base.PrepareToSceneChange();

            // Stops both timers and removes their handlers so that no spawn fires after the scene
            // changes.
            if (_spawnTimer != null)
            {
                _spawnTimer.Terminate();
                _spawnTimer.OnScalableTimeElapsed -= OnSpawnNextEnemy;
            }

            if (_spawnImmediatlyTimer != null)
            {
                _spawnImmediatlyTimer.Terminate();
                _spawnImmediatlyTimer.OnScalableTimeElapsed -= OnImmediatlySpawnEnemy;
            }
        }

        public override MissionObjectiveStatus CheckObjectiveStatus()
        {
            //King of the hill - the main condition is the P2 kill
            if (_iPlayer2Score > 0)
            {
                // The run's end reads as MISSION_DONE; the kills and GetPassedTimeInRound carry
                // the actual result.
                return MissionObjectiveStatus.MISSION_DONE;
            }

            return MissionObjectiveStatus.MISSION_IN_PROGRESS;
        }

        #region Generic
        private void OnSpawnNextEnemy()
        {
            CallEnemySpawn("Player2", 2, PickRandomCollectibleIdFromList(enemyPrefabIds), true);
            _iEnemiesCounter++;
            // Terminating and restarting resets the interval, so regular spawns come a full 10 s
            // apart.
            _spawnTimer.Terminate();
            _spawnTimer.Start(_fTimeToSpawnNext);
        }

        private void OnImmediatlySpawnEnemy()
        {
            CallEnemySpawn("Player2", 2, PickRandomCollectibleIdFromList(enemyPrefabIds), true);
            _iEnemiesCounter++;
            // The handler removes itself, so the 2 s timer fires once per arming; the regular
            // cycle then restarts from zero.
            _spawnImmediatlyTimer.OnScalableTimeElapsed -= OnImmediatlySpawnEnemy;
            _spawnImmediatlyTimer.Terminate();
            _spawnTimer.Terminate();
            _spawnTimer.Start(_fTimeToSpawnNext);
        }

        /// <summary>
        /// Replaces the countdown with a stopwatch, so no time limit applies and
        /// GetMissionTimeToEndInSeconds stays 0.
        /// </summary>
        public override void StartTimer()
        {
            // The stopwatch is zeroed on each start, so every run is measured from 0.
            _fTimeSurvived = 0.0f;
            _bCountTime = true;
        }

        public override void StopTimer()
        {
            // _fTimeSurvived keeps its value after the stop, so GetPassedTimeInRound still reports
            // the final time.
            _bCountTime = false;

            DebugUtils.Log("King of the hill survive time: " + _fTimeSurvived);
        }

        /// <summary>
        /// Advances by game delta time, so slow motion and pauses slow or stop the clock. The base
        /// LateUpdate is not called.
        /// </summary>
        public override void LateUpdate()
        {
            if (_bCountTime)
            {
                // Example: three frames with deltaTimeGame of 0.02 each add 0.06 s.
                _fTimeSurvived += Singleton.TimeMachine.deltaTimeGame;
            }
        }

        public override float GetPassedTimeInRound()
        {
            // Returns the stopwatch value instead of the base round time, so callers get seconds
            // survived.
            return _fTimeSurvived;
        }

        public override void RestartObjective()
        {
            base.RestartObjective();
            // Survived time and live count are cleared; _bCountTime is not touched here, so if it
            // is still set, counting continues from 0.
            _spawnTimer.Terminate();
            _fTimeSurvived = 0.0f;
            _iEnemiesCounter = 0;
        }
        #endregion
    }
    #endregion
}
