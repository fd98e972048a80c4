using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A player's score on the battle HUD.
/// </summary>
public class BattleScoreControl : MonoBehaviour
{
    public Text ScoreText;

    public void SetScore(int score)
    {
        ScoreText.text = score.ToString();
    }
}
