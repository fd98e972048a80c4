/*
 * Keeps a level's item spawn points stocked with weapons and boosters and hands out spawn
 * positions for players and the enemy AI. Awake gathers the child spawn points, Start checks that
 * there are enough of each item kind, InitLayout places a random starting amount, and Update tops
 * each kind back up on a timer. Spawning and lookups use a wrap-around scan from a random index
 * over the same SpawnPoints array, so Awake must have run before any of them.
 */
using UnityEngine;

public class LayoutDescriptor : MonoBehaviour
{
    public ItemManager.WeaponCategory[] availableWeapons;

    [HideInInspector]
    public GameObject[] SpawnPoints;
    public GameObject[] Player1SpawnPoints;
    public GameObject[] Player2SpawnPoints;
    public GameObject[] EnemyAISpawnPoints;

    // Spawn config vars
    public Vector2 minMaxWeapons = Vector2.zero;
    public Vector2 minMaxBoosters = Vector2.zero;
    public float weaponRespawnRate = 5f;
    public float boosterRespawnRate = 5f;

    /// <summary>
    /// Seconds since the last weapon top-up check; Update resets it to zero.
    /// </summary>
    private float _weaponRespawnCounter = 0f;
    private float _boosterRespawnCounter = 0f;

    /// <summary>
    /// Only direct children that carry a SpawnPoint component are collected, in hierarchy order. A
    /// first pass counts them so the array can be sized exactly, and a second pass fills it.
    /// </summary>
    void Awake()
    {
        int index = 0;
        for(int i=0; i<gameObject.transform.childCount; i++)
        {
            if (gameObject.transform.GetChild(i) != null && gameObject.transform.GetChild(i).GetComponent<SpawnPoint>() != null)
            {
                index++;
            }
        }
        SpawnPoints = new GameObject[index];

        index = 0;
        for (int i = 0; i < gameObject.transform.childCount; i++)
        {
            if (gameObject.transform.GetChild(i) != null && gameObject.transform.GetChild(i).GetComponent<SpawnPoint>() != null)
            {
                SpawnPoints[index] = gameObject.transform.GetChild(i).gameObject;
                index++;
            }
        }
    }

    /// <summary>
    /// Warns when a kind has fewer spawn points than its maximum count, because spawning more items
    /// than there are points ends in the "can't find free spawn point" error.
    /// </summary>
    void Start()
    {
        int count = 0;
        for (int i = 0; i < SpawnPoints.Length; i++) 
        {
            if (SpawnPoints[i] != null && SpawnPoints[i].GetComponent<SpawnPoint>().itemType == ItemManager.GettableItemType.ITEM_WEAPON)
            {
                count++;
            }
        }
        if (count < minMaxWeapons.y)
        {
            DebugUtils.LogWarning("Weapon Spawn Points count is smaller than max Weapons count");
        }

        count = 0;
        for(int i = 0; i < SpawnPoints.Length; i++)
        {
            if (SpawnPoints[i] != null && SpawnPoints[i].GetComponent<SpawnPoint>().itemType == ItemManager.GettableItemType.ITEM_BOOSTER)
            {
                count++;
            }
        }
        if(count < minMaxBoosters.y)
        {
            DebugUtils.LogWarning("Booster Spawn Points count is smaller than max Booster count");
        }
    }

    public void InitLayout()
    {
        // Random.Range with ints excludes its upper bound, hence the + 1: min 2 and max 4 gives
        // Range(2, 5), which picks 2, 3 or 4.
        int weaponsCount = Random.Range((int)minMaxWeapons.x, (int)minMaxWeapons.y + 1);
        for(int i=0; i<weaponsCount; i++)
        {
            SpawnWeapon();
        }

        int boostersCount = Random.Range((int)minMaxBoosters.x, (int)minMaxBoosters.y + 1);
        for (int i = 0; i < boostersCount; i++)
        {
            SpawnBooster();
        }
    }

    void Update()
    {
        // Once the interval has passed, the counter is reset to zero, dropping any overshoot. At
        // most one item of each kind is added per interval, and only while fewer than the maximum
        // are occupied.
        _weaponRespawnCounter += Time.deltaTime;
        if (_weaponRespawnCounter >= weaponRespawnRate)
        {
            _weaponRespawnCounter = 0f;
            if (GetSpawnedWeaponsCount() < minMaxWeapons.y)
            {
                SpawnWeapon();
            }
        }

        _boosterRespawnCounter += Time.deltaTime;
        if (_boosterRespawnCounter >= boosterRespawnRate)
        {
            _boosterRespawnCounter = 0f;
            if (GetSpawnedBoostersCount() < minMaxBoosters.y)
            {
                SpawnBooster();
            }
        }
    }

	/// <summary>
	/// Counts weapon points that currently hold an item, meaning points where IsFree returns false.
	/// </summary>
	int GetSpawnedWeaponsCount()
    {
        int count = 0;
        for(int i=0; i<SpawnPoints.Length; i++)
        {
            if (SpawnPoints[i] != null && !SpawnPoints[i].GetComponent<SpawnPoint>().IsFree()
                && SpawnPoints[i].GetComponent<SpawnPoint>().itemType == ItemManager.GettableItemType.ITEM_WEAPON)
            {
                count++;
            }
        }
        return count;
    }

    int GetSpawnedBoostersCount()
    {
        int count = 0;
        for (int i = 0; i < SpawnPoints.Length; i++)
        {
            if (SpawnPoints[i] != null && !SpawnPoints[i].GetComponent<SpawnPoint>().IsFree()
                && SpawnPoints[i].GetComponent<SpawnPoint>().itemType == ItemManager.GettableItemType.ITEM_BOOSTER)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Scans from a random start to the end of the list, then wraps to the front. With 5 points and
    /// start 3, it checks 3, 4, 0, 1 and 2, so every point is tried once and the first free weapon
    /// point wins.
    /// </summary>
    void SpawnWeapon()
    {
        int startPoint = Random.Range(0, SpawnPoints.Length);
        bool found = false;

        for (int i = startPoint; i < SpawnPoints.Length; i++)
        {
            if (SpawnPoints[i].GetComponent<SpawnPoint>().itemType == ItemManager.GettableItemType.ITEM_WEAPON
                && SpawnPoints[i].GetComponent<SpawnPoint>().IsFree())
            {
                // Range(0, 0) returns 0 when the list is empty, but the ternary then passes the
                // default category instead of indexing.
                int wId = Random.Range(0, availableWeapons.Length);
                SpawnPoints[i].GetComponent<SpawnPoint>().SpawnWeapon(availableWeapons.Length > 0 ? availableWeapons[wId] : default(ItemManager.WeaponCategory));
                found = true;
                break;
            }
        }

        // if there is not found correct spawn point try from start of list
        if(found == false)
        {
            for (int i = 0; i < startPoint; i++)
            {
                if (SpawnPoints[i].GetComponent<SpawnPoint>().itemType == ItemManager.GettableItemType.ITEM_WEAPON
                    && SpawnPoints[i].GetComponent<SpawnPoint>().IsFree())
                {
                    int wId = Random.Range(0, availableWeapons.Length);
                    SpawnPoints[i].GetComponent<SpawnPoint>().SpawnWeapon(availableWeapons.Length > 0 ? availableWeapons[wId] : default(ItemManager.WeaponCategory));
                    found = true;
                    break;
                }
            }
        }

        if(found == false)
        {
            DebugUtils.LogError("Can't find free weapon spawn point");
        }
    }

    void SpawnBooster()
    {
        // Uses the same wrap-around search as SpawnWeapon, restricted to booster points.
        int startPoint = Random.Range(0, SpawnPoints.Length);
        bool found = false;

        for (int i = startPoint; i < SpawnPoints.Length; i++)
        {
            if (SpawnPoints[i].GetComponent<SpawnPoint>().itemType == ItemManager.GettableItemType.ITEM_BOOSTER
                && SpawnPoints[i].GetComponent<SpawnPoint>().IsFree())
            {
                SpawnPoints[i].GetComponent<SpawnPoint>().SpawnBooster();
                found = true;
                break;
            }
        }

        // if there is not found correct spawn point try from start of list
        if (found == false)
        {
            for (int i = 0; i < startPoint; i++)
            {
                if (SpawnPoints[i].GetComponent<SpawnPoint>().itemType == ItemManager.GettableItemType.ITEM_BOOSTER
                    && SpawnPoints[i].GetComponent<SpawnPoint>().IsFree())
                {
                    SpawnPoints[i].GetComponent<SpawnPoint>().SpawnBooster();
                    found = true;
                    break;
                }
            }
        }

        if (found == false)
        {
            DebugUtils.LogError("Can't find free booster spawn point");
        }
    }

    /// <summary>
    /// Only players 1 and 2 are supported. Any other number logs an error and returns Vector3.zero.
    /// </summary>
    public Vector3 GetPlayerXRandomPosition(int player)
    {
        if (player == 1)
        {
            return this.Player1SpawnPoints[Random.Range(0, Player1SpawnPoints.Length)].transform.position;
        }
        if (player == 2)
        {
            return this.Player2SpawnPoints[Random.Range(0, Player2SpawnPoints.Length)].transform.position;
        }
        DebugUtils.LogError("There is no spawn point for Player" + player + " defined in levels Layout Descriptor");
        return Vector3.zero;
    }

    /// <summary>
    /// Falls back to Player 2's spawn points when no enemy AI points are set.
    /// </summary>
    public Vector3 GetEnemyAIRandomPosition()
    {
        if(EnemyAISpawnPoints != null && EnemyAISpawnPoints.Length > 0)
        {
            return this.EnemyAISpawnPoints [Random.Range(0, EnemyAISpawnPoints.Length)].transform.position;
        }
        return this.GetPlayerXRandomPosition(2);
    }

    /// <summary>
    /// Returns a weapon point that is occupied (not free), searched with the same wrap-around from
    /// a random start, or null if no weapon point holds an item.
    /// </summary>
    public SpawnPoint GetRandomWeaponSpawnPoint()
    {
        int startPoint = Random.Range(0, SpawnPoints.Length);

        for (int i = startPoint; i < SpawnPoints.Length; i++)
        {
            if (SpawnPoints[i].GetComponent<SpawnPoint>().itemType == ItemManager.GettableItemType.ITEM_WEAPON
                && !SpawnPoints[i].GetComponent<SpawnPoint>().IsFree())
            {
                return SpawnPoints[i].GetComponent<SpawnPoint>();
            }
        }

        // if there is not found correct spawn point try from start of list
        for (int i = 0; i < startPoint; i++)
        {
            if (SpawnPoints[i].GetComponent<SpawnPoint>().itemType == ItemManager.GettableItemType.ITEM_WEAPON
                && !SpawnPoints[i].GetComponent<SpawnPoint>().IsFree())
            {
                return SpawnPoints[i].GetComponent<SpawnPoint>();
            }
        }

        return null;
    }

    /// <summary>
    /// Compares squared distances, which avoids a square root without changing the order. The
    /// strict &lt; keeps the earliest index on ties, and currentIndex stays -1, leading to a null
    /// return, when no weapon point is occupied.
    /// </summary>
    public SpawnPoint GetClosestWeaponSpawnPoint(Vector3 v3PositionFrom)
    {
        float currentDistance = float.MaxValue;
        int currentIndex = -1;

        for (int i = 0; i < SpawnPoints.Length; i++)
        {
            if (SpawnPoints[i].GetComponent<SpawnPoint>().itemType == ItemManager.GettableItemType.ITEM_WEAPON
                && !SpawnPoints[i].GetComponent<SpawnPoint>().IsFree())
            {
                if((SpawnPoints[i].gameObject.transform.position - v3PositionFrom).sqrMagnitude < currentDistance)
                {
                    currentDistance = (SpawnPoints[i].gameObject.transform.position - v3PositionFrom).sqrMagnitude;
                    currentIndex = i;
                }
            }
        }

        if(currentIndex >= 0)
        {
            return SpawnPoints[currentIndex].GetComponent<SpawnPoint>();
        }

        return null;
    }
}
