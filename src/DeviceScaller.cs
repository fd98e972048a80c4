using UnityEngine;

/// <summary>
/// On the root canvas: tells its listeners when the screen size is first known and whenever it
/// changes (e.g. PerformanceManager lowers the resolution), so they can re-read laid-out positions.
/// </summary>
public class DeviceScaller : MonoBehaviour
{
    public delegate void DeviceScallerRefresh();
    public event DeviceScallerRefresh OnDeviceScallerRefresh = delegate { };

    private int _iScreenWidth = -1;
    private int _iScreenHeight = -1;

    /// <summary>
    /// Checked in LateUpdate, after every listener's Start has subscribed and the frame's layout
    /// is done.
    /// </summary>
    void LateUpdate()
    {
        if (Screen.width != _iScreenWidth || Screen.height != _iScreenHeight)
        {
            _iScreenWidth = Screen.width;
            _iScreenHeight = Screen.height;
            OnDeviceScallerRefresh();
        }
    }
}
