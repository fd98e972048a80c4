/*
 * Runs the endless AI-versus-AI match shown behind the main menu. PrepareToNextRound spawns one AI
 * character for each side, picked at random from the mission's enemy list. Each reported defeat
 * starts that side's delay timer of 1.0, and when it elapses a fresh AI is spawned on the same
 * side, but only while the main menu scene is active. A flag per side and a timer per side hold
 * the pending respawn, and CheckObjectiveStatus never reports an end, so the match runs until the
 * scene closes.
 */
using UnityEngine;
using static DataManager;
public partial class GameManager : BaseSingletonObject
{
    #region MainMenuMatch
    public class MainMenuMatch : BaseObjectiveDescription
    {
        private const float SPAWN_NEW_PLAYER_DELAY = 1.0f;
        /// <summary>
        /// True from the moment a defeat is registered until the respawn runs. While it is set,
        /// further defeats on that side are ignored, so the elapsed handler is never attached
        /// twice.
        /// </summary>
        private bool redRespawn = false;
        private bool blueRespawn = false;

        private ScalableTimer _spawnRedTimer = new ScalableTimer();
        private ScalableTimer _spawnBlueTimer = new ScalableTimer();

        #region Setup and Init

        /// <summary>
        /// The type is forced to MAIN_MENU whatever the description's own mission type is.
        /// GameManager.CurrentObjective and ShouldCharacterBeRemoved rely on that value.
        /// </summary>
        public MainMenuMatch(ConfigDataManager.MissionDescription missionDescDataRef, bool isDailyMission = false)
        {
            LoadMissionDataFromConfigInternal(missionDescDataRef, isDailyMission);
            _currentObjective = ObjectiveType.MAIN_MENU;
        }

        /// <summary>
        /// Detaches both spawn handlers from their timers when the object is finalized.
        /// </summary>
        ~MainMenuMatch()
        {
            if (_spawnRedTimer != null)
            {
                _spawnRedTimer.OnScalableTimeElapsed -= OnSpawnRedPlayer;
            }
            if (_spawnBlueTimer != null)
            {
                _spawnBlueTimer.OnScalableTimeElapsed -= OnSpawnBluePlayer;
            }
        }
        #endregion

        /// <summary>
        /// Player 1 maps to the blue timer and player 2 to the red one. Any other number is
        /// ignored, and so is a second defeat on a side that is already waiting.
        /// </summary>
        public override void TryToRegisterPlayerDefeat(int player)
        {
            if (player == 1)
            {
                if (blueRespawn == false)
                {
                    blueRespawn = true;
                    _spawnBlueTimer.OnScalableTimeElapsed += OnSpawnBluePlayer;
                    _spawnBlueTimer.Start(SPAWN_NEW_PLAYER_DELAY);
                }
            }
            else if (player == 2)
            {
                if (redRespawn == false)
                {
                    redRespawn = true;
                    _spawnRedTimer.OnScalableTimeElapsed += OnSpawnRedPlayer;
                    _spawnRedTimer.Start(SPAWN_NEW_PLAYER_DELAY);
                }
            }
        }

        public override void PrepareToNextRound()
        {
            base.PrepareToNextRound();

            // GameManager.MainMenuSetup sets AI_VS_AI before creating this objective. In any other
            // mode nothing is spawned.
            switch (Singleton.GameManager.currentGameMode)
            {
                case GameMode.AI_VS_AI:
                    {
                        // The two picks are independent, so both sides can get the same character.
                        CallEnemySpawn("Player1", 1, PickRandomCollectibleIdFromList(enemyPrefabIds), false);
                        CallEnemySpawn("Player2", 2, PickRandomCollectibleIdFromList(enemyPrefabIds), false);
                        break;
                    }

                default:
                    {
                        DebugUtils.LogError("No GameMode other than AI_VS_AI is allowed for Main Menu mode!");
                        return;
                    }
            }
        }

        public override MissionObjectiveStatus CheckObjectiveStatus()
        {
            return MissionObjectiveStatus.MISSION_IN_PROGRESS;
        }
        #region Generic

        private void OnSpawnRedPlayer()
        {
            // Outside the main menu nothing changes: the handler stays attached and the side's
            // flag stays set.
            if (Singleton.ScenesManager.GetSceneType() == ScenesManager.ESceneType.SCENE_MAIN_MENU)
            {
                _spawnRedTimer.OnScalableTimeElapsed -= OnSpawnRedPlayer;
                CallEnemySpawn("Player2", 2, PickRandomCollectibleIdFromList(enemyPrefabIds), false);

                // The side can take a new defeat only after the timer is terminated and the flag
                // is cleared.
                _spawnRedTimer.Terminate();
                redRespawn = false;
            }
        }

        private void OnSpawnBluePlayer()
        {
            if (Singleton.ScenesManager.GetSceneType() == ScenesManager.ESceneType.SCENE_MAIN_MENU)
            {
                _spawnBlueTimer.OnScalableTimeElapsed -= OnSpawnBluePlayer;
                CallEnemySpawn("Player1", 1, PickRandomCollectibleIdFromList(enemyPrefabIds), false);

                _spawnBlueTimer.Terminate();
                blueRespawn = false;
            }
        }
        #endregion
    }
    #endregion
}
