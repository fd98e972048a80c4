/*
 * Turns player movement input in battle into CharacterInputControl.ResolveCharacterInput calls on
 * the two battle characters. Keyboard keys are read each frame in Update, and on-screen buttons
 * arrive through the base class's OnButtonAction; the current game mode decides which character
 * each input drives. Scene load shows the control layout for the mode, the warm-up timer text
 * counts down until its elapsed event hides it, and objective updates hide the bottom panel once
 * the mission ends or a PvP round is scored. In the tutorial, TutorialInspector events reveal and
 * blink the left and right controls. Subscriptions made in Start are removed in OnDestroy only
 * while Singleton is valid.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class BattleCommonInputController : BaseInputController {
    public Text RoundStartTimer;
    public GameObject SinglePlayerControls;
    public GameObject SplitScreenControls;
    public GameObject Player1Weapon;
    public GameObject Player2Weapon;
    public GameObject BottomPanel;


	public GameObject PauseButton;

    public GameObject SPLeft;
    public GameObject SPRight;

    public GameObject SPLeftFrames;
    public GameObject SPRightFrames;

    /// <summary>
    /// Looked up in Update from the battle inspector's players and null until those exist; the
    /// lookup repeats every frame while either one is still null.
    /// </summary>
    private CharacterInputControl _player1Controller;
    private CharacterInputControl _player2Controller;

	// Use this for initialization
	protected override void Start () {
        base.Start();
        Singleton.ScenesManager.OnSceneClose += new ScenesManager.LevelStateCallback(OnRoundFinish);

        Singleton.ScenesManager.OnSceneLoad += new ScenesManager.LevelStateCallback(OnSceneLoad);
        Singleton.GameManager.RoundWarmUpTimer.OnTimeElapsed +=OnWarmUpTimeElapsed;
        Singleton.GameManager.OnGameObjectiveUpdateChange += OnGameObjectiveUpdateChange;
        Singleton.SoundManagerValvatix.PlayBattleMusic();
	}
    protected override void OnDestroy() {
        if (Singleton.IsValid) {
            // A fresh delegate still removes the earlier one, because delegate equality compares
            // target and method rather than instance.
            Singleton.ScenesManager.OnSceneClose -= new ScenesManager.LevelStateCallback(OnRoundFinish);

            Singleton.ScenesManager.OnSceneLoad -= new ScenesManager.LevelStateCallback(OnSceneLoad);
            
            Singleton.GameManager.RoundWarmUpTimer.OnTimeElapsed -= OnWarmUpTimeElapsed;
            Singleton.GameManager.OnGameObjectiveUpdateChange -= OnGameObjectiveUpdateChange;
            // Every unsubscribe and the switch back to menu music are skipped when
            // Singleton.IsValid is false.
            Singleton.SoundManagerValvatix.PlayMenuMusic();
        }
    }
	
	// Update is called once per frame
	protected void Update () {
		
		// A missing inspector or player 1 returns before any input handling and before the timer
		// text update. A missing player 2 does not return and leaves _player2Controller null.
		if(_player1Controller == null || _player2Controller == null){
            if (Singleton.GameManager.battleInspector != null) {
                if (Singleton.GameManager.battleInspector.Player1 != null) {
                    _player1Controller = Singleton.GameManager.battleInspector.Player1.GetComponent<CharacterInputControl>();                    
                }else {
                    return;
                }
                if (Singleton.GameManager.battleInspector.Player2 != null) {
                    _player2Controller = Singleton.GameManager.battleInspector.Player2.GetComponent<CharacterInputControl>();
                }
            }else {
                return;
            }
        }


        // Key down sends true and key up sends false. In PLAYER_VS_PLAYER the arrow keys drive
        // player 2 and A/D drive player 1. In PLAYER_VS_AI, MISSION and TUTORIAL the arrow keys
        // drive player 1, and AI_VS_AI reads no keys. Because of the else-if, a press and release
        // landing in the same frame sends only the press.
        switch (Singleton.GameManager.currentGameMode)
        {
            case GameManager.GameMode.PLAYER_VS_PLAYER:
			// Player 2
			if(Input.GetKeyDown(KeyCode.LeftArrow)){
				_player2Controller.ResolveCharacterInput(CharacterInputControl.ButtonType.BUTTON_LEFT, true);
			}else if(Input.GetKeyUp(KeyCode.LeftArrow)){
				_player2Controller.ResolveCharacterInput(CharacterInputControl.ButtonType.BUTTON_LEFT, false);
			}
			if(Input.GetKeyDown(KeyCode.RightArrow)){
				_player2Controller.ResolveCharacterInput(CharacterInputControl.ButtonType.BUTTON_RIGHT, true);
			}else if(Input.GetKeyUp(KeyCode.RightArrow)){
				_player2Controller.ResolveCharacterInput(CharacterInputControl.ButtonType.BUTTON_RIGHT, false);
			}
			// Player 1
			if(Input.GetKeyDown(KeyCode.A)){
				_player1Controller.ResolveCharacterInput(CharacterInputControl.ButtonType.BUTTON_LEFT, true);
			}else if(Input.GetKeyUp(KeyCode.A)){
				_player1Controller.ResolveCharacterInput(CharacterInputControl.ButtonType.BUTTON_LEFT, false);
			}
			if(Input.GetKeyDown(KeyCode.D)){
				_player1Controller.ResolveCharacterInput(CharacterInputControl.ButtonType.BUTTON_RIGHT, true);
			}else if(Input.GetKeyUp(KeyCode.D)){
				_player1Controller.ResolveCharacterInput(CharacterInputControl.ButtonType.BUTTON_RIGHT, false);
			}
		break;
		case GameManager.GameMode.PLAYER_VS_AI:
			// Player 1
			if(Input.GetKeyDown(KeyCode.LeftArrow)){
				_player1Controller.ResolveCharacterInput(CharacterInputControl.ButtonType.BUTTON_LEFT, true);
			}else if(Input.GetKeyUp(KeyCode.LeftArrow)){
				_player1Controller.ResolveCharacterInput(CharacterInputControl.ButtonType.BUTTON_LEFT, false);
			}
			if(Input.GetKeyDown(KeyCode.RightArrow)){
				_player1Controller.ResolveCharacterInput(CharacterInputControl.ButtonType.BUTTON_RIGHT, true);
			}else if(Input.GetKeyUp(KeyCode.RightArrow)){
				_player1Controller.ResolveCharacterInput(CharacterInputControl.ButtonType.BUTTON_RIGHT, false);
			}    
		break;
        case GameManager.GameMode.AI_VS_AI:
            break;
        case GameManager.GameMode.MISSION:
            // Player 1
            if (Input.GetKeyDown(KeyCode.LeftArrow)) {
                _player1Controller.ResolveCharacterInput(CharacterInputControl.ButtonType.BUTTON_LEFT, true);
            } else if (Input.GetKeyUp(KeyCode.LeftArrow)) {
                _player1Controller.ResolveCharacterInput(CharacterInputControl.ButtonType.BUTTON_LEFT, false);
            }
            if (Input.GetKeyDown(KeyCode.RightArrow)) {
                _player1Controller.ResolveCharacterInput(CharacterInputControl.ButtonType.BUTTON_RIGHT, true);
            } else if (Input.GetKeyUp(KeyCode.RightArrow)) {
                _player1Controller.ResolveCharacterInput(CharacterInputControl.ButtonType.BUTTON_RIGHT, false);
            }
            break;
        case GameManager.GameMode.TUTORIAL:
            // Player 1
            if (Input.GetKeyDown(KeyCode.LeftArrow)) {
                _player1Controller.ResolveCharacterInput(CharacterInputControl.ButtonType.BUTTON_LEFT, true);
            } else if (Input.GetKeyUp(KeyCode.LeftArrow)) {
                _player1Controller.ResolveCharacterInput(CharacterInputControl.ButtonType.BUTTON_LEFT, false);
            }
            if (Input.GetKeyDown(KeyCode.RightArrow)) {
                _player1Controller.ResolveCharacterInput(CharacterInputControl.ButtonType.BUTTON_RIGHT, true);
            } else if (Input.GetKeyUp(KeyCode.RightArrow)) {
                _player1Controller.ResolveCharacterInput(CharacterInputControl.ButtonType.BUTTON_RIGHT, false);
            }
            break;
		}

        if (Singleton.GameManager.RoundWarmUpTimer.IsTimerRunning)
        {
            // Dividing by 0.5 and rounding up makes the shown number fall twice per second: 1.3 s
            // left gives 2.6, shown as 3; 0.4 s left gives 0.8, shown as 1.
            RoundStartTimer.text = Mathf.CeilToInt(Singleton.GameManager.RoundWarmUpTimer.GetTimeToEnd() / 0.5f) +"";
        }

	}

    private void OnRoundFinish(ScenesManager.ESceneType scene, ScenesManager.LevelStatePhase phase)
    {        
        // Stops sound effects on every scene close callback, whatever the scene or phase.
        SoundManager.StopSFX();
    }

    /// <summary>
    /// Runs for every load phase. It first re-shows the timer text and bottom panel, which the
    /// warm-up and objective handlers may have hidden, and then picks the control set by game mode.
    /// </summary>
    private void OnSceneLoad(ScenesManager.ESceneType scene, ScenesManager.LevelStatePhase phase)
    {
        RoundStartTimer.gameObject.SetActive(true);
        BottomPanel.SetActive(true);
        
        Debug.Log("onsceneload: " + scene + " " + Singleton.GameManager.currentGameMode);
        switch (Singleton.GameManager.currentGameMode)
        {
            case GameManager.GameMode.PLAYER_VS_AI:
            case GameManager.GameMode.MISSION:
  
                SplitScreenControls.SetActive(false);
                SinglePlayerControls.SetActive(true);
                
                break;

         
            case GameManager.GameMode.PLAYER_VS_PLAYER:
                SplitScreenControls.SetActive(true);
                SinglePlayerControls.SetActive(false);
                break;
            case GameManager.GameMode.AI_VS_AI:
				SplitScreenControls.SetActive(false);
				SinglePlayerControls.SetActive(false);
                break;
            case GameManager.GameMode.TUTORIAL:
                {
                    // The tutorial starts with the timer, both control sets and the pause button
                    // hidden; the tutorial events handled below reveal controls later.
                    RoundStartTimer.gameObject.SetActive(false);
                    SplitScreenControls.SetActive(false);
                    SinglePlayerControls.SetActive(false);
                    PauseButton.SetActive(false);
                    // Removing before adding keeps a single subscription when this callback runs
                    // more than once. A TutorialInspector must exist in the scene in tutorial
                    // mode.
                    FindObjectOfType<TutorialInspector>().OnChangeRequest -= BattleCommonInputController_OnChangeRequest;
                    FindObjectOfType<TutorialInspector>().OnChangeRequest += BattleCommonInputController_OnChangeRequest;
                }
                break;
        }
    }

    /// <summary>
    /// Show events switch the single-player container and its left and right halves. showNone hides
    /// only the container, so SPLeft and SPRight keep their state for the next show event. Blink
    /// events start a repeating animation, and hideBlink stops both blinks and hides their frames.
    /// </summary>
    private void BattleCommonInputController_OnChangeRequest(TutorialInspector.CommonInputControllErTutorialEvents evt) {
        switch (evt) {
            case TutorialInspector.CommonInputControllErTutorialEvents.showNone:
                SinglePlayerControls.SetActive(false);
                break;
            case TutorialInspector.CommonInputControllErTutorialEvents.showOnlyLeft:
                SinglePlayerControls.SetActive(true);
                SPRight.SetActive(false);
                SPLeft.SetActive(true);
                break;
            case TutorialInspector.CommonInputControllErTutorialEvents.showOnlyRight:
                SinglePlayerControls.SetActive(true);
                SPLeft.SetActive(false);
                SPRight.SetActive(true);
                break;
            case TutorialInspector.CommonInputControllErTutorialEvents.showBoth:
                SinglePlayerControls.SetActive(true);
                SPRight.SetActive(true);
                SPLeft.SetActive(true);
                break;
            case TutorialInspector.CommonInputControllErTutorialEvents.blinkLeft:
                // First blink after 0.5 s, then every 1.5 s until hideBlink. The string must match
                // the method name exactly. CancelInvoke by name stops every pending repeat of that
                // method, including ones started twice.
                InvokeRepeating("TutorialBlinkLeftFrames", 0.5f/* In Sec */, 1.5f/* In Sec */);
                break;
            case TutorialInspector.CommonInputControllErTutorialEvents.blinkRight:
                InvokeRepeating("TutorialBlinkRightFrames", 0.5f/* In Sec */, 1.5f/* In Sec */);
                break;
            case TutorialInspector.CommonInputControllErTutorialEvents.hideBlink:
                CancelInvoke("TutorialBlinkLeftFrames");
                CancelInvoke("TutorialBlinkRightFrames");
                SPRightFrames.SetActive(false);
                SPLeftFrames.SetActive(false);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Each repeat re-activates the frame, sets it to zero scale, and restarts its ResizeBehaviour
    /// and CanvasFader, so every 1.5 s tick replays the same animation from the start.
    /// </summary>
    private void TutorialBlinkLeftFrames() {
        SPLeftFrames.SetActive(true);
        SPLeftFrames.transform.localScale = Vector3.zero;
        SPLeftFrames.GetComponent<ResizeBehaviour>().StartResizing(1.0f, 7.0f, 0.9f, ResizeBehaviour.Progress.LINEAR);
        SPLeftFrames.GetComponent<CanvasFader>().Hide(1.0f);
    }
    private void TutorialBlinkRightFrames() {
        SPRightFrames.SetActive(true);
        SPRightFrames.transform.localScale = Vector3.zero;
        SPRightFrames.GetComponent<ResizeBehaviour>().StartResizing(1.0f, 7.0f, 0.9f, ResizeBehaviour.Progress.LINEAR);
        SPRightFrames.GetComponent<CanvasFader>().Hide(1.0f);
    }

    private void OnWarmUpTimeElapsed() {
        RoundStartTimer.gameObject.SetActive(false);
    }
    /// <summary>
    /// The panel is hidden once the objective is no longer in progress, or, for the win-a-game
    /// objectives, whenever either player scores a round. The next OnSceneLoad shows it again. The
    /// score arguments are not used.
    /// </summary>
    private void OnGameObjectiveUpdateChange(int player1Score, int player2Score, GameManager.BaseObjectiveDescription.ObjectiveResult roundResult) {
        if (Singleton.GameManager.CurrentObjective.CheckObjectiveStatus() != GameManager.BaseObjectiveDescription.MissionObjectiveStatus.MISSION_IN_PROGRESS) {
            BottomPanel.SetActive(false);
        } else if (Singleton.GameManager.CurrentObjective.CurrentObjective == GameManager.BaseObjectiveDescription.ObjectiveType.WIN_A_GAME || Singleton.GameManager.CurrentObjective.CurrentObjective == GameManager.BaseObjectiveDescription.ObjectiveType.WIN_A_GAME_WITHOUT_DYING) {
            if (roundResult == GameManager.BaseObjectiveDescription.ObjectiveResult.PLAYER_1_SCORE || roundResult == GameManager.BaseObjectiveDescription.ObjectiveResult.PLAYER_2_SCORE) {
                BottomPanel.SetActive(false);
            }
        }
    }

	/// <summary>
	/// POINTER_DOWN maps to pressed and anything else to released. The button GameObject's name
	/// selects the action, so scene button names must match these strings exactly, and unknown
	/// names are logged as errors.
	/// </summary>
	protected override void OnButtonAction (ButtonTriggerControl.ButtonActionType actionType, GameObject buttonGO)
	{
		base.OnButtonAction (actionType, buttonGO);
        bool onValue = false;
        if (actionType == ButtonTriggerControl.ButtonActionType.POINTER_DOWN) {
			onValue = true;
		}else if (actionType == ButtonTriggerControl.ButtonActionType.POINTER_UP) {		
			onValue = false;
		}	
	
		switch (buttonGO.name) {
		case "Player1MoveRight":
			_player1Controller.ResolveCharacterInput(CharacterInputControl.ButtonType.BUTTON_RIGHT, onValue);
			break;
		case "Player1MoveLeft":
            _player1Controller.ResolveCharacterInput(CharacterInputControl.ButtonType.BUTTON_LEFT, onValue);
			break;
		case "Player2MoveRight":				
            _player2Controller.ResolveCharacterInput(CharacterInputControl.ButtonType.BUTTON_RIGHT, onValue);
			break;
		case "Player2MoveLeft":	
            _player2Controller.ResolveCharacterInput(CharacterInputControl.ButtonType.BUTTON_LEFT, onValue);
		break;
		case "ButtonPause":

			if(actionType == ButtonTriggerControl.ButtonActionType.POINTER_UP){
				// The pause popup opens only on release, so pressing down does nothing for this
				// button.
				Singleton.GuiManager.PausePopup.ShowPopup(0.2f);
			}
			break;
        default:

            DebugUtils.LogError("Button " + buttonGO.name + " is not registered in InputController!!");
            break;
		}
	}
}
