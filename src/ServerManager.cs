/*
 * Sends HTTP GET and POST requests to a fixed game API and reports the outcome through a callback.
 * Post and Get start a coroutine on Singleton.Instance. The coroutine builds the URL from
 * protocol, host, port, version and method path, adds the default headers, waits for the response
 * and calls back with a success flag and text. Verified users get an extra header derived from
 * their credentials ID.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;

[System.Serializable]
public class ServerResponse
{
    public string status;
    public string data;
}

public class ServerManager
{
   	private const string PROTOCOL = "https";
	private const string URL = "api.game-server.example";
    private const int PORT = 443;
    private const string API_VERSION = "v1";

	private const string API_KEY = "API_KEY_PLACEHOLDER";
    private const string PRIVATE_KEY = "PRIVATE_KEY_PLACEHOLDER";
    
    //-------------------------------------------------------------------------------------------

    public ServerManager()
    {
    }

    //-------------------------------------------------------------------------------------------

    public void Post(string methodUrl, WWWForm form, System.Action<bool, string> callback)
    {
        // The request runs as a coroutine hosted on Singleton.Instance, so that object must be
        // active.
        Singleton.Instance.StartCoroutine(RequestCoroutine("post", methodUrl, form, callback));
    }

    //-------------------------------------------------------------------------------------------

    public void Get(string methodUrl, System.Action<bool, string> callback)
    {
        Singleton.Instance.StartCoroutine(RequestCoroutine("get", methodUrl, null, callback));
    }

    //-------------------------------------------------------------------------------------------

    IEnumerator RequestCoroutine(string method, string methodUrl, WWWForm form, System.Action<bool, string> callback)
    {
        string url = GetFullUrl(methodUrl);
        
        UnityWebRequest www;
        // Any method string other than "post" results in a GET.
        if (method == "post")
        {
            www = UnityWebRequest.Post(url, form);
        }
        else
        {
            www = UnityWebRequest.Get(url);
        }

        AddDefaultHeaders(ref www);

        // Suspends the coroutine until the response or an error arrives.
        yield return www.Send();

        // Only network-level failures report false; a response with an HTTP error status still
        // reports true with its body text.
        if(www.isNetworkError) {
            UnityEngine.Debug.Log(www.error);
            // The callback is optional; null is skipped.
            if (callback != null) callback(false, www.error);
        }
        else {
            UnityEngine.Debug.Log(www.downloadHandler.text);
            if (callback != null) callback(true, www.downloadHandler.text);
        }
    }

    //-------------------------------------------------------------------------------------------

    private string GetFullUrl(string methodUrl)
    {
        return string.Format("{0}://{1}:{2}/{3}/{4}", PROTOCOL, URL, PORT, API_VERSION, methodUrl);
    }

    //-------------------------------------------------------------------------------------------

    private void AddDefaultHeaders(ref UnityWebRequest www)
    {
        // The version constant is sent in the application version header.
        www.SetRequestHeader("applicationversion", API_VERSION);
        www.SetRequestHeader("x-plat", GetRuntimePlatform());
        www.SetRequestHeader("x-custom-auth", API_KEY);
        // The private header is added only for verified users.
        if (Singleton.DataManager.ProfileManager.Viewer.IsVerifiedUser())
        {
            string strPrivateAuth = GetUserPrivateAuth();
            www.SetRequestHeader("x-cutom-private-auth", strPrivateAuth);
        }
    }

    //-------------------------------------------------------------------------------------------

    private static string GetUserPrivateAuth()
    {
        string strCredentialsID = Singleton.DataManager.ProfileManager.Viewer.GetCredentialsID();
        // The credentials ID and key are joined with an underscore, and the UTF-8 bytes are
        // Base64-encoded; the result is encoded, not hashed.
        string strPrivateAuth = strCredentialsID + "_" + PRIVATE_KEY;
        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(strPrivateAuth);
        return System.Convert.ToBase64String(bytes);
    }

    //-------------------------------------------------------------------------------------------

    private string GetRuntimePlatform()
    {
        // Returns the same value on every platform.
        return "AGP";
    }

    //-------------------------------------------------------------------------------------------

}
