/*
 * Bridges Android phone call state into Unity. Initialize creates the native plugin object on the
 * Android UI thread, and the plugin's state strings arrive through OnCallStateChange, which raises
 * OnCallStateChangeEvent with the matching ECallState.
 */
using UnityEngine;

public class CallStateBridge : MonoBehaviour
{

public enum ECallState
{
    CALL_STATE_IDLE = 0,
    CALL_STATE_RINGING = 1,
    CALL_STATE_OFFHOOK = 2
};

public delegate void CallStateHandler(ECallState callState);

/// <summary>
/// Falls back to searching the scene when Start has not yet stored an instance.
/// </summary>
public static CallStateBridge Instance
{
        get
        {
            if (_instance == null)
                _instance = GameObject.FindObjectOfType<CallStateBridge>();
            return _instance;
        }
    }

void Start()
{
    _instance = this;
    DontDestroyOnLoad(this.gameObject);
    this.Initialize();
}

private static CallStateBridge _instance = null;
/// <summary>
/// Starting with an empty delegate lets OnCallStateChange invoke the event without a null check.
/// </summary>
public event CallStateHandler OnCallStateChangeEvent = delegate { };
private AndroidJavaObject _plugin;

public void Initialize()
{
        // Returns early when a plugin object already exists with a non-null native pointer.
        if(_plugin != null)
            if(_plugin.GetRawObject().ToInt32() != 0)
                return;

    AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
    AndroidJavaObject activityInstance = player.GetStatic<AndroidJavaObject>("currentActivity");

    
    // _plugin is assigned later on the UI thread, not before Initialize returns.
    activityInstance.Call("runOnUiThread", new AndroidJavaRunnable(delegate ()
    {

        using(AndroidJavaClass pluginClass = new AndroidJavaClass ("com.valvatix.plugins.callstatus.CallStatus"))
        {
             this._plugin = pluginClass.CallStatic<AndroidJavaObject>("Initialize", activityInstance);
        }
        return;
    }));
}

public void OnCallStateChange(string state)
{
    // Strings other than "0", "1" and "2" raise nothing.
    switch(state)
    {
        case "0":
            OnCallStateChangeEvent(ECallState.CALL_STATE_IDLE);
        break;
        case "1":
            OnCallStateChangeEvent(ECallState.CALL_STATE_RINGING);
        break;
        case "2":
            OnCallStateChangeEvent(ECallState.CALL_STATE_OFFHOOK);
        break;
    }
}

}
