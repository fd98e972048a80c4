using UnityEngine;

/// <summary>
/// Holds a stylus action and screen position that are set only by the constructors, so they do not
/// change afterwards.
/// </summary>
public class StylusState
{
	public StylusState()
	{
		// The default state is a hover exit at the origin.
		Action = StylusAction.HOVER_EXIT;
		XY = Vector2.zero;
	}

	public StylusState(StylusAction act, Vector2 pos)
	{
		Action = act;
		XY = pos;
	}

	public Vector2 XY { get; private set; }
	public StylusAction Action { get; private set; }
}
