using UnityEngine;

/// <summary>
/// Marks a canvas of the character rig: CharacterGUI sets its sorting order to the root canvas'
/// order plus this offset.
/// </summary>
public class RigSpritesValueComponent : MonoBehaviour
{
    public int iGlobalOffset = 0;
}
