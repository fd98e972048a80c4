using UnityEngine;

// platform specific realisation of the stylus device (Mouse)
public class StylusMouse : IStylusDevice
{
	/// <summary>
	/// Holding LeftShift simulates hovering: the first frame gives ENTER, later frames MOVE, and
	/// release gives one EXIT.
	/// </summary>
	private StylusAction _prevAction = StylusAction.HOVER_EXIT;
	private bool hasPendingEvent;

	// abstract method for the some platform types
	public void Initialize()
	{
	}

	// abstract method for the some platform types
	public bool HasPendingEvent()
	{
		return hasPendingEvent;
	}

	public StylusState GetStylusState()
	{
		// Reading the state consumes the pending flag; while shift is held, Update sets it again
		// every frame.
		hasPendingEvent = false;
		return new StylusState(_prevAction, Input.mousePosition);
	}

	// abstract method for the some platform types
	public void Update()
	{
		if (Input.GetKey(KeyCode.LeftShift) == true)
		{
			if (_prevAction == StylusAction.HOVER_EXIT)
			{
				_prevAction = StylusAction.HOVER_ENTER;
			}
			else if (_prevAction == StylusAction.HOVER_ENTER)
			{
				_prevAction = StylusAction.HOVER_MOVE;
			}

			hasPendingEvent = true;
		}
		else
		{
			if (_prevAction != StylusAction.HOVER_EXIT)
			{
				_prevAction = StylusAction.HOVER_EXIT;

				hasPendingEvent = true;
			}
		}
	}
}
