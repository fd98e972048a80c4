/// <summary>
/// What a hovering stylus did since the last reading.
/// </summary>
public enum StylusAction
{
    HOVER_ENTER,
    HOVER_MOVE,
    HOVER_EXIT
}
