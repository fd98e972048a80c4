using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The battle HUD clock: shows a time in seconds as minutes and seconds, rounded up, e.g. 61.2
/// shows "1:02".
/// </summary>
public class BattleTimeSetter : MonoBehaviour
{
    public Text TimeText;

    public void SetTime(float time)
    {
        int seconds = Mathf.CeilToInt(Mathf.Max(0.0f, time));
        TimeText.text = (seconds / 60) + ":" + (seconds % 60).ToString("00");
    }
}
