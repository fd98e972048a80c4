/*
 * Platform-neutral sensor layer: it reports no accelerometer or gyroscope and zero vectors, and
 * platform subclasses replace the capability flags and readings.
 */
using UnityEngine;

// interface for the sensors and the default platform specific realisation
public class ISensors
{
	/// <summary>
	/// Subclass constructors run after this one, so any flags they set override the false defaults
	/// below.
	/// </summary>
	protected readonly SensorsCaps _caps = new SensorsCaps();

	public ISensors()
	{
		_caps.accelerometer = false;
		_caps.gyroscope = false;
	}

	public virtual SensorsCaps GetCaps()
	{
		// Returns the same instance on every call, so a caller's change to a flag is seen by every
		// other caller.
		return _caps;
	}

	public virtual Vector3 GetAccelerationVector()
	{
		return new Vector3();
	}

	public virtual Vector3 GetRotationDelta()
	{
		return new Vector3();
	}

	public class SensorsCaps
	{
		public bool accelerometer;
		public bool gyroscope;
	}
}
