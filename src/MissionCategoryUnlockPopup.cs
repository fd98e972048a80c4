/*
 * Shows a popup telling the player that a mission category has either just been unlocked or is
 * still locked. For a locked category it counts the missions still needed: a required count is
 * read from the config's category list and the player's completed count from the profile, and the
 * difference goes into the message. The category number is also turned into a stage label. OK
 * hides the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MissionCategoryUnlockPopup : BasePopup
{

	public Text	 PopupTitle;
	public Text  PopupMessage;


	// Use this for initialization
	protected override void Start ()
	{
		base.Start();

	}
	
	// Update is called once per frame
	protected override void Update ()
	{
		base.Update();
		
	}


	public void	 ShowPopupForUnlockedMissionCategory()
	{
		PopupTitle.text		= "New content!";
		PopupMessage.text	= "Congratulations!\nYou have just unlocked new mission levels.";

		ShowPopup();
	}

	/// <summary>
	/// Category 0 skips both lookups, so the message says 0 more missions. GetCampaignName also
	/// logs a warning for 0 and returns its fallback label.
	/// </summary>
	public void	 ShowPopupForLockedMissionCategory(int category)
	{
		int	countTotalInCategory		= 0;
		int	countCompletedTotalInCategory	= 0;

		if (category != 0)
		{
			List<DataManager.ConfigDataManager.MissionCategory>	missionCategories	= Singleton.DataManager.ConfigManager.Viewer.GetMissionCategoryList();
			
			// The required count is read from the entry at category + 1, while the completed count
			// at the next line uses the entry at category itself. The list therefore needs at
			// least category + 2 entries, or indexing throws.
			countTotalInCategory				= missionCategories[category + 1].missionCategoryUnlockCount;
			countCompletedTotalInCategory		= Singleton.DataManager.ProfileManager.Viewer.GetCompletedMissionsCountFromCategory(missionCategories[category].missionCategoryName);
		}

		PopupTitle.text		= "Missions locked!";
		// For example, a required count of 10 with 4 completed gives "Complete 6 more missions
		// from Stage 1" when category is 1.
		PopupMessage.text	= "Complete " + (countTotalInCategory - countCompletedTotalInCategory) + " more missions from " + GetCampaignName(category) + " to unlock new content.";

		ShowPopup();
	}

	private string GetCampaignName(int iCampaignID)
	{
		// Only IDs 1 to 3 map to a label. Any other ID logs a warning and returns a generic label.
		switch (iCampaignID)
		{
			case 1: return "Stage 1";
			case 2: return "Stage 2";
			case 3: return "Stage 3";
		}

		DebugUtils.LogWarning("MissionCategoryUnlockPopup:GetCampaignName - Wrong Camaign ID");
		return "Campaign #";
    }

	protected override void OnButtonAction(ButtonTriggerControl.ButtonActionType actionType, GameObject buttonGO)
	{
		base.OnButtonAction(actionType, buttonGO);
		if (actionType == ButtonTriggerControl.ButtonActionType.POINTER_UP)
		{
			switch (buttonGO.name)
			{
				case "ButtonOK":
					HidePopup(0.2f);
					break;
				default:
					if (buttonGO.name != "ButtonClose")
					{
						DebugUtils.LogWarning("Button " + buttonGO.name + " is not added to list!");
					}
					break;
			}
		}
	}
}
