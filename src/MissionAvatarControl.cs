/*
 * Mission card that fills its name, reward and objective text from a mission description and shows
 * a tick or a lock panel based on the mission's status in the player profile. SetAvatar does
 * nothing here; cards are filled through SetMissionAvatar.
 */
using UnityEngine;
using UnityEngine.UI;
using static DataManager;

public class MissionAvatarControl : ItemAvatarControl
{
    public Text MissionName;
    public Text MissionPrize;
    public Text MissionObjectiveDesc;
    public Image MissionCompleteTickSprite;
    public GameObject MissionLockedPanel;


    /// <summary>
    /// Left empty because mission cards take a full description through SetMissionAvatar.
    /// </summary>
    public override void SetAvatar(string avatarID, bool isAvailable)
    {

    }

    protected override void Update()
    {
        base.Update();

        if (transform.localScale.x == 1.0f)
        {
            canTick = true;
        }
    }

    public void SetMissionAvatar(ConfigDataManager.MissionDescription missionDesc)
    {

        // The status comes from the profile, not from the description. A status not listed below
        // leaves the lock panel, tick and prize text as they were.
        switch (Singleton.DataManager.ProfileManager.Viewer.GetMissionStatus(missionDesc.missionId))
        {
            case ProfileDataManager.MissionStatusEnum.COMPLETED:
            {
                MissionLockedPanel.SetActive(false);
                MissionCompleteTickSprite.gameObject.SetActive(true);

                // Completed missions show the replay reward; all other statuses show the first
                // play reward.
                MissionPrize.text = missionDesc.replayReward.ToString();

                break;
            }
            case ProfileDataManager.MissionStatusEnum.UNLOCKED:
            case ProfileDataManager.MissionStatusEnum.SKIPPED:
            {
                MissionLockedPanel.SetActive(false);
                MissionCompleteTickSprite.gameObject.SetActive(false);

                MissionPrize.text = missionDesc.firstPlayReward.ToString();

                break;
            }
            case ProfileDataManager.MissionStatusEnum.LOCKED:
            {
                MissionLockedPanel.SetActive(true);
                MissionPrize.text = missionDesc.firstPlayReward.ToString();
                MissionCompleteTickSprite.gameObject.SetActive(false);

                break;
                
            }
        }


        MissionName.text = missionDesc.missionName;
        MissionObjectiveDesc.text = GetObjectiveDescription(missionDesc.missionType, missionDesc.missionTime, missionDesc.missionParameter);
    }

    /// <summary>
    /// Turns a mission type and its numbers into display text. An unrecognized type returns the
    /// placeholder text unchanged.
    /// </summary>
    private string GetObjectiveDescription(string missionType, int missionTime, int missionParam)
    {
        string missionDesc = "KILL XX AND DO XXXX TO XXXXX";

        switch (missionType)
        {
            case "winGame":
            {
                missionDesc = "WIN A GAME BY EARNING " + missionParam + " POINTS";
                break;
            }
            case "surviveXseconds":
            {
                missionDesc = "SURVIVE " + missionTime + " SECONDS";
                break;
            }
            case "killXenemies":
            {

                // A time of zero means no time limit. Parameter 10 with time 0 gives "DEFEAT 10
                // ENEMIES", and with time 30 gives "DEFEAT 10 ENEMIES IN 30 SECONDS".
                if (missionTime == 0)
                {
                    missionDesc = "DEFEAT " + missionParam + " ENEMIES";
                }
                else
                {
                    missionDesc = "DEFEAT " + missionParam + " ENEMIES IN " + missionTime + " SECONDS";
                }

                break;
            }
            case "winGameNoDying":
            {
                missionDesc = "WIN A GAME WITHOUT DEFEAT BY EARNING " + missionParam + " POINTS";
                break;
            }

        }

        return missionDesc;
    }
}
