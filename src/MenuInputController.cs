using UnityEngine;

public class MenuInputController : BaseInputController
{
	private DeviceScaller _rootCanvasDeviceScaller;

	public GameObject DailyMissionNotificationIco;
	public GameObject FreeSpinNotificationIco;

	#if UNITY_4_3 || UNITY_4_2 || UNITY_4_1 || UNITY_4_0

	#else
	public VotePanelControl votePanel;
	#endif
	
	protected override void Start()
	{
		base.Start();
		
		Singleton.SoundManagerValvatix.PlayMenuMusic();
		
		if(Singleton.ShopManager.GetLotteryWinItem() != null)
		{
			Singleton.GuiManager.CollectionViewPopup.GetComponent<CollectionViewPopup>().SetItemToClaim(Singleton.ShopManager.GetLotteryWinItem().itemId);
			Singleton.GuiManager.CollectionViewPopup.ShowPopup();
		}

		Canvas rootCanvas = gameObject.transform.root.GetComponent<Canvas>();
		if(rootCanvas != null)
		{
			_rootCanvasDeviceScaller = rootCanvas.GetComponent<DeviceScaller>();
			if(_rootCanvasDeviceScaller != null)
			{
				_rootCanvasDeviceScaller.OnDeviceScallerRefresh += OnRootDeviceScallerRefresh;
			}
		}

		if(Singleton.DataManager.ProfileManager.Viewer.GetTutorialStatus() == DataManager.ProfileDataManager.TutorialStatusEnum.TUTORIAL_DONE)
		{
			DailyMissionNotificationIco.SetActive(Singleton.DataManager.ProfileManager.Viewer.IsAnyDailyMissionToPlay());
			FreeSpinNotificationIco.SetActive(Singleton.DataManager.ProfileManager.Viewer.CanMakeFreeLotterySpin());
		}
		else
		{
			DailyMissionNotificationIco.SetActive(false);
			FreeSpinNotificationIco.SetActive(false);
		}
		
		if(Singleton.DataManager.ProfileManager.Viewer.GetTutorialStatus() == DataManager.ProfileDataManager.TutorialStatusEnum.TUTORIAL_DONE)
		{
			#if UNITY_4_3 || UNITY_4_2 || UNITY_4_1 || UNITY_4_0
			
			#else
			votePanel.Init();
			#endif
		}
	}
	
	protected override void OnDestroy()
	{
		if(_rootCanvasDeviceScaller != null)
		{
			_rootCanvasDeviceScaller.OnDeviceScallerRefresh -= OnRootDeviceScallerRefresh;
		}
		
		base.OnDestroy();
	}
	
	private void OnRootDeviceScallerRefresh()
	{

	}

	protected override void OnButtonAction(ButtonTriggerControl.ButtonActionType actionType, GameObject buttonGO)
	{
		base.OnButtonAction(actionType, buttonGO);
		
		if(actionType == ButtonTriggerControl.ButtonActionType.POINTER_DOWN)
		{
			// do nothing
			return;
		}

		switch(buttonGO.name)
		{
			case "PlayButton":
				Singleton.BIManager.LogEvent(BIManager.MENU_MAIN.MAIN_SINGLE);
				Singleton.ScenesManager.ChangeScene(ScenesManager.ESceneType.SCENE_CHOOSE_GAME_MODE);
				break;
			case "PvPButton":
				Singleton.BIManager.LogEvent(BIManager.MENU_MAIN.MAIN_VERSUS);
				Singleton.GameManager.currentGameMode = GameManager.GameMode.PLAYER_VS_PLAYER;
				Singleton.ScenesManager.ChangeScene(ScenesManager.ESceneType.SCENE_MATCH_PREPARE);
				break;
			case "CollectionButton":
				Singleton.BIManager.LogEvent(BIManager.MENU_MAIN.MAIN_COLLECTIONS);
				Singleton.ScenesManager.ChangeScene(ScenesManager.ESceneType.SCENE_COLLECTIONS);
				break;
			case "DailyMissionsButton":
				Singleton.ScenesManager.ChangeScene(ScenesManager.ESceneType.SCENE_DAILY_MISSIONS);
				break;
			case "LotteryButton":
				Singleton.BIManager.LogEvent(BIManager.MENU_MAIN.MAIN_LOTTERY);
				Singleton.ScenesManager.ChangeScene(ScenesManager.ESceneType.SCENE_LOTTERY);
				break;
			case "EveryplayButton":
				Singleton.BIManager.LogEvent(BIManager.MENU_MAIN.MAIN_EVERYPLAY);
				Singleton.EveryPlayManager.GoToEveryplay();
				break;
			case "SettingButton":
				Singleton.BIManager.LogEvent(BIManager.MENU_MAIN.MAIN_SETTINGS);
				Singleton.GuiManager.SettingsPopup.ShowPopup();
				break;
			case "ShopButton":
				Singleton.BIManager.LogEvent(BIManager.MENU_MAIN.MAIN_SHOP);
				Singleton.ScenesManager.ChangeScene(ScenesManager.ESceneType.SCENE_SHOP);
				break;

				#if UNITY_4_3 || UNITY_4_2 || UNITY_4_1 || UNITY_4_0
				
				#else
				case "HeroItemRight":
					votePanel.VotedRight();
					break;
				case "HeroItemLeft":
					votePanel.VotedLeft();
					break;
				#endif

			default:
				DebugUtils.LogError("Button " + buttonGO.name + " is not added to list!");
				break;
		}
	}
}
