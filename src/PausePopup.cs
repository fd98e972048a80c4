/*
 * Pauses the game while the popup is open and offers back, replay, and music and sound-effect
 * toggles. Showing it pauses Everyplay recording and the game. Both resume only in OnHideComplete,
 * so they stay paused until the hide finishes. Back and replay end the current analytics fight
 * event first, except in mission mode without the king-of-the-hill objective, where that step is
 * skipped.
 */
using UnityEngine;
using UnityEngine.UI;

public class PausePopup : BasePopup
{
	public	Text	musicToggle;
	public	Text	sfxToggle;


    protected override void Start()
    {
        base.Start();
    }

    // Update is called once per frame
    protected override void Update()
    {
        base.Update();
    }

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	public override void ShowPopup(float fadeTime = 0.2f)
	{
		// Recording is paused before the popup appears, and the game is paused after the buttons
		// are refreshed.
		Singleton.EveryPlayManager.PauseRecording();

		base.ShowPopup(fadeTime);

		RefreshButtons();

		Singleton.GameManager.PauseGame(true);
    }
    
    public override void HidePopup(float fadeTime = 0.2f)
    {
        base.HidePopup(fadeTime);
    }

    /// <summary>
    /// Sets each label from the sound manager's current mute state, so the labels stay correct even
    /// if the state was changed elsewhere.
    /// </summary>
    private void			RefreshButtons()
    {
		if(Singleton.SoundManagerValvatix.IsMusicMuted())
		{
			musicToggle.text = "OFF";
		}
		else
		{
			musicToggle.text = "ON";
		}

		if(Singleton.SoundManagerValvatix.IsSFXMuted())
		{
			sfxToggle.text = "OFF";
		}
		else
		{
			sfxToggle.text = "ON";
		}
    }

    /// <summary>
    /// Unpausing waits for the hide to complete, not for HidePopup to be called, so the game stays
    /// frozen during the fade.
    /// </summary>
    public override void	OnHideComplete()
    {
        base.OnHideComplete();

		Singleton.GameManager.PauseGame(false);

		Singleton.EveryPlayManager.ResumeRecording();
    }

	private bool IsMissionMode()
	{
		// True only in mission mode when the objective is not king-of-the-hill. Every other mode
		// or objective counts as a fight that needs its event ended.
		if (Singleton.GameManager.currentGameMode == GameManager.GameMode.MISSION && Singleton.GameManager.CurrentObjective.CurrentObjective != GameManager.BaseObjectiveDescription.ObjectiveType.KING_OF_THE_HILL)
			return true;
		return false;
	}
    
	private void StopFightEvent()
	{
		if(IsMissionMode())
			return;
		// The fight event is ended under the game mode stored on the current event, not the
		// GameManager's mode.
		BIManager.FightEvent fight = Singleton.BIManager.CurrentFightEvent;
		Singleton.BIManager.EndEvent(fight.gameMode);
	}
	
	private void RestartFightEvent()
	{
		if(IsMissionMode())
			return;
		Singleton.BIManager.RestartCurrentFightEvent();
	}

    protected override void OnButtonAction(ButtonTriggerControl.ButtonActionType actionType, GameObject buttonGO)
    {
        base.OnButtonAction(actionType, buttonGO);
        if (actionType == ButtonTriggerControl.ButtonActionType.POINTER_UP)
        {
            switch (buttonGO.name)
            {
	            case "ButtonBack":
					// The analytics event is logged first, then the fight event is ended, and only
					// then does the scene change start.
					Singleton.BIManager.LogEvent(BIManager.PAUSE.PAUSE_MENU, "Location", Singleton.BIManager.CurrentFightMode.ToString());
					StopFightEvent();
                    Singleton.ScenesManager.ChangeScene(ScenesManager.ESceneType.SCENE_MAIN_MENU);
                    HidePopup(0.2f);
                    break;
	            case "ButtonReplayLevel":
	                Singleton.BIManager.LogEvent(BIManager.PAUSE.PAUSE_REPLAY, "Location", Singleton.BIManager.CurrentFightMode.ToString());
					// Ends the running fight event and starts it again, before the game itself
					// restarts.
					StopFightEvent();
					RestartFightEvent();
					Singleton.GameManager.RestartGame();
	                HidePopup(0.2f);
	                break;
				case "ButtonMusic":
					// Toggles against the live mute state, then refreshes the labels to match.
					if(Singleton.SoundManagerValvatix.IsMusicMuted())
					{
						Singleton.SoundManagerValvatix.UnmuteMusic();
					}
					else
					{
						Singleton.SoundManagerValvatix.MuteMusic();
					}
					RefreshButtons();
				break;
				case "ButtonSFX":
					if(Singleton.SoundManagerValvatix.IsSFXMuted())
					{
						Singleton.SoundManagerValvatix.UnmuteSFX();
					}
					else
					{
						Singleton.SoundManagerValvatix.MuteSFX();
					}
					RefreshButtons();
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
