// Stand-in for the Everyplay SDK's Everyplay class: keeps the recording state and prints what it is asked to do.
using UnityEngine;

public static class Everyplay
{
    public delegate void WasClosedDelegate();

    // Raised when the player closes the Everyplay view, which no player opens here: nothing is kept.
    public static event WasClosedDelegate WasClosed
    {
        add { }
        remove { }
    }

    private static bool _recording;
    private static bool _hasRecording;

    public static bool IsRecording()
    {
        return _recording;
    }

    public static void StartRecording()
    {
        Debug.Log("[Everyplay] StartRecording");
        _recording = true;
    }

    public static void StopRecording()
    {
        Debug.Log("[Everyplay] StopRecording");
        if (_recording)
        {
            _hasRecording = true;
        }
        _recording = false;
    }

    public static void PauseRecording()
    {
        Debug.Log("[Everyplay] PauseRecording");
    }

    public static void ResumeRecording()
    {
        Debug.Log("[Everyplay] ResumeRecording");
    }

    // The SDK opens its view on the last recording, if there is one.
    public static void PlayLastRecording()
    {
        Debug.Log("[Everyplay] PlayLastRecording" + (_hasRecording ? string.Empty : ": no recording"));
    }

    public static void Show()
    {
        Debug.Log("[Everyplay] Show");
    }

    public static void ResetStub()
    {
        _recording = false;
        _hasRecording = false;
    }
}
