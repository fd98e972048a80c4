/*
 * Runs a survive-the-timer mission. The constructor loads the config, including the spawn
 * interval. PrepareToNextRound spawns player 1 and one enemy and arms the regular spawn timer. The
 * two ScalableTimer callbacks then keep adding enemies while time remains and the player is alive.
 * TryToRegisterPlayerDefeat takes every death: the player's death stops spawning and fails the
 * mission, while an enemy death lowers the living-enemy count and, at zero, swaps the regular
 * timer for a 2 second replacement.
 */
using UnityEngine;
using static DataManager;

public partial class GameManager : BaseSingletonObject
{
    #region Survive X Seconds
    /// <summary>
    /// The player has to outlast the mission timer while enemies spawn at a configured interval.
    /// One player death fails the mission.
    /// </summary>
    public class SurviveObjective : BaseObjectiveDescription
    {
        /// <summary>
        /// Enemies spawned by this objective and not yet killed. Each spawn adds one and each
        /// non-player defeat removes one; RestartObjective sets it back to zero.
        /// </summary>
        private int _iEnemiesCounter;
        /// <summary>
        /// Game seconds between the last living enemy dying and its replacement spawning.
        /// </summary>
        private const float IMMEDIATLY_SPAWN_NEW_ENEMY_TIME = 2.0f;
        /// <summary>
        /// 30 applies only until config overwrites it during construction.
        /// </summary>
        private float _fTimeToSpawnNext = 30;
        private ScalableTimer _spawnTimer = new ScalableTimer();
        /// <summary>
        /// Its handler is attached only when the enemy count drops to zero, and it detaches itself
        /// when it fires.
        /// </summary>
        private ScalableTimer _spawnImmediatlyTimer = new ScalableTimer();



        #region Setup and Init

        public SurviveObjective(ConfigDataManager.MissionDescription missionDescDataRef, bool isDailyMission = false)
        {
            LoadMissionDataFromConfigInternal(missionDescDataRef, isDailyMission);

            _currentObjective = ObjectiveType.SURVIVE_X_SECONDS;
            _iPlayer1Score = 0;
            _iPlayer2Score = 0;
        }

        /// <summary>
        /// A running timer stays in ScalableTimer's static list, and its event holds this
        /// objective, so this finalizer can run only after both timers have stopped.
        /// </summary>
        ~SurviveObjective()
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
        #endregion

        #region Virtuals

        /// <summary>
        /// Ignored after a loss or once time is up, so deaths after the end do not change the
        /// outcome. This reads objectiveTimer directly, so the timer must exist; only a positive
        /// missionTime creates it.
        /// </summary>
        public override void TryToRegisterPlayerDefeat(int player)
        {
            if (Player2Score > 0 || objectiveTimer.GetTimeToEnd() <= 0.0f)
            {
                return;
            }

            // Player 1 is the one who must survive; any other number counts as an enemy death.
            if (player == 1)
            {
                // This counts player deaths, so from here on the guard above ignores later defeats
                // and ShouldNewEnemySpawn refuses spawns.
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
                _iPlayer1Score++;
                CallObjectiveUpdate(ObjectiveResult.PLAYER_1_SCORE);

                // When the last living enemy dies, the regular spawn is cancelled and a
                // replacement arrives 2 seconds later.
                _iEnemiesCounter--;

                // Example with a 30 second interval: the only enemy dies 12 seconds into the
                // interval, the replacement spawns 2 seconds later, and the next regular spawn
                // comes 30 seconds after that.
                if (_iEnemiesCounter == 0)
                {
                    _spawnImmediatlyTimer.OnScalableTimeElapsed += OnImmediatlySpawnEnemy;
                    _spawnImmediatlyTimer.Start(IMMEDIATLY_SPAWN_NEW_ENEMY_TIME);
                    // Cleared so the regular and the replacement spawns do not both fire;
                    // OnImmediatlySpawnEnemy restarts it.
                    _spawnTimer.Terminate();
                }
            }
        }

        public override void PrepareToNextRound()
        {
            base.PrepareToNextRound();


            switch (Singleton.GameManager.currentGameMode)
            {
                case GameMode.MISSION:
                    {
                        CallSpawnPlayer(1, PickRandomCollectibleIdFromList(playerPrefabIds));
                        CallEnemySpawn("Player2", 2, PickRandomCollectibleIdFromList(enemyPrefabIds), false);
                        _iEnemiesCounter++;
                        break;
                    }

                default:
                    {
                        DebugUtils.LogError("No GameMode other than Mission is allowed for Kill X Enemies mission!");
                        return;
                    }
            }

            // Runs after the switch, so modes other than MISSION never arm spawning.
            _spawnTimer.OnScalableTimeElapsed += OnSpawnNextEnemy;
            _spawnTimer.Start(_fTimeToSpawnNext);
        }

        public override void PrepareToSceneChange()
        {
            base.PrepareToSceneChange();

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
        /// Done needs the full duration passed with no player death; a death at any time fails.
        /// </summary>
        public override MissionObjectiveStatus CheckObjectiveStatus()
        {
            // Reaching the duration counts as done only with no player death; after a death the
            // check below reports failure instead.
            if (objectiveTimer.GetTimePassed() >= GetMissionDuration())
            {
                if (_iPlayer2Score == 0)
                {
                    return MissionObjectiveStatus.MISSION_DONE;
                }
            }
            if (_iPlayer2Score > 0)
            {
                return MissionObjectiveStatus.MISSION_FAILED;
            }

            return MissionObjectiveStatus.MISSION_IN_PROGRESS;
        }
        #endregion

        #region Generic
        /// <summary>
        /// Both timer callbacks ask this before spawning, but they decide on rescheduling by
        /// themselves.
        /// </summary>
        private bool ShouldNewEnemySpawn()
        {
            bool shouldNewEnemySpawn = true;
            if (objectiveTimer.GetTimeToEnd() <= 0.0f)
            {
                shouldNewEnemySpawn = false;
            }
            if (_iPlayer2Score > 0)
            {
                shouldNewEnemySpawn = false;
            }

            return shouldNewEnemySpawn;
        }
        #endregion

        #region Mission Specific
        protected override void LoadMissionDataFromConfigInternal(ConfigDataManager.MissionDescription missionDesc, bool isDailyMission = false)
        {
            base.LoadMissionDataFromConfigInternal(missionDesc, isDailyMission);
            // Runs from the constructor, so the interval is in place before PrepareToNextRound
            // starts the timer.
            _fTimeToSpawnNext = missionDesc.enemySpawnInterval;
        }

        /// <summary>
        /// Reschedules only if a full interval still fits. With a 10 second interval and 8 seconds
        /// left, spawning stops.
        /// </summary>
        private void OnSpawnNextEnemy()
        {
            if (ShouldNewEnemySpawn())
            {
                CallEnemySpawn("Player2", 2, PickRandomCollectibleIdFromList(enemyPrefabIds), true);
                _iEnemiesCounter++;
            }

            _spawnTimer.Terminate();
            // With a 10 second interval and 25 seconds left, the timer restarts, fires at 15 left,
            // restarts again, and stops after firing at 5 left.
            if (_fTimeToSpawnNext < objectiveTimer.GetTimeToEnd())
            {
                _spawnTimer.Start(_fTimeToSpawnNext);
            }
        }

        private void OnImmediatlySpawnEnemy()
        {
            if (ShouldNewEnemySpawn())
            {
                CallEnemySpawn("Player2", 2, PickRandomCollectibleIdFromList(enemyPrefabIds), true);
                _iEnemiesCounter++;
            }

            // Detached here because each drop of the enemy count to zero attaches it again; left
            // attached, it would run twice on the next replacement.
            _spawnImmediatlyTimer.OnScalableTimeElapsed -= OnImmediatlySpawnEnemy;
            _spawnImmediatlyTimer.Terminate();
            // The regular interval restarts from the replacement spawn, not from the earlier
            // regular spawn.
            _spawnTimer.Terminate();
            if (_fTimeToSpawnNext < objectiveTimer.GetTimeToEnd())
            {
                _spawnTimer.Start(_fTimeToSpawnNext);
            }
        }

        public override void RestartObjective()
        {
            base.RestartObjective();
            _iEnemiesCounter = 0;
            // Only the regular timer is cleared; PrepareToNextRound starts it again with the full
            // interval.
            _spawnTimer.Terminate();
        }
        #endregion
    }
    #endregion
}
