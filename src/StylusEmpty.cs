using UnityEngine;

// platform specific realisation of the stylus device (NO Hover SDK)
public class StylusEmpty : IStylusDevice
{
	// holder for the stylus state
	private StylusState empty = new StylusState();

	// abstract method for the some platform types
	public void Initialize()
	{
	}

	// abstract method for the some platform types
	public bool HasPendingEvent()
	{
		// Never reports events, so callers always read the default out-of-range state.
		return false;
	}

	public StylusState GetStylusState()
	{
		return empty;
	}

	// abstract method for the some platform types
	public void Update()
	{
	}
}
