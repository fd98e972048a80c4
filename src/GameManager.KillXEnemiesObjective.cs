/*
 * Runs the kill-target mission objective. The config supplies the kill target and the interval
 * between spawns. PrepareToNextRound spawns player 1 and one enemy and starts the regular spawn
 * timer, and each expiry of that timer adds another enemy and restarts it.
 * TryToRegisterPlayerDefeat receives every death: player 1's death records the loss, while an
 * enemy death scores a kill, lowers the live-enemy count and may arm a short replacement timer.
 * CheckObjectiveStatus then weighs kills, the loss flag and, for timed missions, elapsed round
 * time. Every path that ends the objective (loss, target met, scene change) terminates both timers
 * and removes their handlers.
 */
using UnityEngine;
using static DataManager;

public partial class GameManager : BaseSingletonObject
{
    #region Kill X Enemies
    /// <summary>
    /// The player needs missionParameter kills, optionally within the mission time. One player
    /// death fails. Enemies keep spawning until the target is reached.
    /// </summary>
    public class KillXEnemiesObjective : BaseObjectiveDescription
    {
        /// <summary>
        /// Kill target, taken from the config's missionParameter; CheckObjectiveStatus compares
        /// Player1Score against it.
        /// </summary>
        private int _iEnemiesToKill;
        /// <summary>
        /// Enemies spawned minus enemies killed. Every spawn path adds one, every kill removes one,
        /// and RestartObjective sets it back to 0.
        /// </summary>
        private int _iEnemiesCounter;
        /// <summary>
        /// Seconds before a replacement enemy appears once the last living one has been killed.
        /// </summary>
        private const float IMMEDIATLY_SPAWN_NEW_ENEMY_TIME = 2.0f;
        /// <summary>
        /// Seconds between regular spawns. The constructor always overwrites the 30 with the
        /// config's enemySpawnInterval.
        /// </summary>
        private float _fTimeToSpawnNext = 30;
        /// <summary>
        /// Regular spawn timer; each handler run spawns an enemy and restarts it, so it keeps
        /// cycling until something terminates it.
        /// </summary>
        private ScalableTimer _spawnTimer = new ScalableTimer();
        /// <summary>
        /// Armed only when the live count reaches zero; its handler unsubscribes itself, so each
        /// arming fires once.
        /// </summary>
        private ScalableTimer _spawnImmediatlyTimer = new ScalableTimer();

        #region Setup and Init

        public KillXEnemiesObjective(ConfigDataManager.MissionDescription missionDescDataRef, bool isDailyMission = false)
        {
            // The config is loaded first, so the target and interval are set before the scores are
            // zeroed and before any round reads them.
            LoadMissionDataFromConfigInternal(missionDescDataRef, isDailyMission);

            _currentObjective = ObjectiveType.KILL_X_ENEMIES;
            _iPlayer1Score = 0;
            _iPlayer2Score = 0;
        }

        ~KillXEnemiesObjective()
        {
            if (_spawnTimer != null)
            {
                _spawnTimer.OnScalableTimeElapsed -= OnSpawnNextEnemy;
            }

            if(_spawnImmediatlyTimer != null)
            {
                _spawnImmediatlyTimer.OnScalableTimeElapsed -= OnImmediatlySpawnEnemy;
            }
        }

        #endregion

        public override void TryToRegisterPlayerDefeat(int player)
        {
            // After a loss every later defeat is ignored, so the result cannot flip.
            if (_iPlayer2Score > 0)
            {
                return;
            }

            // Player 1 dying is the only failure. It becomes a point for player 2, which
            // CheckObjectiveStatus reads as MISSION_FAILED, and both timers stop so no further
            // enemies appear.
            if (player == 1)
            {
                _iPlayer2Score++;
                CallObjectiveUpdate(ObjectiveResult.MISSION_LOST);

                if(_spawnTimer != null)
                {
                    _spawnTimer.Terminate();
                    _spawnTimer.OnScalableTimeElapsed -= OnSpawnNextEnemy;
                }

                if(_spawnImmediatlyTimer != null)
                {
                    _spawnImmediatlyTimer.Terminate();
                    _spawnImmediatlyTimer.OnScalableTimeElapsed -= OnImmediatlySpawnEnemy;
                }
            }
            else
            {
                // Any other player number is an enemy being killed.
                _iPlayer1Score++;
                CallObjectiveUpdate(ObjectiveResult.PLAYER_1_SCORE);

                // Reaching zero living enemies brings a replacement after 2 seconds instead of
                // waiting for the full interval.
                _iEnemiesCounter--;

                // Example: with one enemy alive, the kill takes the count from 1 to 0, so the 2 s
                // timer starts and the regular timer stops. OnImmediatlySpawnEnemy restarts the
                // regular timer later.
                if (_iEnemiesCounter == 0)
                {
                    // The handler is added per arming and removed again by OnImmediatlySpawnEnemy,
                    // so repeated armings do not stack handlers.
                    _spawnImmediatlyTimer.OnScalableTimeElapsed += OnImmediatlySpawnEnemy;
                    _spawnImmediatlyTimer.Start(IMMEDIATLY_SPAWN_NEW_ENEMY_TIME);
                    _spawnTimer.Terminate();
                }

                //Stop spawning when objective is done
                if(CheckObjectiveStatus() == MissionObjectiveStatus.MISSION_DONE)
                {
                    // This runs after the kill is counted, so the kill that meets the target stops
                    // spawning. It also cancels a 2 s replacement that was armed just above.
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
            }
        }

        public override void PrepareToNextRound()
        {
            base.PrepareToNextRound();

            // Only mission mode is handled; in any other mode nothing spawns and the spawn timer
            // is never started.
            switch (Singleton.GameManager.currentGameMode)
            {
                case GameMode.MISSION:
                    {
                        CallSpawnPlayer(1, PickRandomCollectibleIdFromList(playerPrefabIds));
                        CallEnemySpawn("Player2", 2, PickRandomCollectibleIdFromList(enemyPrefabIds), false);
                        // The opening enemy is counted, so killing it alone drops the count to 0
                        // and arms the quick replacement.
                        _iEnemiesCounter++;
                        break;
                    }

                default:
                    {
                        DebugUtils.LogError("No GameMode other than Mission is allowed for Kill X Enemies mission!");
                        return;
                    }
            }

            // From here the regular timer spawns one enemy every _fTimeToSpawnNext seconds until a
            // defeat, completion or scene change terminates it.
            _spawnTimer.OnScalableTimeElapsed += OnSpawnNextEnemy;
            _spawnTimer.Start(_fTimeToSpawnNext);
        }

        public override void PrepareToSceneChange()
        {
            base.PrepareToSceneChange();

            // Both timers are stopped and their handlers removed so that no spawn callback fires
            // after the scene changes.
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

        /// <summary>
        /// When timed, kills count only if made before the duration ends, and time running out
        /// fails the mission. Example: a target of 5 with 4 kills at expiry fails.
        /// </summary>
        public override MissionObjectiveStatus CheckObjectiveStatus()
        {
            if (IsMissionTimeLimited())
            {
                // Success is tested before the loss flag. With the target met and time left,
                // MISSION_DONE is returned even if player 1 has also died.
                if (Player1Score >= _iEnemiesToKill && GetPassedTimeInRound() < GetMissionDuration())
                {
                    return MissionObjectiveStatus.MISSION_DONE;
                }
                if (_iPlayer2Score > 0)
                {
                    return MissionObjectiveStatus.MISSION_FAILED;
                }
                if (GetPassedTimeInRound() >= GetMissionDuration())
                {
                    return MissionObjectiveStatus.MISSION_FAILED;
                }

                return MissionObjectiveStatus.MISSION_IN_PROGRESS;
            }

            // Untimed example: with a target of 5, 5 kills give MISSION_DONE, and 3 kills with no
            // death give MISSION_IN_PROGRESS.
            if (Player1Score >= _iEnemiesToKill)
            {
                return MissionObjectiveStatus.MISSION_DONE;
            }
            if (_iPlayer2Score > 0)
            {
                return MissionObjectiveStatus.MISSION_FAILED;
            }

            return MissionObjectiveStatus.MISSION_IN_PROGRESS;
        }

        #region Mission Specific
        protected override void LoadMissionDataFromConfigInternal(ConfigDataManager.MissionDescription missionDesc, bool isDailyMission = false)
        {
            base.LoadMissionDataFromConfigInternal(missionDesc, isDailyMission);
            // For this objective type, missionParameter is read as the number of kills needed.
            _iEnemiesToKill = missionDesc.missionParameter;
            _fTimeToSpawnNext = missionDesc.enemySpawnInterval;
        }

        /// <summary>
        /// Unlike the survive objective, this spawns with no end-time check; it stops only when the
        /// timers are stopped.
        /// </summary>
        private void OnSpawnNextEnemy()
        {
            Debug.Log("OnSpawnNextEnemy");
            CallEnemySpawn("Player2", 2, PickRandomCollectibleIdFromList(enemyPrefabIds), true);
            _iEnemiesCounter++;
            // Terminating before Start restarts the interval from zero, so regular spawns come a
            // full _fTimeToSpawnNext apart.
            _spawnTimer.Terminate();
            _spawnTimer.Start(_fTimeToSpawnNext);
        }

        private void OnImmediatlySpawnEnemy()
        {
            Debug.Log("OnImmediatlySpawnEnemy");
            CallEnemySpawn("Player2", 2, PickRandomCollectibleIdFromList(enemyPrefabIds), true);
            _iEnemiesCounter++;
            // Removing its own handler makes the 2 s timer one-shot. Restarting the regular timer
            // afterwards puts the next regular spawn a full interval after this one.
            _spawnImmediatlyTimer.OnScalableTimeElapsed -= OnImmediatlySpawnEnemy;
            _spawnImmediatlyTimer.Terminate();
            _spawnTimer.Terminate();
            _spawnTimer.Start(_fTimeToSpawnNext);
        }

        public int GetTargetKill()
        {
            // The kill target as loaded from the config; nothing changes it after construction.
            return _iEnemiesToKill;
        }

        public override void RestartObjective()
        {
            base.RestartObjective();
            // Stops regular spawning and zeroes the live count, so the next PrepareToNextRound
            // starts counting again from its opening enemy.
            _spawnTimer.Terminate();
            _iEnemiesCounter = 0;
        }
        #endregion
    }
    #endregion
}
