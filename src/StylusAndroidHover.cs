using UnityEngine;

// platform specific realisation of the stylus device (Hover SDK)
public class StylusAndroidHover : IStylusDevice
{
	private const int ACTION_HOVER_MOVE = 7;
	private const int ACTION_HOVER_ENTER = 9;
	private const int ACTION_HOVER_EXIT = 10;

	private AndroidJavaObject _plugin;

	// holder for the stylus state
	private StylusState stylusState = new StylusState();

	// abstract method for the some platform types
	public void Initialize()
	{
		// Off Android the plugin stays null, so every later call returns the cached state or
		// false.
		if (Application.platform != RuntimePlatform.Android)
		{
			return;
		}

		// A plugin holding a zero native handle is treated as missing and is created again.
		if (_plugin != null && _plugin.GetRawObject().ToInt32() != 0)
		{
			return;
		}

		var UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		var currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

		using (var pluginClass = new AndroidJavaClass("com.valvatix.hoverplugin.HoverPluginValvatix"))
		{
			// No need to call Activity.onCreate explicitly as this is already performed by the underlying UnityPlayer.
			_plugin = pluginClass.CallStatic<AndroidJavaObject>("Initialize", currentActivity);
		}
	}

	// abstract method for the some platform types
	public bool HasPendingEvent()
	{
		if (_plugin == null)
		{
			return false;
		}

		return _plugin.Call<bool>("HasPendingEvent");
	}

	public StylusState GetStylusState()
	{
		// Without a live plugin or a queued event the last known state is returned, so callers
		// keep the previous hover position.
		if(_plugin == null || _plugin.GetRawObject().ToInt32() == 0)
		{
			return stylusState;
		}
		
		if (!_plugin.Call<bool>("HasPendingEvent"))
		{ 
			return stylusState;
		}

		// The event's wrapper is disposed at once, so no Java reference is left to pile up.
		using (var javaMotionEventObj = _plugin.Call<AndroidJavaObject>("GetMotionEvent"))
		{
			var action = GetStylusActionFromJava(javaMotionEventObj);
			var pos = GetStylusPosFromJava(javaMotionEventObj);

			stylusState = new StylusState(action, pos);
		}

		return stylusState;
	}

	private Vector2 GetStylusPosFromJava(AndroidJavaObject javaObj)
	{
		if (javaObj == null)
		{
			return Vector2.zero;
		}

		if (javaObj.GetRawObject().ToInt32() == 0)
		{
			return Vector2.zero;
		}

		float x = javaObj.Call<float>("getX");
		float y = javaObj.Call<float>("getY");

		// Y is flipped because the Android event measures from the top while Unity screen space
		// measures from the bottom.
		return new Vector2(x, Screen.height - y);
	}

	private StylusAction GetStylusActionFromJava(AndroidJavaObject javaObj)
	{
		if (javaObj == null)
		{
			return StylusAction.HOVER_EXIT;
		}
		if (javaObj.GetRawObject().ToInt32() == 0)
		{
			return StylusAction.HOVER_EXIT;
		}

		int val = javaObj.Call<int>("getAction");

		if (val == ACTION_HOVER_ENTER)
		{
			return StylusAction.HOVER_ENTER;
		}
		else if (val == ACTION_HOVER_MOVE)
		{
			return StylusAction.HOVER_MOVE;
		}
		else if (val == ACTION_HOVER_EXIT)
		{
			return StylusAction.HOVER_EXIT;
		}
		// Any other action code, such as a touch, is reported as the stylus leaving.
		return StylusAction.HOVER_EXIT;
	}

	// abstract method for the some platform types
	public void Update()
	{

	}
}
