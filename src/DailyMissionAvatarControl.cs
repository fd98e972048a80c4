/*
 * Fills a daily-mission card from a profile mission description. The mission status toggles the
 * locked panel and the completion tick and sets the reward label. The mission's mod value is then
 * mapped to a display name and a booster icon. The objective text is built from the mission type,
 * time and parameter. The inherited SetAvatar does nothing here, so callers fill the card only
 * through SetDailyMissionAvatar. Update adds a rule that enables ticking once the card's scale
 * reaches 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyMissionAvatarControl : ItemAvatarControl 
{ 	
	public Text MissionName;
	public Text MissionPrize;
	public Text MissionObjectiveDesc;
	
	public Image MissionCompleteTickSprite;
	public Image MissionModSprite;
	
	public GameObject MissionLockedPanel;

	/// <summary>
	/// Left empty, so the base avatar path draws nothing on this card.
	/// </summary>
	public override void SetAvatar( string avatarID , bool isAvailable )
	{

	}

    protected override void Update()
	{
		base.Update();
		
		//当动画执行完成之后执行可以单击
		if (this.transform.localScale.x == 1)
		{
			canTick = true;
		}
	}

	public void SetDailyMissionAvatar( DataManager.ProfileDataManager.DailyMissionDescription missionDesc )
	{
		// A status other than COMPLETED or UNLOCKED changes neither the panel, the tick nor the
		// prize, so a reused card keeps its earlier values.
		switch (( DataManager.ProfileDataManager.MissionStatusEnum )missionDesc.missionStatus )
		{
		case DataManager.ProfileDataManager.MissionStatusEnum.COMPLETED:
			MissionLockedPanel.SetActive (true);
			MissionCompleteTickSprite.gameObject.SetActive (true);
			MissionPrize.text = missionDesc.missionDescription.firstPlayReward.ToString();
			break;

		case DataManager.ProfileDataManager.MissionStatusEnum.UNLOCKED:
			MissionLockedPanel.SetActive (false);
			MissionCompleteTickSprite.gameObject.SetActive (false);
			MissionPrize.text = missionDesc.missionDescription.firstPlayReward.ToString();
            break;
		
		}	

		// Name, objective and icon are set for every status, after the switch.
		MissionName.text = ResolveModName((GameManager.BaseObjectiveDescription.ObjectiveMod)missionDesc.missionDescription.missionMod );
		MissionObjectiveDesc.text = GetObjectiveDescription(missionDesc.missionDescription.missionType,missionDesc.missionDescription.missionTime,missionDesc.missionDescription.missionParameter );
		MissionModSprite.sprite = ResolveModSprite( (GameManager.BaseObjectiveDescription.ObjectiveMod)missionDesc.missionDescription.missionMod ); 
	}

	private string GetObjectiveDescription( string missionType , int missionTime , int missionParam )
	{
		// An unrecognised mission type returns this placeholder unchanged.
		string result = "KILL XX AND DO XXXX TO XXXXX";
		
		switch( missionType )
		{
		case "killXenemies":
            // A time of 0 means no time limit. With parameter 10, time 0 gives "DEFEAT 10
            // ENEMIES", and time 60 gives "DEFEAT 10 ENEMIES IN 60 SECONDS".
            if (missionTime == 0) {
                result = "DEFEAT " + missionParam + " ENEMIES";
            }
            else {
				result = "DEFEAT " + missionParam + " ENEMIES IN " + missionTime + " SECONDS";
            }
			break;
		// Only the time is used; the parameter is ignored for this type.
		case "surviveXseconds":
			result = "SURVIVE " +  missionTime + " SECONDS";
			break;
		case "winGameNoDying":
			result = "WIN A GAME WITHOUT DEFEAT BY EARNING " + missionParam + " POINTS";
			break;
		case "winGame":
			result = "WIN A GAME BY EARNING " + missionParam +" POINTS";
			break;
		}
		
		return result;
	}
	
	
	private Sprite ResolveModSprite( GameManager.BaseObjectiveDescription.ObjectiveMod objectiveMod )
	{
		// Each mod maps to a booster icon, and REVERSED_CONTROLS uses the INVERT_STEER booster.
		switch( objectiveMod )
		{
		case GameManager.BaseObjectiveDescription.ObjectiveMod.DEADLY_TOUCH:
			return Resources.Load<Sprite>( DataManager.PathData.BoosterIconsPath + Singleton.ItemManager.GetBoosterName( ItemManager.Booster.DEADLY_TOUCH ) );
		case GameManager.BaseObjectiveDescription.ObjectiveMod.REVERSED_CONTROLS:
			return Resources.Load<Sprite>( DataManager.PathData.BoosterIconsPath + Singleton.ItemManager.GetBoosterName( ItemManager.Booster.INVERT_STEER ) );
		case GameManager.BaseObjectiveDescription.ObjectiveMod.SHIELD:
			return Resources.Load<Sprite>( DataManager.PathData.BoosterIconsPath + Singleton.ItemManager.GetBoosterName( ItemManager.Booster.SHIELD ) );
		case GameManager.BaseObjectiveDescription.ObjectiveMod.SLOW_DOWN:
			return Resources.Load<Sprite>( DataManager.PathData.BoosterIconsPath + Singleton.ItemManager.GetBoosterName( ItemManager.Booster.SLOW_DOWN ) );
		case GameManager.BaseObjectiveDescription.ObjectiveMod.SPEED_UP:
			return Resources.Load<Sprite>( DataManager.PathData.BoosterIconsPath + Singleton.ItemManager.GetBoosterName( ItemManager.Booster.SPEED_UP ) );
		}
		
		// Any other mod leaves the image with no sprite.
		return null;
	} 
	
	
	private string ResolveModName( GameManager.BaseObjectiveDescription.ObjectiveMod objectiveMod )
	{
		
		switch( objectiveMod )
		{
		case GameManager.BaseObjectiveDescription.ObjectiveMod.DEADLY_TOUCH:
			return "DEADLY TOUCH";
		case GameManager.BaseObjectiveDescription.ObjectiveMod.REVERSED_CONTROLS:
			return "REVERSED CONTROLS";
		case GameManager.BaseObjectiveDescription.ObjectiveMod.SHIELD:
			return "SHIELD";
		case GameManager.BaseObjectiveDescription.ObjectiveMod.SLOW_DOWN:
			return "SLOW DOWN";
		case GameManager.BaseObjectiveDescription.ObjectiveMod.SPEED_UP:
			return "SPEED UP";
		}
		
		// Mods without a case show "NONE".
		return "NONE";
	}	
	
	
}
