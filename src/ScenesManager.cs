/*
 * Drives scene changes as a state machine that advances one step per Update call. ChangeScene and
 * LoadSceneAdditively only record a target. From IDLE, a full change shows the curtain, unloads
 * the current scene and leftover battle GUI or battle-menu scenes, and preloads those extras when
 * the target needs them. It then loads the target additively, makes it active and hides the
 * curtain again. OnSceneClose and OnSceneLoad fire with BEGIN and END phases around these steps.
 * SetCurtainScriptReference must be called before the first full change, because the curtain steps
 * use the reference without a check.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

public class ScenesManager : BaseSingletonObject
{
	public enum ESceneType
	{
		SCENE_NONE,
		SCENE_INIT,
		SCENE_SHARED,
		SCENE_BATTLE_GUI,
		SCENE_MAIN_MENU,
		SCENE_BATTLE,
		SCENE_BATTLE_MENU,
		SCENE_MISSIONS,
		SCENE_LOTTERY,
		SCENE_KOTH,
		SCENE_MATCH_PREPARE,
		SCENE_CHOOSE_GAME_MODE,
		SCENE_COLLECTIONS,
		SCENE_EMPTY,
		SCENE_SHOP,
		SCENE_TUTORIAL,
		SCENE_DAILY_MISSIONS
	}

	public enum EApplicationLaunchType
	{
		IS_FIRST_LAUNCH,
		IS_PAUSED,
		IS_LAUNCH_FROM_BACKGROUND
	}

	private enum EState
	{
		IDLE,
		CURTAIN_FADE_IN,
		WAIT_FOR_CURTAIN_FADE_IN,
		PRE_CLOSE,
		CLOSE,
		PREPARE_ADDITIONAL_DATA,
		PREPARE_DATA_PROGRESS,
		LOAD,
		LOADING,
		POST_LOAD_BEGIN,
		POST_LOAD_PROGRESS,
		POST_LOAD_END,		
		CURTAIN_FADE_OUT,
		WAIT_ONE_FRAME_AND_CALL_END
	}
	
	public enum LevelStatePhase
	{
		BEGIN,
		END
	}
	
	/// <summary>
	/// Starts as IS_FIRST_LAUNCH; OnApplicationPause moves it to IS_PAUSED and then to
	/// IS_LAUNCH_FROM_BACKGROUND, and it never returns to first launch.
	/// </summary>
	public EApplicationLaunchType ApplicationLaunchType {get; private set;}
	
	public delegate void LevelStateCallback( ESceneType scene, LevelStatePhase phase );
	/// <summary>
	/// Empty handlers let Update raise both events without null checks.
	/// </summary>
	public event LevelStateCallback OnSceneLoad = new LevelStateCallback((ESceneType a, LevelStatePhase b) => {} );
	public event LevelStateCallback OnSceneClose = new LevelStateCallback((ESceneType a, LevelStatePhase b) => {} );
	
    private EState _state;
    /// <summary>
    /// SCENE_NONE means no pending request; IDLE polls this field every frame.
    /// </summary>
    private ESceneType _targetSceneToLoad;
	private ESceneType _currentScene;
	private ESceneType _activeScene;
	/// <summary>
	/// The scene that _currentScene is set back to once an additive load finishes.
	/// </summary>
	private ESceneType _restoreActiveScene;
	private BaseCurtainControl _curtainScript;

    private AsyncOperation _sceneLoadOperation;

    /// <summary>
    /// GetSceneName returns this name for both SCENE_BATTLE and SCENE_BATTLE_MENU. It is set from
    /// the pending name for battles, or from MainMenuSetup for the menu battle.
    /// </summary>
    private string _sBattleSceneName = string.Empty;
    /// <summary>
    /// Battle name held from ChangeScene until PREPARE_ADDITIONAL_DATA promotes or clears it.
    /// </summary>
    private string _sNextBattleSceneName = string.Empty;
    private string _sCurrentSceneName = string.Empty;

    private AsyncOperation _battleGUISceneLoadOperation;
    private AsyncOperation _battleMainMenuSceneLoadOperation;

    /// <summary>
    /// Set while the extra GUI or menu scene loads; PREPARE_DATA_PROGRESS waits until both are
    /// false.
    /// </summary>
    private bool _bBattleGUISceneIsLoading;
    private bool _bBattleMenuSceneIsLoading;
	
	//--------------------------------------------------------------------------------------------

	public ScenesManager() :
		base()
	{
		_currentScene = ESceneType.SCENE_INIT;
		_targetSceneToLoad = ESceneType.SCENE_NONE;
		ApplicationLaunchType = EApplicationLaunchType.IS_FIRST_LAUNCH;
		
	}
	
	//--------------------------------------------------------------------------------------------

	~ScenesManager()
	{
	}

	//--------------------------------------------------------------------------------------------
	
	protected override void InitInternal()
	{
        base.InitInternal();

        _currentScene = ESceneType.SCENE_INIT;
        _targetSceneToLoad = ESceneType.SCENE_NONE;

        _bBattleGUISceneIsLoading = false;
        _bBattleMenuSceneIsLoading = false;
    }
    
	//--------------------------------------------------------------------------------------------

	protected override void DeinitInternal()
	{
		base.DeinitInternal();
    }
    
	//--------------------------------------------------------------------------------------------

    /// <summary>
    /// Need for games auto implementations tools. :(
    /// </summary>
	public ESceneType GetSceneType()
	{
		return _currentScene;
	}
	
	//--------------------------------------------------------------------------------------------

	public void ChangeScene( ESceneType sceneType, string sBattleSceneName = "")
	{
        // Recording stops on every change request, whatever the target.
        Singleton.EveryPlayManager.StopRecording();

		if( sceneType == ESceneType.SCENE_BATTLE )
        {
            _sNextBattleSceneName = sBattleSceneName;
        }

        // Copied whatever the target: for a battle it is the new name, otherwise whatever pending
        // name is left, which is empty after any battle or menu load.
        _sCurrentSceneName = _sNextBattleSceneName;

		// Only recorded here. Overwriting it while a change is running alters which scene the
		// later steps load.
		_targetSceneToLoad = sceneType;
	}
	
	//--------------------------------------------------------------------------------------------

	public void LoadSceneAdditively( ESceneType additiveScene )
	{
		// Additive loads skip the recording stop and the battle-name handling of ChangeScene.
		_restoreActiveScene = _currentScene;
		_targetSceneToLoad = additiveScene;
	}
	
	//--------------------------------------------------------------------------------------------

	public void OnApplicationPause( bool pause )
	{
		if( pause == false )
		{
			if( ApplicationLaunchType == EApplicationLaunchType.IS_PAUSED )
			{
				ApplicationLaunchType = EApplicationLaunchType.IS_LAUNCH_FROM_BACKGROUND;
			}
		}
		else
		{
			ApplicationLaunchType = EApplicationLaunchType.IS_PAUSED;
		}
	}
	
	//--------------------------------------------------------------------------------------------

	public void Update()
	{
		switch( _state )
		{
			case EState.IDLE:
                if( _targetSceneToLoad != ESceneType.SCENE_NONE )
				{				
					// Additive targets skip the curtain and unload steps; _currentScene holds the
					// additive scene until POST_LOAD_END restores it.
					if( IsSceneAdditive(_targetSceneToLoad) == true )
					{
						_currentScene = _targetSceneToLoad;
						ChangeSceneLoadPhase( EState.LOAD );
					}
                    else if ( _currentScene != ESceneType.SCENE_NONE )
					{
                        ChangeSceneLoadPhase( EState.CURTAIN_FADE_IN );
					}
                    else
                    {
					    // With no current scene there is nothing to fade or unload, so the change
					    // goes straight to CLOSE.
					    ChangeSceneLoadPhase( EState.CLOSE );
                    }
				}
				break;
			case EState.CURTAIN_FADE_IN:
				_curtainScript.ShowCurtain();
				ChangeSceneLoadPhase( EState.WAIT_FOR_CURTAIN_FADE_IN );
				break;
			case EState.WAIT_FOR_CURTAIN_FADE_IN:
				if( _curtainScript.IsCurtainFadeComplete() == true )
				{
					ChangeSceneLoadPhase( EState.PRE_CLOSE );
				}
				break;
			case EState.PRE_CLOSE:
				OnSceneClose( _currentScene, LevelStatePhase.BEGIN ); 
				// The unload is started but not awaited; CLOSE runs on the next frame.
				SceneManager.UnloadSceneAsync( GetSceneName(_currentScene) );
				ChangeSceneLoadPhase( EState.CLOSE );
				break;
			case EState.CLOSE:
				OnSceneClose( _currentScene, LevelStatePhase.END );
				CleanUp();

                // A loaded battle GUI scene survives only when the next target is SCENE_BATTLE,
                // and the battle-menu scene only when heading to SCENE_MAIN_MENU.
                if (_targetSceneToLoad != ESceneType.SCENE_BATTLE)
                {
                    bool bIsBattleGuiExists = false;

                    for (int i = 0; i < SceneManager.sceneCount; ++i)
                    {
                        if (SceneManager.GetSceneAt(i).name == GetSceneName(ESceneType.SCENE_BATTLE_GUI))
                        {
                            bIsBattleGuiExists = true;
                        }
                    }
                    if (bIsBattleGuiExists)
                    {
                        SceneManager.UnloadSceneAsync(GetSceneName(ESceneType.SCENE_BATTLE_GUI));
                    }
                }

                if (_targetSceneToLoad != ESceneType.SCENE_MAIN_MENU)
                {
                    bool bIsMenuBattleExist = false;

                    for (int i = 0; i < SceneManager.sceneCount; ++i)
                    {
                        if (SceneManager.GetSceneAt(i).name == GetSceneName(ESceneType.SCENE_BATTLE_MENU))
                        {
                            bIsMenuBattleExist = true;
                        }
                    }
                    if (bIsMenuBattleExist)
                    {
                        SceneManager.UnloadSceneAsync(GetSceneName(ESceneType.SCENE_BATTLE_MENU));
                    }
                }

				ChangeSceneLoadPhase( EState.PREPARE_ADDITIONAL_DATA );
				break;
			case EState.PREPARE_ADDITIONAL_DATA:
				// From here on, events and GetSceneType report the new target.
				_currentScene = _targetSceneToLoad;

                #region battle scene additive specifiq
                if (_targetSceneToLoad == ESceneType.SCENE_BATTLE)
                {
                    bool bIsBattleGuiExists = false;

                    for (int i = 0; i < SceneManager.sceneCount; ++i)
                    {
                        if (SceneManager.GetSceneAt(i).name == GetSceneName(ESceneType.SCENE_BATTLE_GUI))
                        {
                            bIsBattleGuiExists = true;
                        }
                    }

                    if (!bIsBattleGuiExists)
                    {
                        Debug.Log("Load battle GUI scene additive");
                        // Started but not awaited; PREPARE_DATA_PROGRESS polls the operation.
                        _battleGUISceneLoadOperation = SceneManager.LoadSceneAsync(GetSceneName(ESceneType.SCENE_BATTLE_GUI), LoadSceneMode.Additive);
                        _bBattleGUISceneIsLoading = true;
                    }
                }
                #endregion

                #region tutorial scene additive specifiq
                if (_targetSceneToLoad == ESceneType.SCENE_TUTORIAL)
                {
                    bool bIsBattleGuiExists = false;

                    for (int i = 0; i < SceneManager.sceneCount; ++i)
                    {
                        if (SceneManager.GetSceneAt(i).name == GetSceneName(ESceneType.SCENE_BATTLE_GUI))
                        {
                            bIsBattleGuiExists = true;
                        }
                    }

                    if (!bIsBattleGuiExists)
                    {
                        Debug.Log("Load battle GUI scene additive for tutorial");
                        // Tutorial setup runs only when the GUI scene is not already loaded.
                        Singleton.GameManager.TutorialSetup();
                        _battleGUISceneLoadOperation = SceneManager.LoadSceneAsync(GetSceneName(ESceneType.SCENE_BATTLE_GUI), LoadSceneMode.Additive);
                        _bBattleGUISceneIsLoading = true;
                    }
                }
                #endregion

                #region menu scene additive specifiq
                if (_targetSceneToLoad == ESceneType.SCENE_MAIN_MENU)
                {
                    bool bIsMenuBattleExist = false;

                    for (int i = 0; i < SceneManager.sceneCount; ++i)
                    {
                        if (SceneManager.GetSceneAt(i).name == GetSceneName(ESceneType.SCENE_BATTLE_MENU))
                        {
                            bIsMenuBattleExist = true;
                        }
                    }

                    if (!bIsMenuBattleExist)
                    {
                        Debug.Log("Load main menu mission scene additive");
                        // Must come before the load below, because GetSceneName(SCENE_BATTLE_MENU)
                        // returns the name this call stores.
                        _sBattleSceneName = Singleton.GameManager.MainMenuSetup();
                        _sNextBattleSceneName = string.Empty;
                        _battleMainMenuSceneLoadOperation = SceneManager.LoadSceneAsync(GetSceneName(ESceneType.SCENE_BATTLE_MENU), LoadSceneMode.Additive);
                        _bBattleMenuSceneIsLoading = true;
                    }
                }
                #endregion

                if (_currentScene == ESceneType.SCENE_BATTLE)
                {
                    // Promoting the name here lets GetSceneName(SCENE_BATTLE) in LOAD resolve to
                    // the requested battle scene.
                    _sBattleSceneName = _sNextBattleSceneName;
                    _sNextBattleSceneName = string.Empty;
                }

                ChangeSceneLoadPhase( EState.PREPARE_DATA_PROGRESS );
				break;
			case EState.PREPARE_DATA_PROGRESS:
                if (_bBattleGUISceneIsLoading)
                {
                    if (_battleGUISceneLoadOperation.isDone)
                    {
                        _bBattleGUISceneIsLoading = false;
                    }
                }
                else if (_bBattleMenuSceneIsLoading && _battleMainMenuSceneLoadOperation.isDone)
                {
                    Debug.Log("menu battle scene loaded");
                    _bBattleMenuSceneIsLoading = false;
                }

                // The target scene loads only once the extra scene is there.
                if (!_bBattleGUISceneIsLoading && !_bBattleMenuSceneIsLoading)
                {
                    ChangeSceneLoadPhase( EState.LOAD );
                }
				break;
			case EState.LOAD:
				// Every target is loaded additively, including full scenes; the previous scene was
				// already unloaded in PRE_CLOSE.
				_sceneLoadOperation = SceneManager.LoadSceneAsync( GetSceneName(_targetSceneToLoad), LoadSceneMode.Additive );
				_sceneLoadOperation.allowSceneActivation = true;
				ChangeSceneLoadPhase( EState.LOADING );
				break;
			case EState.LOADING:
				if( _sceneLoadOperation.isDone == true )
				{
					// Clearing the target lets IDLE accept a new request once this cycle ends.
					_targetSceneToLoad = ESceneType.SCENE_NONE;
					ChangeSceneLoadPhase( EState.POST_LOAD_BEGIN );
				}
				break;
			case EState.POST_LOAD_BEGIN:
				if( IsSceneAdditive( _currentScene ) == false )
				{
					// Only full scenes become Unity's active scene; additive ones never replace
					// it.
					SceneManager.SetActiveScene( SceneManager.GetSceneByName(GetSceneName(_currentScene)) );
					_activeScene = _currentScene;
				}
				OnSceneLoad( _currentScene, LevelStatePhase.BEGIN );
				ChangeSceneLoadPhase( EState.POST_LOAD_END );
				break;
			case EState.POST_LOAD_END:
				System.GC.Collect();
				ChangeSceneLoadPhase( EState.CURTAIN_FADE_OUT );

				// After an additive load, _currentScene reverts to the remembered scene, so the
				// END event and GetSceneType report that scene.
				if( IsSceneAdditive( _currentScene ) == true )
				{
					_currentScene = _restoreActiveScene;
				}
					
				break;
			case EState.CURTAIN_FADE_OUT:
				// Also runs after additive loads, where the curtain was never shown.
				_curtainScript.HideCurtain();
                ChangeSceneLoadPhase( EState.WAIT_ONE_FRAME_AND_CALL_END );
				break;
            case EState.WAIT_ONE_FRAME_AND_CALL_END:
                // The END event fires only once the curtain reports its fade complete, and after
                // the state is back to IDLE.
                if( _curtainScript.IsCurtainFadeComplete() == true )
                {
                    ChangeSceneLoadPhase( EState.IDLE );
                    OnSceneLoad( _currentScene, LevelStatePhase.END );
                }
                break;
		}
	}
	
	//--------------------------------------------------------------------------------------------

	private void CleanUp(bool changeToLevelClear = true)
	{
		// Asset unloading and garbage collection are skipped when there is no current scene.
		if( _currentScene != ESceneType.SCENE_NONE )
		{
			UnityEngine.Resources.UnloadUnusedAssets();
			System.GC.Collect();
        }
	}

	//--------------------------------------------------------------------------------------------

	private void ChangeSceneLoadPhase( EState newState )
	{
		_state = newState;
	}
	
	//--------------------------------------------------------------------------------------------

	private string GetSceneName( ESceneType sceneType )
	{
		switch( sceneType )
		{
		case ESceneType.SCENE_INIT:
			return "initScene";
		
		case ESceneType.SCENE_EMPTY:
			return "emptyScene";
		
		case ESceneType.SCENE_SHARED:
			return "sharedScene";
		
		case ESceneType.SCENE_BATTLE_GUI:
			return "battleGUIScene";

		case ESceneType.SCENE_MAIN_MENU:
			return "mainMenuScene";
		
		case ESceneType.SCENE_BATTLE:
        case ESceneType.SCENE_BATTLE_MENU:
			// Both types share one field, so they resolve to whichever battle name was set last.
			return _sBattleSceneName;
		
		case ESceneType.SCENE_MISSIONS:
			return "missionsScene";

        case ESceneType.SCENE_LOTTERY:
            return "lotteryScene";
		
        case ESceneType.SCENE_KOTH:
            return "KOTHPrepareScene";

        case ESceneType.SCENE_MATCH_PREPARE:
            return "MatchPrepareScene";

        case ESceneType.SCENE_CHOOSE_GAME_MODE:
            return "gameModeChooseScene";
		case ESceneType.SCENE_COLLECTIONS:
			return "collectionScene";
		case ESceneType.SCENE_SHOP:
			return "shopScene";

        case ESceneType.SCENE_DAILY_MISSIONS:
            return "dailyMissionsScene";

        case ESceneType.SCENE_TUTORIAL:
			return "tutorialKnowHow";

		default:
			// Types without a name, such as SCENE_NONE, give an empty string.
			return string.Empty;
		}
	}
	
	//--------------------------------------------------------------------------------------------

	private bool IsSceneAdditive( ESceneType sceneType )
	{
        // Only these three skip the curtain and unload steps and never become the active scene.
        return sceneType == ESceneType.SCENE_SHARED || sceneType == ESceneType.SCENE_BATTLE_GUI  || sceneType == ESceneType.SCENE_BATTLE_MENU ;
	}
	
	//--------------------------------------------------------------------------------------------

	public void SetCurtainScriptReference( BaseCurtainControl scriptRef )
	{
		_curtainScript = scriptRef;
	}

    //--------------------------------------------------------------------------------------------

    public string GetCurrnetSceneBattleName()
    {
        return _sCurrentSceneName;
    }

    //--------------------------------------------------------------------------------------------

}
