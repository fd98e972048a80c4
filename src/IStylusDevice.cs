/// <summary>
/// A platform's stylus hover source, polled once a frame.
/// </summary>
public interface IStylusDevice
{
    void Initialize();

    bool HasPendingEvent();

    StylusState GetStylusState();

    void Update();
}
