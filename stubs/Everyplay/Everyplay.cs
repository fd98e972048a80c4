// Stand-in for the Everyplay SDK's Everyplay class: keeps the recording state and whether its view is open,
// and prints what it is asked to do.
using UnityEngine;

public static class Everyplay
{
    public delegate void WasClosedDelegate();

    // Raised when the player closes the Everyplay view.
    public static event WasClosedDelegate WasClosed;

    private static bool _recording;
    private static bool _paused;
    private static bool _hasRecording;
    private static bool _viewOpen;

    public static bool IsRecording()
    {
        return _recording;
    }

    public static bool IsPaused()
    {
        return _recording && _paused;
    }

    public static void StartRecording()
    {
        Debug.Log("[Everyplay] StartRecording");
        _recording = true;
        _paused = false;
    }

    public static void StopRecording()
    {
        Debug.Log("[Everyplay] StopRecording");
        if (_recording)
        {
            _hasRecording = true;
        }
        _recording = false;
        _paused = false;
    }

    public static void PauseRecording()
    {
        Debug.Log("[Everyplay] PauseRecording");
        if (_recording)
        {
            _paused = true;
        }
    }

    public static void ResumeRecording()
    {
        Debug.Log("[Everyplay] ResumeRecording");
        _paused = false;
    }

    // Opens the view on the last recording, if there is one.
    public static void PlayLastRecording()
    {
        Debug.Log("[Everyplay] PlayLastRecording" + (_hasRecording ? string.Empty : ": no recording"));
        if (_hasRecording)
        {
            _viewOpen = true;
        }
    }

    public static void Show()
    {
        Debug.Log("[Everyplay] Show");
        _viewOpen = true;
    }

    // Test and host side: whether the view is open, and the player closing it.
    public static bool StubViewOpen
    {
        get { return _viewOpen; }
    }

    public static void StubCloseView()
    {
        if (_viewOpen)
        {
            _viewOpen = false;
            Debug.Log("[Everyplay] view closed");
            if (WasClosed != null)
            {
                WasClosed();
            }
        }
    }

    public static void ResetStub()
    {
        WasClosed = null;
        _recording = false;
        _paused = false;
        _hasRecording = false;
        _viewOpen = false;
    }
}
