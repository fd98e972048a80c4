/*
 * Drives the tutorial scene. PrepareToNextRound spawns the single player character "Rey" as player
 * 1, and only in TUTORIAL mode, which GameManager.TutorialSetup sets. Defeats are ignored, and the
 * status always reads in progress.
 */
using UnityEngine;

public partial class GameManager : BaseSingletonObject
{
    #region Tutorial Char KnowHow
    public class TutorialKnowHow : BaseObjectiveDescription
    {
        #region Setup and Init
        public TutorialKnowHow()
        {
            _currentObjective = ObjectiveType.TUTORIAL;
        }

        ~TutorialKnowHow()
        { }

        #endregion

        #region Virtuals
        /// <summary>
        /// Deaths never change the tutorial's state.
        /// </summary>
        public override void TryToRegisterPlayerDefeat(int player)
        {
        }

        public override void PrepareToNextRound()
        {
            base.PrepareToNextRound();
            switch (Singleton.GameManager.currentGameMode)
            {
                case GameMode.TUTORIAL:
                    {
                        //Spawn P1 Player
                        CallSpawnPlayer(1, "Rey");
                        break;
                    }

                default:
                    {
                        DebugUtils.LogError("No GameMode other than AI_VS_AI is allowed for Main Menu mode!");
                        return;
                    }
            }
        }

        /// <summary>
        /// The objective never reports done or failed, so GameManager never raises a mission result
        /// from it.
        /// </summary>
        public override MissionObjectiveStatus CheckObjectiveStatus()
        {
            return MissionObjectiveStatus.MISSION_IN_PROGRESS;
        }
        #endregion
    }
    #endregion
}
