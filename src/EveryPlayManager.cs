/// <summary>
/// Records battles through Everyplay, from the end of the warm-up to the end of the match, and
/// shows the last recording or the Everyplay hub. Every call is safe when nothing is recording.
/// </summary>
public class EveryPlayManager : BaseSingletonObject
{
    private bool _bPaused;
    private bool _bPausedByApplication;

    protected override void InitInternal()
    {
        base.InitInternal();

        _bPaused = false;
        _bPausedByApplication = false;
    }

    protected override void DeinitInternal()
    {
        StopRecording();
        base.DeinitInternal();
    }

    public void StartRecording()
    {
        if (Everyplay.IsRecording())
        {
            return;
        }

        _bPaused = false;
        _bPausedByApplication = false;
        Everyplay.StartRecording();
    }

    public void StopRecording()
    {
        if (!Everyplay.IsRecording())
        {
            return;
        }

        _bPaused = false;
        _bPausedByApplication = false;
        Everyplay.StopRecording();
    }

    public void PauseRecording()
    {
        if (!Everyplay.IsRecording() || _bPaused)
        {
            return;
        }

        _bPaused = true;
        Everyplay.PauseRecording();
    }

    public void ResumeRecording()
    {
        if (!Everyplay.IsRecording() || !_bPaused)
        {
            return;
        }

        _bPaused = false;
        _bPausedByApplication = false;
        Everyplay.ResumeRecording();
    }

    public void PlayLastRecording()
    {
        Everyplay.PlayLastRecording();
    }

    public void GoToEveryplay()
    {
        Everyplay.Show();
    }

    /// <summary>
    /// Going to the background pauses a running recording; coming back resumes only a recording
    /// that was paused that way, not one the pause popup paused.
    /// </summary>
    public void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            if (Everyplay.IsRecording() && !_bPaused)
            {
                PauseRecording();
                _bPausedByApplication = true;
            }
        }
        else if (_bPausedByApplication)
        {
            ResumeRecording();
        }
    }
}
