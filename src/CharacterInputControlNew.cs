using UnityEngine;

/// <summary>
/// The steering humans get: one held button flies a curve to its side (it turns and keeps part of
/// the thrust), both buttons fly straight, none gives no thrust.
/// </summary>
public class CharacterInputControlNew : CharacterInputControl
{
    /// <summary>
    /// Share of the full thrust kept while turning.
    /// </summary>
    private const float TURN_THRUST = 0.6f;

    protected override void Fly(CharacterMovementType move, float dt)
    {
        switch (move)
        {
            case CharacterMovementType.MOVE_LEFT:
                Steer(Maneuverability, dt);
                Thrust(TURN_THRUST);
                break;
            case CharacterMovementType.MOVE_RIGHT:
                Steer(-Maneuverability, dt);
                Thrust(TURN_THRUST);
                break;
            default:
                base.Fly(move, dt);
                break;
        }
    }
}
