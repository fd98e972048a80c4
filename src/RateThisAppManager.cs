/*
 * Counts play sessions and decides when to queue a rate-us popup. At init, the stored session
 * count goes up by one when the stored last-session date is before 2017 or at least two hours old.
 * Each scenario method checks that its scenario's stored state is false, plus its own thresholds.
 * If all pass, it asks RateUsPopup to show that scenario after the next scene change.
 */
using UnityEngine;

public class RateThisAppManager : BaseSingletonObject
{
	public enum RateUsScenarios
	{
		OTHER = 0,
		FIRST,
		SECOND,
		THIRD
	}

	private const int HOURS_TO_COUNT_NEW_SESSION = 2;

	//------------------------------------------------------------------
	
	public RateThisAppManager()
	{

	}

	//------------------------------------------------------------------

	protected override void InitInternal()
	{
		base.InitInternal();
		
		CalculateSessionCount();	
	}

	//------------------------------------------------------------------

	protected override void DeinitInternal()
	{
		base.DeinitInternal();

		
	}

	//------------------------------------------------------------------

	private void CalculateSessionCount()
	{
		System.DateTime datetime2017 = new System.DateTime(2017, 1, 1);
		// Any stored date earlier than 2017 counts as a new session at once, without the two-hour
		// check.
		if (Singleton.DataManager.ProfileManager.Viewer.GetLastSessionDate() < datetime2017)
        {
            Singleton.DataManager.ProfileManager.Writer.IncrementSessionCount();
            return;
        }

        System.DateTime datetimeUTCNow = System.DateTime.UtcNow;
        System.DateTime datetimeUTCLastSession = Singleton.DataManager.ProfileManager.Viewer.GetLastSessionDate();

		// UtcNow is compared directly with the stored date, so that date is expected in UTC.
		System.TimeSpan timespan = datetimeUTCNow - datetimeUTCLastSession;
		// The cast truncates: 1 h 59 min gives 1 (no new session), while 2 h 5 min gives 2 (new
		// session).
		int iTotalHours = (int)timespan.TotalHours;
		
		if (iTotalHours >= HOURS_TO_COUNT_NEW_SESSION)
            Singleton.DataManager.ProfileManager.Writer.IncrementSessionCount();
	}		

	//------------------------------------------------------------------

	public void RateUsFirstScenarioPotential()
	{
		// Needs at least 6 completed missions and 11 sessions, and, unlike the other scenarios,
		// has no 24-hour delay.
		if (Singleton.DataManager.ProfileManager.Viewer.RateUsScenarioState(RateUsScenarios.FIRST)==false && 
			Singleton.DataManager.ProfileManager.Viewer.GetCompletedMissionsCount()>5 &&
			Singleton.DataManager.ProfileManager.Viewer.GetSessionsCount()>10)
		{
			(Singleton.GuiManager.RateUsPopup as RateUsPopup).ShowPopupAfterSceneChange(RateUsScenarios.FIRST);
		}
	}

	//------------------------------------------------------------------

	public void RateUsSecondScenarioPotential()
	{
		// Needs at least 4 unlocked characters and 11 sessions, plus 24 hours since the last
		// rate-us date.
		if (Singleton.DataManager.ProfileManager.Viewer.RateUsScenarioState(RateUsScenarios.SECOND)==false && 
			Singleton.DataManager.ProfileManager.Viewer.GetPlayerCollectionFromCategory("characters").UnlockList.Count > 3 &&
			Singleton.DataManager.ProfileManager.Viewer.GetSessionsCount()>10)
		{
	        // Show Rate Us Popup after 24h from last rate us sro popup
	        System.DateTime datetimeUTCNow = System.DateTime.UtcNow;
	        System.DateTime datetimeUTCLastRateUs = Singleton.DataManager.ProfileManager.Viewer.GetRateUsLastDate();

			System.TimeSpan timespan = datetimeUTCNow - datetimeUTCLastRateUs;
			// Truncated to whole hours, so 23 h 59 min is still too soon.
			int iTotalHours = (int)timespan.TotalHours;

			if (iTotalHours >= 24) {
				(Singleton.GuiManager.RateUsPopup as RateUsPopup).ShowPopupAfterSceneChange(RateUsScenarios.SECOND);
			}
		}
	}

	//------------------------------------------------------------------

	public void RateUsThirdScenarioPotential() 
	{
		// Only the scenario state and the 24-hour gap are checked here.
		if (Singleton.DataManager.ProfileManager.Viewer.RateUsScenarioState(RateUsScenarios.THIRD)==false)
		{
			// Delay Category
	        System.DateTime datetimeUTCNow = System.DateTime.UtcNow;
	        System.DateTime datetimeUTCLastRateUs = Singleton.DataManager.ProfileManager.Viewer.GetRateUsLastDate();

			System.TimeSpan timespan = datetimeUTCNow - datetimeUTCLastRateUs;
			int iTotalHours = (int)timespan.TotalHours;

			if (iTotalHours >= 24) {
				(Singleton.GuiManager.RateUsPopup as RateUsPopup).ShowPopupAfterSceneChange(RateUsScenarios.THIRD);
			}
		}
	}

	//------------------------------------------------------------------

}
