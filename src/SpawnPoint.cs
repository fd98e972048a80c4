using UnityEngine;

/// <summary>
/// A pickup spot of the arena layout. It holds at most one pickup, a weapon or a booster by its
/// itemType; a fighter entering its trigger takes it: a weapon is attached to the fighter, a
/// booster starts on the fighter, or flies to its living enemies for boosters that hit the enemy. The
/// spot is free again once its pickup is taken or destroyed.
/// </summary>
public class SpawnPoint : MonoBehaviour
{
    public ItemManager.GettableItemType itemType = ItemManager.GettableItemType.ITEM_WEAPON;

    /// <summary>
    /// The object standing for the waiting pickup, named after the item; null when the spot is free.
    /// </summary>
    private GameObject _pickup;
    private string _sItemName = string.Empty;
    private ItemManager.Booster _booster;

    public bool IsFree()
    {
        return _pickup == null;
    }

    public void SpawnWeapon(ItemManager.WeaponCategory category)
    {
        _sItemName = Singleton.ItemManager.GetRandomWeaponNameFromCategory(category);
        // A RANDOM_UNLOCKED draw gives no name: nothing is placed and the spot stays free.
        if (string.IsNullOrEmpty(_sItemName))
        {
            return;
        }
        CreatePickup();
    }

    public void SpawnBooster()
    {
        _booster = Singleton.ItemManager.GetRandomBooster();
        _sItemName = Singleton.ItemManager.GetBoosterName(_booster);
        CreatePickup();
    }

    private void CreatePickup()
    {
        if (_pickup != null)
        {
            Destroy(_pickup);
        }

        _pickup = new GameObject("Pickup " + _sItemName);
        _pickup.transform.SetParent(transform, false);
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (_pickup == null)
        {
            return;
        }

        // Only fighters take pickups; weapons and projectiles are not children of a fighter.
        Character character = other.GetComponentInParent<Character>();
        if (character == null || character.IsPlayerDefeated())
        {
            return;
        }

        // The pickup is gone before its effect starts, so the spot is free whatever the effect does.
        Destroy(_pickup);
        _pickup = null;

        if (itemType == ItemManager.GettableItemType.ITEM_WEAPON)
        {
            GiveWeapon(character);
            Singleton.SoundManagerValvatix.PlaySFX(SoundManagerValvatix.TypeOfSFX.CHANGE_WEAPON, float.MaxValue);
        }
        else
        {
            if (Singleton.ItemManager.IsBoosterAffectingEnemy(_booster))
            {
                // It flies to each enemy as a trail, which starts it there on arrival.
                foreach (GameObject enemy in character.enemyTeam.ToArray())
                {
                    if (enemy != null && !enemy.GetComponent<Character>().IsPlayerDefeated())
                    {
                        FollowingBoosterParticleControl trail = (FollowingBoosterParticleControl)Singleton.ParticleManager.SpawnParticleControl(ParticleManager.ParticleType.TRAIL_NEGATIVE_BOOSTER, transform.position);
                        trail.PlayParticleAndFollowBoosterToTargetTransform(enemy.transform, "Prefabs/Boosters/" + _sItemName);
                    }
                }
            }
            else
            {
                StartBooster(character);
            }
            Singleton.SoundManagerValvatix.PlaySFX(SoundManagerValvatix.TypeOfSFX.COLLECT_BOOSTER, float.MaxValue);
        }
    }

    private void GiveWeapon(Character character)
    {
        GameObject weapon = Instantiate(Resources.Load("Prefabs/Weapons/" + _sItemName)) as GameObject;

        // The weapon goes on the owner's weapon layer, as the starting weapon does.
        string weaponLayer = LayerMask.LayerToName(character.gameObject.layer) + "Weapon";
        Usefull.LayerUtils.SetLayerRecursively(weapon, LayerMask.NameToLayer(weaponLayer));

        character.AttachWeapon(weapon);
    }

    private void StartBooster(Character character)
    {
        GameObject booster = Instantiate(Resources.Load("Prefabs/Boosters/" + _sItemName)) as GameObject;
        booster.transform.parent = character.transform;
        booster.transform.localPosition = Vector3.zero;
        booster.GetComponent<BaseBoosterEffect>().SetAffectedPlayerAndStartBooster(character);
    }
}
