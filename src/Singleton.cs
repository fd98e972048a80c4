/*
 * Builds the game's manager objects, holds them for the app's lifetime and drives them from
 * Unity's callbacks. Awake records the instance and constructs the managers in Create, storing
 * each both in an instance field and in a static field that a static property exposes. The first
 * Update initializes the managers in a set order, marks the object initialized and keeps it across
 * scene loads. Later frames tick some of the managers, and LateUpdate, pause and quit events are
 * forwarded only while IsValid holds. Deinitialize tears managers down, and OnDisable flags
 * quitting and clears the references.
 */
using UnityEngine;
using System.Collections.Generic;

public class Singleton : MonoBehaviour {

	/// <summary>
	/// Each manager is held twice: the instance field is what this class calls internally, and the
	/// static "S" mirror is what the public static property returns. Create sets both, and
	/// DestroyObjects nulls them, so any new manager must be added in both places.
	/// </summary>
	private ServerManager _serverManager;
    private static ServerManager _serverManagerS = null;

    private InAppManager _inAppManager;
    private static InAppManager _inAppManagerS;

    private AdsManager _adsManager;
    private static AdsManager _adsManagerS;

    private CameraManager _cameraManager;
	private static CameraManager _cameraManagerS;
	
	private DataManager _dataManager;
	private static DataManager _dataManagerS;
	
	private ErrorHandler _errorHandler;
	private static ErrorHandler _errorHandlerS;
	
	private ExternalUtillsManager _externalUtillsManager;
	private static ExternalUtillsManager _externalUtillsManagerS;
	
	private InputHandler _inputHandler;
	private static InputHandler _inputHandlerS;


	private ScenesManager _scenesManager;
	private static ScenesManager _scenesManagerS;


	private TextManager _textManager;
	private static TextManager _textManagerS;

	private TimeMachine _timeMachine;
	private static TimeMachine _timeMachineS;

	private ParticleManager _particleManager;
	private static ParticleManager _particleManagerS;

	private EventManager _eventManager;
	private static EventManager _eventManagerS;

    private GuiManager _guiManager;
    private static GuiManager _guiManagerS;

    private GameManager _gameManager;
    private static GameManager _gameManagerS;

    private ItemManager _itemManager;
    private static ItemManager _itemManagerS;

    private EveryPlayManager _everyPlayManager;
    private static EveryPlayManager _everyPlayManagerS;

    private RateThisAppManager _rateThisAppManager;
    private static RateThisAppManager _rateThisAppManagerS;

    private ShopManager _shopManager;
    private static ShopManager _shopManagerS;

    private DebugManager _debugManager;
    private static DebugManager _debugManagerS;

    private SoundManagerValvatix _soundManagerValvatix;
     private static SoundManagerValvatix _soundManagerValvatixS;
     
    private BIManager _BIManager;
    private static BIManager _BIManagerS;
    
    private PerformanceManager _performanceManager;
    private static PerformanceManager _performanceManagerS;
    
    /// <summary>
    /// These accessors do not check IsValid. They return null before Awake has run Create, and
    /// return a constructed but not yet initialized manager during the frame between Awake and the
    /// first Update.
    /// </summary>
    public static ServerManager ServerManager
    {
        get { return _serverManagerS; }
    }

    public static InAppManager InAppManager
    {
        get { return _inAppManagerS; }
    }

    public static AdsManager AdsManager
    {
        get { return _adsManagerS; }
    }

    public static CameraManager CameraManager 
	{
		get { return _cameraManagerS; }
	}
	
	public static DataManager DataManager 
	{
		get { return _dataManagerS; }
	}
	
	public static ErrorHandler ErrorHandler
	{
		get { return _errorHandlerS; }
	}
	
	public static ExternalUtillsManager ExternalUtillsManager
	{
		get { return _externalUtillsManagerS; }
	}
	
	public static InputHandler InputHandler 
	{
		get { return _inputHandlerS; }
	}

	public static ScenesManager ScenesManager 
	{
		get { return _scenesManagerS; }
	}


	public static TextManager TextManager	{
		get { return _textManagerS; }
	}
	
	public static TimeMachine TimeMachine	{
		get { return _timeMachineS; }
	}
    
    public static ParticleManager ParticleManager
    {
        get { return _particleManagerS; }
    }

    public static EventManager EventManager
    {
        get { return _eventManagerS; }
    }

    public static GuiManager GuiManager
    {
        get { return _guiManagerS; }
    }

    public static GameManager GameManager
    {
        get { return _gameManagerS; }
    }

    public static ItemManager ItemManager
    {
        get { return _itemManagerS; }
    }

    public static EveryPlayManager EveryPlayManager
    {
        get { return _everyPlayManagerS; }
    }

    public static RateThisAppManager RateThisAppManager
    {
        get { return _rateThisAppManagerS; }
    }

    public static ShopManager ShopManager
    {
        get { return _shopManagerS; }
    }

    public static DebugManager DebugManager
    {
        get { return _debugManagerS; }
    }

    public static SoundManagerValvatix SoundManagerValvatix
    {
        get { return _soundManagerValvatixS; }
    }

    public static BIManager BIManager
    {
        get { return _BIManagerS; }
    }
    
    public static PerformanceManager PerformanceManager
    {
        get { return _performanceManagerS; }
    }
        
	/// <summary>
	/// _instance is set in Awake and nulled in OnDisable. _isQuitting is set only by OnDisable.
	/// _isInitialized becomes true after the first Update's Initialize and false again in
	/// Deinitialize.
	/// </summary>
	private static Singleton _instance;
	private static bool _isQuitting;
	private static bool _isInitialized;
	
	private BenchmarkManager _benchmarkManager;
	private static BenchmarkManager _benchmarkManagerS;
	
    private AppsFlyerManager _appsFlyerManager;
    private static AppsFlyerManager _appsFlyerManagerS;
    
    private NotificationManager _notificationManager;
    private static NotificationManager _notificationManagerS;
    
    private TutorialManager _tutorialManager;
    private static TutorialManager _tutorialManagerS;
    
    private StatsManager _statsManager;
    private static StatsManager _statsManagerS;

    /// <summary>
    /// All three conditions must hold. For example, in the frame where Awake has run but Update has
    /// not, _isInitialized is still false, so LateUpdate, pause and quit handling all return early.
    /// </summary>
    public static bool IsValid { get { return !_isQuitting && _instance != null && _isInitialized; } }

    public static Singleton Instance
    {
        get { return _instance; }
    }

	public static BenchmarkManager BenchmarkManager
	{
		get { return _benchmarkManagerS; }
	}
	
    public static AppsFlyerManager AppsFlyerManager
    {
        get { return _appsFlyerManagerS; }
    }
    
    public static NotificationManager NotificationManager
    {
        get { return _notificationManagerS; }
    }
    
    public static TutorialManager TutorialManager
    {
        get { return _tutorialManagerS; }
    }

    public static StatsManager StatsManager
    {
        get { return _statsManagerS; }
    }
    
	/// <summary>
	/// Awake replaces _instance without checking for an earlier one. Create then assigns a fresh
	/// manager to every static mirror, so a second Singleton would replace the first one's
	/// managers.
	/// </summary>
	void Awake () 
	{
		_instance = this;
        _isQuitting = false;
        _isInitialized = false;
        Create();
	}

	/// <summary>
	/// Only constructs; no manager is initialized here. Construction order differs from the
	/// initialization order in Initialize, and only the latter sequences startup work between
	/// managers.
	/// </summary>
	private void Create()
	{
		Debug.Log("Create Singleton");

        _serverManager = new ServerManager();
        _serverManagerS = _serverManager;
		
		_inAppManager = new InAppManager();
		_inAppManagerS = _inAppManager;

        _dataManager = new DataManager();
		_dataManagerS = _dataManager;
		
		_inputHandler = new InputHandler();
		_inputHandlerS = _inputHandler;

        _scenesManager = new ScenesManager();
		_scenesManagerS = _scenesManager;

		_timeMachine = new TimeMachine();
		_timeMachineS = _timeMachine;
		
		_textManager = new TextManager();
		_textManagerS = _textManager;
		
		_cameraManager = new CameraManager();
		_cameraManagerS = _cameraManager;

		_particleManager = new ParticleManager();
		_particleManagerS = _particleManager;
		
        _errorHandler = new ErrorHandler();
		_errorHandlerS = _errorHandler;
		
        _externalUtillsManager = new ExternalUtillsManager();
		_externalUtillsManagerS = _externalUtillsManager;

        _eventManager = new EventManager();
		_eventManagerS = _eventManager;

        _guiManager = new GuiManager();
        _guiManagerS = _guiManager;

        _gameManager = new GameManager();
        _gameManagerS = _gameManager;

        _itemManager = new ItemManager();
        _itemManagerS = _itemManager;

        _everyPlayManager = new EveryPlayManager();
        _everyPlayManagerS = _everyPlayManager;

        _rateThisAppManager = new RateThisAppManager();
        _rateThisAppManagerS = _rateThisAppManager;

        _shopManager = new ShopManager();
        _shopManagerS = _shopManager;

        _debugManager = new DebugManager();
        _debugManagerS = _debugManager;

        _soundManagerValvatix = new SoundManagerValvatix();
        _soundManagerValvatixS = _soundManagerValvatix;

        _adsManager = new AdsManager();
        _adsManagerS = _adsManager;

        _BIManager = new BIManager();
        _BIManagerS = _BIManager;

        _performanceManager = new PerformanceManager();
        _performanceManagerS = _performanceManager;

		_benchmarkManager = new BenchmarkManager();
		_benchmarkManagerS = _benchmarkManager;
		
        _appsFlyerManager = new AppsFlyerManager();
        _appsFlyerManagerS = _appsFlyerManager;

        _notificationManager = new NotificationManager();
        _notificationManagerS = _notificationManager;
        
        _tutorialManager = new TutorialManager();
        _tutorialManagerS = _tutorialManager;
        
        _statsManager = new StatsManager();
        _statsManagerS = _statsManager;
	}

	/// <summary>
	/// Runs the managers' setup in this fixed order, so a manager's Initialize can rely only on
	/// those listed above it. ServerManager, constructed in Create, is not initialized here.
	/// </summary>
	public void Initialize()
	{
		Debug.Log("Initialize Singleton");

        _timeMachine.Initialize();
        _textManager.Initialize();
        _dataManager.Initialize();
        _inAppManager.Initialize();
        _inputHandler.Initialize();
        _scenesManager.Initialize();
        _cameraManager.Initialize();
        _particleManager.Initialize();
        _errorHandler.Initialize();
        _externalUtillsManager.Initialize();
        _eventManager.Initialize();
        _guiManager.Initialize();
        _gameManager.Initialize();
        _itemManager.Initialize();
        _everyPlayManager.Initialize();
        _rateThisAppManager.Initialize();
        _shopManager.Initialize();
        _debugManager.Initialize();
        _soundManagerValvatix.Initialize();
        _adsManager.Initialize();
        _BIManager.Initialize();
        _performanceManager.Initialize();
        _benchmarkManager.Initialize();
        _appsFlyerManager.Initialize();
        _notificationManager.Initialize();
        _tutorialManager.Initialize();
        _statsManager.Initialize();
        // The profile refresh runs last, after every listed manager has been initialized, and goes
        // through the DataManager's ProfileManager.
        _dataManager.ProfileManager.ForceRefreshProfile();
	}

    void Update()
    {
        // Initialization is deferred from Awake to the first Update, so the Awake calls of objects
        // loaded with the scene have already run. That first frame initializes and does not tick
        // any manager.
        if (_isInitialized == false)
        {
            Initialize();
            // The flag is set only after Initialize returns. If Initialize throws, the flag stays
            // false and the next frame's Update retries the whole sequence from the start.
            _isInitialized = true;

            DebugUtils.Log("Singleton initialized");

            // The GameObject is kept across scene loads only once initialization has succeeded.
            DontDestroyOnLoad(this.gameObject);
        }
		else
		{
			// Per-frame ticks, in a fixed order, for a subset of the managers. Managers not listed
			// here are driven only by their own code or by the other callbacks below.
			_timeMachine.Update();
			_inputHandler.Update(); 
	        _scenesManager.Update(); 
	        _particleManager.Update();
	        _guiManager.Update();
			_itemManager.Update();
			_shopManager.Update();
			_soundManagerValvatix.Update();
	        _performanceManager.Update();
	        _benchmarkManager.Update();
		}

        
    }

    void FixedUpdate()
    {

    }

    void LateUpdate()
    {
    	// Skips forwarding until initialized, and after quitting, so these managers are never
    	// called before their Initialize has run.
    	if(IsValid == false)
			return;

        _inputHandler.LateUpdate();
        _dataManager.LateUpdate();
        _gameManager.LateUpdate();
    }
	
	/// <summary>
	/// Unity passes true when the app goes to background. Notifications
	/// and scenes see every transition, before the time and recording services.
	/// </summary>
	void OnApplicationPause(bool pause)
    {
    	if(IsValid == false)
			return;

		_notificationManager.OnApplicationPause(pause);
        _scenesManager.OnApplicationPause(pause);		
        _dataManager.OnApplicationPause(pause);
		
		// Both branches forward the same value to the same two managers. Going to background
		// additionally opens the pause popup.
		if(pause)
		{
			_timeMachine.OnApplicationPause(pause);
			_everyPlayManager.OnApplicationPause(pause);
			
			// The popup is shown only when the battle scene is active and GameManager reports that
			// pausing is possible. The static accessors used here return the same objects as the
			// instance fields above.
			if (ScenesManager.GetSceneType() == ScenesManager.ESceneType.SCENE_BATTLE && GameManager.IsPausePossible())
				GuiManager.PausePopup.ShowPopup(0.01f);
		}
		else
        {			
			_timeMachine.OnApplicationPause(pause);
			_everyPlayManager.OnApplicationPause(pause);
		}
    }
    
    void OnApplicationFocus(bool focus){
    }
    
    /// <summary>
    /// Only the notification manager is told about quitting, and only while IsValid holds.
    /// </summary>
    void OnApplicationQuit(){
    	if(IsValid == false)
			return;

		_notificationManager.OnApplicationQuit();
    }
    
	void OnGUI() 
    {
	}
    
    /// <summary>
    /// Only logs a message; the message, additional data and active flag are not read.
    /// </summary>
    private static void HandleNotification(string message, Dictionary<string, object> additionalData, bool isActive)
    {
        Debug.Log("Notification OPENED !!!");        
	}
    
    void OnDestroy(){
    	// Stops any coroutines that were started on this MonoBehaviour.
    	this.StopAllCoroutines();
    }

    /// <summary>
    /// Tears managers down but keeps their references. Clearing _isInitialized makes IsValid false,
    /// and while the object stays enabled the next Update runs Initialize again on the same
    /// objects.
    /// </summary>
    public void Deinitialize()
    {
        Debug.Log("Deinitialize Singleton");
        
        _itemManager.Deinitialize();
        _textManager.Deinitialize();                
        _inputHandler.Deinitialize();
        _timeMachine.Deinitialize();
        _dataManager.Deinitialize();
        _scenesManager.Deinitialize();
        _cameraManager.Deinitialize();
        _guiManager.Deinitialize();
        _adsManager.Deinitialize();
        _particleManager.Deinitialize();
        _errorHandler.Deinitialize();
        _externalUtillsManager.Deinitialize();
        _eventManager.Deinitialize();
        _everyPlayManager.Deinitialize();
        _rateThisAppManager.Deinitialize();
        _shopManager.Deinitialize();
        _debugManager.Deinitialize();
        _soundManagerValvatix.Deinitialize();
        _BIManager.Deinitialize();
        _performanceManager.Deinitialize();
        _benchmarkManager.Deinitialize();
        _adsManager.Deinitialize();
        _notificationManager.Deinitialize();
        _tutorialManager.Deinitialize();
        _statsManager.Deinitialize();

        _isInitialized = false;		
	}
    
    //Clear object references
    private void DestroyObjects()
    {
		_textManagerS = null;
		_textManager = null;
		_inputHandlerS = null;
		_inputHandler = null;
		_timeMachineS = null;
		_timeMachine = null; 
		_cameraManagerS = null; 
		_cameraManager = null; 
		_scenesManagerS = null;
		_scenesManager = null; 
		_particleManagerS = null; 
		_particleManager = null; 
		_adsManagerS = null; 
		_adsManager = null; 		
		_externalUtillsManagerS = null;
		_externalUtillsManager = null; 		
		_errorHandlerS = null; 		
		_errorHandler = null; 		
		_dataManagerS = null; 
		_dataManager = null; 
		_eventManagerS = null; 
		_eventManager = null;
		_itemManagerS = null;
		_itemManager = null;
		_everyPlayManager = null;
		_everyPlayManagerS = null;
		_rateThisAppManager = null;
		_rateThisAppManagerS = null;
		_guiManager = null;
		_guiManagerS = null;
		_shopManager = null;
		_shopManagerS = null;
		_debugManager = null;
		_debugManagerS = null;
		_soundManagerValvatix = null;
		_soundManagerValvatixS = null;
		_BIManagerS = null;
		_BIManager = null;
		_performanceManagerS = null;
		_performanceManager = null;
		_benchmarkManagerS = null;
		_benchmarkManager = null;
		_appsFlyerManagerS = null;
		_appsFlyerManager = null;		
        _tutorialManager = null;
        _tutorialManagerS = null;
        _statsManagerS = null;
        _statsManager = null;
        _gameManagerS = null;
        _gameManager = null;
        _notificationManagerS = null;
        _notificationManager = null;
	}
	
	void OnDisable()
    {
        // Setting the quitting flag before clearing the references makes IsValid false, so
        // LateUpdate, pause and quit handling stop calling into managers. Because Unity runs Awake
        // only once per component, re-enabling the object later does not call Create again, and
        // the flag stays set.
        _isQuitting = true;
        DestroyObjects();
        _instance = null;
        Debug.Log("Singleton Destroyed");
    }

}
