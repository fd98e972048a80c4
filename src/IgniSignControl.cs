/*
 * Sets up a flame particle system so its particles collide only with the opposing player and
 * obstacles, chosen from the parent's weapon layer. It raises a hit event when a particle strikes
 * a character on another layer.
 */
using UnityEngine;

public class IgniSignControl : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        string layerName = LayerMask.LayerToName(transform.parent.gameObject.layer);
        // The collision module writes through to the particle system, so setting collidesWith on
        // this local value changes the system.
        ParticleSystem.CollisionModule particleCollision = gameObject.GetComponent<ParticleSystem>().collision;

        // Any other layer name leaves the collision mask unchanged.
        switch (layerName)
        {
            case "Player1Weapon":
                particleCollision.collidesWith = (1 << LayerMask.NameToLayer("Player2")) | 1 << LayerMask.NameToLayer("Obstacles");
                break;
            case "Player2Weapon":
                particleCollision.collidesWith = (1 << LayerMask.NameToLayer("Player1")) | 1 << LayerMask.NameToLayer("Obstacles");
                break;
        }

    }

    void OnParticleCollision(GameObject other)
    {
        string otherLayer = LayerMask.LayerToName(other.layer);
        string thisLayer = LayerMask.LayerToName(transform.parent.gameObject.layer);

        // Compares layer names by substring. "Player1Weapon" contains "Player1", so the owner is
        // skipped, while "Player2" raises the event.
        if (other.GetComponent<Character>() != null && !thisLayer.Contains(otherLayer))
        {
            Singleton.EventManager.Raise(new BaseWeaponControl.PlayerHitEvent(other, ItemManager.Weapon.IGNI_SPAWN, transform.position));
        }
    }
}
