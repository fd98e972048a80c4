using UnityEngine;

public class StylusAdapter : IStylusDevice
{
	private IStylusDevice device;

	/// <summary>
	/// Every adapter always wraps the Android hover device, so other platforms rely on that
	/// device's own platform check.
	/// </summary>
	public StylusAdapter()
	{
		device = new StylusAndroidHover();
	}

	// abstract method for the some platform types
	public void Initialize()
	{
		device.Initialize();
	}

	// abstract method for the some platform types
	public bool HasPendingEvent()
	{
		return device.HasPendingEvent();
	}

	public StylusState GetStylusState()
	{
		return device.GetStylusState();
	}

	public void Update()
	{
		device.Update();
	}
}
