using System;

/// <summary>
/// Names this run's log file, under DataManager.PathData.LogsPathName, for the error reports
/// that the game mails to support.
/// </summary>
public class ErrorHandler : BaseSingletonObject
{
    private string _uniqueErrorFilename;

    /// <summary>
    /// Built on the first call and kept for the whole run.
    /// </summary>
    public string GetUniqueErrorFilename()
    {
        if (_uniqueErrorFilename == null)
        {
            _uniqueErrorFilename = DataManager.PathData.LogsPathName + "/log_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".txt";
        }
        return _uniqueErrorFilename;
    }
}
