using UnityEngine;

/// <summary>
/// Grip points of a weapon: the fighter's hands (PositionConstraint) follow these nodes.
/// </summary>
public class WeaponAnimation : MonoBehaviour
{
    public GameObject IKHandL;
    public GameObject IKHandR;
}
