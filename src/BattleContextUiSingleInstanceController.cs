/*
 * One HUD layout variant, tagged by BattleUI with the objective layout it serves.
 * BattleContextUiController activates it and calls its setters. Each setter checks its own
 * serialized reference for null and does nothing when it is missing, so the same class serves
 * layouts without a timer, counters, faces or win panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleContextUiSingleInstanceController : MonoBehaviour {

    public enum TypeOfBattleUi {
        NONE,
        NOT_SET,
        ONLY_TIMER,
        X_OF_Y,
        PLAYER_VS_PLAYER,
        PLAYER_VS_PLAYER_TIMER,
        KILL_COUNTER,
        KILL_COUNTER_TIMER

    }

    /// <summary>
    /// Matched by BattleContextUiController when choosing the active panel. The NOT_SET default
    /// equals the type given to unmapped objectives.
    /// </summary>
    public TypeOfBattleUi BattleUI = TypeOfBattleUi.NOT_SET;

    [SerializeField]
    protected GameObject PlayerOneScore;
    [SerializeField]
    protected GameObject PlayerTwoScore;

    [SerializeField]
    protected BattleTimeSetter Timer;
    [SerializeField]
    protected Text KillCounter;

    [SerializeField]
    protected Text ObjectiveCounter;

    [SerializeField]
    protected Text ObjectiveTarget;

    [SerializeField]
    protected Image PlayerOneFace;

    [SerializeField]
    protected Image PlayerTwoFace;

    [SerializeField]
    protected GameObject PlayerWinPanel;

    [SerializeField]
    protected Color PlayerOneScoreColor;
    [SerializeField]
    protected Color PlayerOneScoreShadowColor;
    [SerializeField]
    protected Color PlayerTwoScoreColor;
    [SerializeField]
    protected Color PlayerTwoScoreShadowColor;

    /// <summary>
    /// iPlayerID is 0-based: 0 is player one, 1 is player two, and other values change nothing. The
    /// score object needs a BattleScoreControl.
    /// </summary>
    public void SetPlayerScore(int iPlayerID, int score) {
        if (iPlayerID == 0 && PlayerOneScore != null && PlayerOneScore.GetComponent<BattleScoreControl>() != null) {
            PlayerOneScore.GetComponent<BattleScoreControl>().SetScore(score);
        }
        if (iPlayerID == 1 && PlayerTwoScore != null && PlayerTwoScore.GetComponent<BattleScoreControl>() != null) {
            PlayerTwoScore.GetComponent<BattleScoreControl>().SetScore(score);
        }
    }

    /// <summary>
    /// When the mission is not time limited, the timer is hidden and the value is ignored.
    /// </summary>
    public void SetTimer(float time) {
        if (Timer != null) {
            if (Singleton.GameManager.CurrentObjective.IsMissionTimeLimited()) {
                Timer.gameObject.SetActive(true);
                Timer.SetTime(time);
            } else {
                Timer.gameObject.SetActive(false);
            }
        }
    }

    public void SetKillCounter(int count) {
        if (KillCounter != null) {
            KillCounter.text = count + "";
        }
    }

    public void SetObjectiveCounter(int current, int target) {
        if (ObjectiveCounter != null) {
            ObjectiveCounter.text = current + "";
        }
        if (ObjectiveTarget != null) {
            ObjectiveTarget.text = target + "";

        }
    }

    public void SetFace(int playerNumber, string characterId) {
        // playerNumber is 1-based here; values other than 1 or 2 do nothing.
        switch (playerNumber) {
            case 1:
                if (PlayerOneFace != null) {
                    // Resources.Load returns null when no sprite exists at this path, leaving the
                    // face without a sprite.
                    Sprite faceSprite = Resources.Load<Sprite>(DataManager.PathData.CharacterPartsPath + characterId + "/Head");

                    PlayerOneFace.sprite = faceSprite;

                    PlayerOneFace.SetNativeSize();
                }
                break;
            case 2:
                if (PlayerTwoFace != null) {
                    Sprite faceSprite = Resources.Load<Sprite>(DataManager.PathData.CharacterPartsPath + characterId + "/Head");

                    PlayerTwoFace.sprite = faceSprite;

                    PlayerTwoFace.SetNativeSize();
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// A banner shows only while the mission is still in progress, so the round that ends the
    /// mission shows none. Player 1 uses index 0 and player 2 index 1, each with its own colours.
    /// </summary>
    public void OnPvPMatchRoundEnd(GameManager.BaseObjectiveDescription.ObjectiveResult roundResult) {
        if(PlayerWinPanel ==null) {
            return;
        }
        if (Singleton.GameManager.CurrentObjective.CheckObjectiveStatus() != GameManager.BaseObjectiveDescription.MissionObjectiveStatus.MISSION_IN_PROGRESS) {
            return;
        }
        if (roundResult == GameManager.BaseObjectiveDescription.ObjectiveResult.PLAYER_1_SCORE) {
            PlayerWinPanel.gameObject.SetActive(true);
            PlayerWinPanel.GetComponent<EndRoundPlanelControl>().ShowEndRoundPanel(0, "Player 1 Scores!", PlayerOneScoreColor, PlayerOneScoreShadowColor);


        } else if (roundResult == GameManager.BaseObjectiveDescription.ObjectiveResult.PLAYER_2_SCORE) {
            PlayerWinPanel.gameObject.SetActive(true);
            PlayerWinPanel.GetComponent<EndRoundPlanelControl>().ShowEndRoundPanel(1, "Player 2 Scores!", PlayerTwoScoreColor, PlayerTwoScoreShadowColor);

        }

    }

    public void HidePlayerWinPanel() {
        if(PlayerWinPanel == null) {
            return;
        }
        PlayerWinPanel.gameObject.SetActive(false);
    }


}
