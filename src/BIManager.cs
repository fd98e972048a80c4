/*
 * Sends game analytics events to Flurry and GameAnalytics through a common wrapper base. BIManager
 * creates both backends in its constructor, but adds them to the wrapper list only when
 * InitInternal runs StartSession, and DeinitInternal empties the list again. The LogEvent
 * overloads turn an event value into its name with ToString and pass it, with an optional
 * parameter dictionary, to every wrapper in the list. StartEvent and EndEvent skip the list and
 * call the Flurry field directly as timed events. GameAnalytics has no parameter map, so its
 * wrapper folds the parameters into the event id.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// The only contract the LogEvent fan-out relies on, so each backend added to the list must
/// implement both overloads.
/// </summary>
public abstract class BIWrapper 
{
	public abstract void LogEvent(string eventName);
	public abstract void LogEvent(string eventName, Dictionary<string, string> parameters);
}


/// <summary>
/// Every Flurry-specific member defaults to an empty body, so a subclass overrides only the calls
/// it supports and any other call does nothing.
/// </summary>
public abstract class FlurryPluginWrapper : BIWrapper
{
	public virtual void StartSession(string apiKey) { }
	public virtual void LogEvent(string eventName, bool isTimed) { }
	public virtual void LogEventWithParameters(string eventName, Dictionary<string, string> parameters, bool isTimed) { }
	public virtual void EndTimedEvent(string eventName) { }
	public virtual void EndTimedEvent(string eventName, Dictionary<string, string> parameters) { }
	public virtual void SetSessionReportsOnCloseEnabled(bool sendSessionReportsOnClose) { }
	public virtual void SetSessionReportsOnPauseEnabled(bool setSessionReportsOnPauseEnabled) { }
	public virtual void LogError(string errorId, string message, string errorClass) { }
}


public class FlurryPluginAndroid : FlurryPluginWrapper
{
	public override void StartSession (string apiKey)
	{
		Prime31.FlurryAnalytics.startSession (apiKey, false);
	}

	public override void LogEvent(string eventName)
	{
		Prime31.FlurryAnalytics.logEvent (eventName, false);
	}

	public override void LogEvent(string eventName, Dictionary<string, string> parameters)
	{
		Prime31.FlurryAnalytics.logEvent (eventName, parameters, false);
	}
}


/// <summary>
/// BIManager's constructor creates FlurryPluginAndroid, not this class.
/// </summary>
public class FlurryPluginPrinter : FlurryPluginWrapper
{
	public override void StartSession (string apiKey)
	{
	}

	public override void LogEvent(string eventName)
	{
	}

	public override void LogEvent(string eventName, Dictionary<string, string> parameters)
	{
		string dict = string.Empty;

		// A null dictionary throws NullReferenceException here, as it does in the GameAnalytics
		// wrapper.
		foreach (KeyValuePair<string, string> item in parameters) 
		{
			dict += "Key = " + item.Key + ", Value = " + item.Value;
		}
	}

	public override void SetSessionReportsOnCloseEnabled(bool sendSessionReportsOnClose)
	{
	}
}


/// <summary>
/// Sends each event as a GameAnalytics design event.
/// </summary>
public class GameAnalyticsWrapper : BIWrapper
{
	public override void LogEvent(string eventName)
	{
		GameAnalyticsSDK.GameAnalytics.NewDesignEvent (eventName);
	}

	public override void LogEvent(string eventName, Dictionary<string, string> parameters)
	{
		// Parameters become colon-separated id segments. For example, "P2_FIGHT" with {Player1:
		// "Hero"} becomes "P2_FIGHT:Player1:Hero". With several entries, the segment order is the
		// dictionary's enumeration order.
		string result = eventName;

		foreach (KeyValuePair<string, string> item in parameters) 
		{
			result += ":" + item.Key + ":" + item.Value;
		}

		GameAnalyticsSDK.GameAnalytics.NewDesignEvent (result);

	}
}

/// <summary>
/// Manager for the Business intelligence.
/// </summary>
public class BIManager : BaseSingletonObject
{
	/// <summary>
	/// A default instance has null fields, which RestartCurrentFightEvent treats as having no event
	/// to restart.
	/// </summary>
	public struct FightEvent
	{
		public string gameMode;
		public string player1;
		public string player2;
		public string mapId;

		public FightEvent(string pGameMode, string pPlayer1, string pPlayer2, string pMapId)
		{
			gameMode = pGameMode;
			player1 = pPlayer1;
			player2 = pPlayer2;
			mapId = pMapId;
		}
	}

	#region State

	public enum STATE
	{
		MENU_LOTTERY,
		MENU_MAIN,

		QUICK_COMPLETED,
		QUICK_FAILED,

		SINGLE_MISSIONS,
		SINGLE_QUICK,
		SINGLE_KOTH,

		VERSUS_FIGHT,

		MISSION_FAILED_FREE,
		QUICK_FREE,
		KOTH_FREE,
	}

	#endregion


	#region Menu

	// Main

	public enum MENU_MAIN
	{
		MAIN_SETTINGS,
		MAIN_SINGLE,
		MAIN_VERSUS,
		MAIN_COLLECTIONS,
		MAIN_LOTTERY,
		MAIN_EVERYPLAY,
		MAIN_FREE,
		MAIN_SHOP,
		VOTE,
	}

	// Single sub menu

	public enum MENU_SINGLE
	{
		P1_MISSIONS_CLICK,
		P1_QUICK_CLICK,
		P1_KOTH_CLICK,
		P1_BACK,
	}

	// Versus sub menu

	public enum MENU_VERSUS
	{
		P2_FIGHT,
		P2_BACK,
	}

	// Collection sub menu

	public enum MENU_COLLECTIONS
	{
		COLLECTIONS_CHOOSE,
		COLLECTIONS_HEROES_ITEM_PRICE,
		COLLECTIONS_ARENAS_ITEM_PRICE,
		COLLECTIONS_HEROES_ITEM_BUY,
		COLLECTIONS_ARENAS_ITEM_BUY,
		COLLECTIONS_HEROES_ITEM_DESCRIPTION,
		COLLECTIONS_ARENAS_ITEM_DESCRIPTION,
		COLLECTIONS_BACK,
	}

	// Settings sub menu

	public enum MENU_SETTINGS
	{
		SETTINGS_SFX,
		SETTINGS_MUSIC
	}

	// Lottery sub menu

	public enum MENU_LOTTERY
	{
		LOTTERY_SPIN_SUCCESS,
		LOTTERY_SPIN_FAIL,
		LOTTERY_SPIN_LOW,
		LOTTERY_SPIN_FAIL_AD,
		LOTTERY_SPIN_FAIL_BACK,
		LOTTERY_BACK
	}

	// Shop sub menu

	public enum MENU_SHOP
	{
		SHOP_BACK,
		SHOP_NO_AD,
		SHOP_AD_REWARD,
	}

	#endregion


	#region Single

	#region Missions

	/// <summary>
	/// Player1, Player2 and MapName match the literal parameter names passed in
	/// RestartCurrentFightEvent.
	/// </summary>
	public enum EVENT_PARAMETERS
	{
		Mission,
		CampaignName,
		Player1,
		Player2,
		MapName,
	}

	public enum SINGLE_MISSIONS
	{
		MISSIONS_PLAY,
		MISSIONS_SKIP,
		MISSIONS_SKIP_NO_AD,
		MISSIONS_CAMPAIGN_CHOOSE,
		MISSIONS_CAMPAIGN_LOCKED_INFO,
		MISSIONS_BACK,
	}

	public enum MISSION_COMPLETED
	{
		MISSION_COMPLETED,
		MISSION_COMPLETED_REWARD,
		MISSION_COMPLETED_REWARD_AD,
		/// <summary>
		/// Several enums share member names such as WATCH_REPLAY. Because events are sent by
		/// ToString name, these arrive at the backends as the same event.
		/// </summary>
		WATCH_REPLAY,
	}

	public enum MISSION_FAILED
	{
		MISSION_FAILED,
		MISSION_FAILED_BACK,
		MISSION_REPEAT,
		WATCH_REPLAY,
		MISSION_FAILED_SKIP,
		MISSION_FAILED_FREE,
	}

	public enum MISSION_SKIP
	{
		ADS_P1_MISSION_SKIPPED,
		ADS_P1_MISSION_BACK,
	}

	#endregion

	#region Quick

	public enum SINGLE_QUICK
	{
		QUICK_FIGHT,
		QUICK_BACK,
	}

	public enum QUICK_COMPLETED
	{
		QUICK_FREE,
		QUICK_BACK,
		QUICK_REPEAT,
		WATCH_REPLAY,
		QUICK_LOTTERY
	}

	#endregion

	#region KOTH

	public enum SINGLE_KOTH
	{
		KOTH_FIGHT,
		KOTH_BACK,
	}

	public enum KOTH_COMPLETED
	{
		KOTH_FREE,
		KOTH_BACK,
		KOTH_REPEAT,
		WATCH_REPLAY,
		KOTH_LOTTERY,
		KOTH_SCORE,
	}

	#endregion

	#endregion


	#region Ammo produced

	public enum AMMO_PRODUCED_BAEVENT
	{
		AMMO_PRODUCED_BIG,
		AMMO_PRODUCED_FAST,
		AMMO_PRODUCED_CLUSTER,
		AMMO_PRODUCED_SPONGE,
		AMMO_PRODUCED_CHAIN,
		AMMO_PRODUCED_ROCKET,
		AMMO_PRODUCED_DELAY_CLUSTER,
		AMMO_PRODUCED_FIRE,
		AMMO_PRODUCED_BOOMERANG,
		AMMO_PRODUCED_CARPET
	}

	#endregion


	#region Pause

	public enum PAUSE
	{
		PAUSE_REPLAY,
		PAUSE_MENU,
	}

	#endregion

	#region ADDITIONAL

	public enum ADDITIONAL
	{
		FREE_SHOW,
		FREE_CLICKED,
	}

	#endregion

	/// <summary>
	/// Set in the constructor and used directly by StartEvent and EndEvent, so timed events do not
	/// depend on the wrapper list.
	/// </summary>
	FlurryPluginWrapper _flurryBAImplementation = null;
	GameAnalyticsWrapper _GAImplementation = null;

	/// <summary>
	/// Stays empty until StartSession runs. Wrappers receive each event in the order they were
	/// added.
	/// </summary>
	List<BIWrapper> biWrappers;

	public BIManager() : base()
	{
		biWrappers = new List<BIWrapper>();

		_flurryBAImplementation = new FlurryPluginAndroid();
		_GAImplementation = new GameAnalyticsWrapper ();
	}

	/// <summary>
	/// Holds a value of the STATE enum, unlike CurrentFightEvent, which holds a FightEvent struct.
	/// </summary>
	public STATE CurrentFightMode { get; set; }
	/// <summary>
	/// This is a struct property, so the getter returns a copy. To change a field, assign a whole
	/// new FightEvent.
	/// </summary>
	public FightEvent CurrentFightEvent { get; set; }

	~BIManager()
	{
		_GAImplementation = null;
		_flurryBAImplementation = null;
	}

	#region BaseSingletonObject implementation

	protected override void InitInternal()
	{
		// Runs the base setup before StartSession. Each call appends both wrappers again, so
		// running it twice without a deinit in between would send every event twice.
		base.InitInternal();

		StartSession();
	}

	protected override void DeinitInternal()
	{
		// After clearing, LogEvent reaches no backend, but StartEvent and EndEvent still call the
		// Flurry field.
		biWrappers.Clear();

		base.DeinitInternal();
	}

	#endregion

	void StartSession()
	{
		_flurryBAImplementation.StartSession ("YOUR_FLURRY_API_KEY");

		biWrappers.Add(_flurryBAImplementation);
		biWrappers.Add(_GAImplementation);
	}

	public void RestartCurrentFightEvent()
	{
		// Both null (the default struct) and "" count as no event.
		if( string.IsNullOrEmpty(CurrentFightEvent.gameMode) )
		{
			Debug.LogWarning ("NO EVENT TO RESTART");
			return;
		}

		// The string argument cannot satisfy the struct constraint of the generic overloads, so
		// this call binds to the string-named StartEvent.
		StartEvent( CurrentFightEvent.gameMode, "Player1", CurrentFightEvent.player1, "Player2", CurrentFightEvent.player2, "MapName", CurrentFightEvent.mapId);  

	}

	#region Event sender

	/// <summary>
	/// For an enum, ToString gives the member name, so MENU_MAIN.MAIN_SHOP is sent as "MAIN_SHOP".
	/// </summary>
	public void LogEvent<T>(T eventToLog) where T : struct
	{
		biWrappers.ForEach( delegate(BIWrapper biWrapper) 
		{
			biWrapper.LogEvent (eventToLog.ToString ());
		});
	}

	public void LogEvent<T>(T eventToLog, string parameterName, string parameterValue) where T : struct
	{
		// Each wrapper receives this same dictionary instance.
		Dictionary<string, string> parametersDict = new Dictionary<string, string>
		{
			{ parameterName, parameterValue }
		};

		biWrappers.ForEach( delegate(BIWrapper biWrapper) 
		{
			biWrapper.LogEvent (eventToLog.ToString (), parametersDict );
		});
	}

	public void LogEvent<T>(T eventToLog, string parameterName, string parameterValue, string parameterName2, string parameterValue2) where T : struct
	{
		// The collection initializer calls Add, so equal parameter names throw ArgumentException
		// and a null name throws ArgumentNullException.
		Dictionary<string, string> parametersDict = new Dictionary<string, string>
		{
			{ parameterName, parameterValue },
			{ parameterName2, parameterValue2 }
		};

		biWrappers.ForEach( delegate(BIWrapper biWrapper) 
		{
			biWrapper.LogEvent (eventToLog.ToString (), parametersDict );
		});
	}

	public void LogEvent<T>(T eventToLog, string parameterName, string parameterValue, string parameterName2, string parameterValue2, string parameterName3, string parameterValue3) where T : struct
	{
		Dictionary<string, string> parametersDict = new Dictionary<string, string>
		{
			{ parameterName, parameterValue },
			{ parameterName2, parameterValue2 },
			{ parameterName3, parameterValue3 }
		};

		biWrappers.ForEach( delegate(BIWrapper biWrapper) 
		{
			biWrapper.LogEvent (eventToLog.ToString (), parametersDict );
		});
	}

	/// <summary>
	/// Timed events go only to the Flurry wrapper, never to GameAnalytics.
	/// </summary>
	public void StartEvent<T>(T eventToStart) where T : struct
	{
		Debug.Log ("-> Start timed event: " + eventToStart.ToString ());

		_flurryBAImplementation.LogEvent (eventToStart.ToString (), true);
	}

	public void StartEvent<T>(T eventToStart, string parameterName, string parameterValue, string parameterName2, string parameterValue2, string parameterName3, string parameterValue3) where T : struct
	{
		Debug.Log ("-> Start timed event: " + eventToStart.ToString ());

		Dictionary<string, string> parametersDict = new Dictionary<string, string>
		{
			{ parameterName, parameterValue },
			{ parameterName2, parameterValue2 },
			{ parameterName3, parameterValue3 }
		};

		_flurryBAImplementation.LogEventWithParameters (eventToStart.ToString (), parametersDict, true);
	}

	/// <summary>
	/// Takes the event name as a string, for names held as data such as CurrentFightEvent.gameMode.
	/// </summary>
	public void StartEvent( string eventToStart, string parameterName, string parameterValue, string parameterName2, string parameterValue2, string parameterName3, string parameterValue3)
	{
		Debug.Log ("-> Start timed event: " + eventToStart.ToString ());

		Dictionary<string, string> parametersDict = new Dictionary<string, string>
		{
			{ parameterName, parameterValue },
			{ parameterName2, parameterValue2 },
			{ parameterName3, parameterValue3 }
		};

		_flurryBAImplementation.LogEventWithParameters (eventToStart, parametersDict, true);
	}

	public void StartEvent<T>(T eventToStart, string parameterName, string parameterValue, string parameterName2, string parameterValue2) where T : struct
	{
		Debug.Log ("-> Start timed event: " + eventToStart.ToString ());

		Dictionary<string, string> parametersDict = new Dictionary<string, string>
		{
			{ parameterName, parameterValue },
			{ parameterName2, parameterValue2 }
		};

		_flurryBAImplementation.LogEventWithParameters (eventToStart.ToString (), parametersDict, true);
	}

	/// <summary>
	/// The Flurry end call is keyed by the event name, so this must be the same value passed to
	/// StartEvent.
	/// </summary>
	public void EndEvent<T>(T eventToEnd) where T : struct
	{
		Debug.Log ("-> Stop timed event: " + eventToEnd.ToString ());

		_flurryBAImplementation.EndTimedEvent (eventToEnd.ToString ());
	}

	/// <summary>
	/// Ends an event started through the string overload, so the name must equal the one passed
	/// there.
	/// </summary>
	public void EndEvent(string eventToEnd)
	{
		Debug.Log ("-> Stop timed event: " + eventToEnd);

		_flurryBAImplementation.EndTimedEvent (eventToEnd);
	}

	#endregion
}
