/*
 * Game-wide registry of weapons and boosters: it maps each enum value to a category, a name string
 * or a random pick, and it finds the scene's LayoutDescriptor. Init subscribes to scene load and
 * close events. On BEGIN of a battle or main-menu scene the descriptor is found and initialised,
 * and on END of either scene it is dropped. The random pickers walk the enum up to its count
 * marker and translate the chosen value through GetWeaponName or GetBoosterName.
 */
using UnityEngine;

public class ItemManager : BaseSingletonObject
{
	// Weapons enum
	public enum Weapon
	{
		HAMMER,
		PISTOL,
		CHAINBALL,
		NUNCHAKU,
		MINIGUN,
		GRAVITYBALL,
		GRAVITYMOUSE,
		LASERGUN,
		PIKE,
		STUNMACE,
		SWORD,
		SWORDSHEMAN,
		PIZZA,
		IGNI_SPAWN,
		LIGHTSABER,
		BATARANG_LAUNCHER,
		RANDOM_UNLOCKED,
		BOW,
		UZI,
		PICKAXE,
		AXE,

		/// <summary>
		/// The loops stop here, so members declared after this marker are never drawn or
		/// categorised.
		/// </summary>
		__WEAPONS_COUNT,
		__NONE
	}

	public enum WeaponCategory
	{
		WEAPON_MELEE,
		WEAPON_RANGE,
		WEAPON_SHOOTABLE
	}

	// Boosters enum
	public enum Booster
	{
		SPEED_UP,
		SLOW_DOWN,
		INVERT_STEER,
		DEADLY_TOUCH,
		SHIELD,

		/// <summary>
		/// Upper bound for the booster loops and for GetRandomBooster; new boosters go above it.
		/// </summary>
		__BOSTERS_COUNT
	}

	public enum GettableItemType
	{
		ITEM_WEAPON,
		ITEM_BOOSTER
	}

	private LayoutDescriptor layoutDescriptor;

	public ItemManager()
	{
	}

	public string GetBoosterName(Booster booster)
	{
		switch (booster)
		{
			case Booster.SPEED_UP:
				return "SpeedUpBooster";

			case Booster.SLOW_DOWN:
				return "SlowDownBooster";

			case Booster.INVERT_STEER:
				return "InvertSteerBooster";

			case Booster.DEADLY_TOUCH:
				return "DeadlyTouchBooster";

			case Booster.SHIELD:
				return "ShieldBooster";

			default:
				DebugUtils.LogWarning("Cant' find booster name: " + booster);
				return string.Empty;
		}
	}

	/// <summary>
	/// The mask holds 0..4 in order, so the pick is uniform over all five boosters; for example,
	/// idx 2 gives INVERT_STEER and "InvertSteerBooster".
	/// </summary>
	public string GetRandomBoosterName()
	{
		//iterate through all possibilities
		int possibilitiesCount = 0;
		for (int j = 0; j < (int)Booster.__BOSTERS_COUNT; j++)
		{
			possibilitiesCount++;
		}

		//get random from 0 to possibilitiesCount - calc the real booster
		int[] possibilityMask = new int[possibilitiesCount];
		for (int j = 0; j < possibilitiesCount; j++)
		{
			possibilityMask[j] = j;
		}

		// Random.Range with int arguments excludes the upper bound, so idx is in
		// 0..possibilitiesCount-1.
		int idx = UnityEngine.Random.Range(0, possibilitiesCount);
		Booster boosterToReturn = (Booster)possibilityMask[idx];
		string nameToReturn = GetBoosterName(boosterToReturn);
		return nameToReturn;
	}

	public Booster GetRandomBooster()
	{
		return (Booster)UnityEngine.Random.Range(0, (int)Booster.__BOSTERS_COUNT);
	}

	// returns true if booster affect both players (for example booster "SlowDown")
	// if false then booster affect only player who picked it up (for example booster "Shield")
	public bool IsBoosterAffectingEnemy(Booster name)
	{
		// Only SLOW_DOWN and INVERT_STEER return true; unknown values fall to false.
		switch (name)
		{
			case Booster.SPEED_UP:
				return false;
			case Booster.SLOW_DOWN:
				return true;
			case Booster.INVERT_STEER:
				return true;
			case Booster.DEADLY_TOUCH:
				return false;
			case Booster.SHIELD:
				return false;
			default:
				return false;
		}
	}

	~ItemManager()
	{
	}

	// override base method
	protected override void InitInternal()
	{
		base.InitInternal();
		// These handlers stay attached until DeinitInternal removes them.
		Singleton.ScenesManager.OnSceneLoad += OnSceneLoad;
		Singleton.ScenesManager.OnSceneClose += OnSceneClose;
	}

	// override base method
	protected override void DeinitInternal()
	{
		// Skips unsubscribing when the Singleton is no longer valid, so ScenesManager is not
		// touched during teardown.
		if (Singleton.IsValid)
		{
			Singleton.ScenesManager.OnSceneLoad -= OnSceneLoad;
			Singleton.ScenesManager.OnSceneClose -= OnSceneClose;
		}

		base.DeinitInternal();
	}

	private void OnSceneLoad(ScenesManager.ESceneType sceneType, ScenesManager.LevelStatePhase phase)
	{
		// Only battle and main-menu scenes carry a layout here; every other scene type is ignored.
		if (sceneType != ScenesManager.ESceneType.SCENE_BATTLE && sceneType != ScenesManager.ESceneType.SCENE_MAIN_MENU)
		{
			return;
		}
		switch (phase)
		{
			case ScenesManager.LevelStatePhase.BEGIN:
				// Searches the loaded scene once per BEGIN and keeps the first LayoutDescriptor it
				// finds.
				layoutDescriptor = UnityEngine.Object.FindObjectOfType<LayoutDescriptor>();

				if (layoutDescriptor != null)
				{
					layoutDescriptor.InitLayout();
				}
				else
				{
					UnityEngine.Debug.Log("Can't find LayoutDescriptor on this scene: " + sceneType.ToString());
				}
				break;

			default:
				break;
		}
	}

	private void OnSceneClose(ScenesManager.ESceneType sceneType, ScenesManager.LevelStatePhase phase)
	{
		if (sceneType != ScenesManager.ESceneType.SCENE_BATTLE && sceneType != ScenesManager.ESceneType.SCENE_MAIN_MENU)
		{
			return;
		}
		switch (phase)
		{
			case ScenesManager.LevelStatePhase.END:
				layoutDescriptor = null;
				break;

			default:
				break;
		}
	}

	public void Update()
	{
		if(layoutDescriptor) 
		{
			return;
		}
	}

	public WeaponCategory GetWeaponCategory(Weapon weapon)
	{
		// RANDOM_UNLOCKED has no case here, so it reaches the default branch, logs a warning and
		// counts as melee.
		switch (weapon)
		{
			case Weapon.HAMMER:
			case Weapon.PIKE:
			case Weapon.STUNMACE:
			case Weapon.SWORD:
			case Weapon.SWORDSHEMAN:
			case Weapon.LIGHTSABER:
			case Weapon.PICKAXE:
			case Weapon.AXE:
				return WeaponCategory.WEAPON_MELEE;
			case Weapon.CHAINBALL:
			case Weapon.NUNCHAKU:
			case Weapon.GRAVITYBALL:
			case Weapon.GRAVITYMOUSE:
			case Weapon.PIZZA:
				return WeaponCategory.WEAPON_RANGE;
			case Weapon.PISTOL:
			case Weapon.MINIGUN:
			case Weapon.LASERGUN:
			case Weapon.IGNI_SPAWN:
			case Weapon.BATARANG_LAUNCHER:
			case Weapon.BOW:
			case Weapon.UZI:
				return WeaponCategory.WEAPON_SHOOTABLE;
			default:
				DebugUtils.LogWarning("Cant' find weapon category: " + weapon);
				return WeaponCategory.WEAPON_MELEE;
		}
	}

	public string GetWeaponName(Weapon weapon)
	{
		// Every returned string is prefixed with Melee/, Ranged/ or Shootable/, matching the
		// category from GetWeaponCategory; RANDOM_UNLOCKED gets an empty string and a warning.
		switch (weapon)
		{
			case Weapon.HAMMER:
				return "Melee/Hammer";

			case Weapon.PIKE:
				return "Melee/Pike";

			case Weapon.STUNMACE:
				return "Melee/StunMace";

			case Weapon.SWORD:
				return "Melee/Sword";

			case Weapon.SWORDSHEMAN:
				return "Melee/SwordSheman";

			case Weapon.LIGHTSABER:
				return "Melee/Lightsaber";

			case Weapon.PICKAXE:
				return "Melee/Pickaxe";

			case Weapon.AXE:
				return "Melee/Axe";

			case Weapon.NUNCHAKU:
				return "Ranged/Nunchaku";

			case Weapon.CHAINBALL:
				return "Ranged/ChainBall";

			case Weapon.GRAVITYBALL:
				return "Ranged/GravityBall";

			case Weapon.GRAVITYMOUSE:
				return "Ranged/GravityMouse";

			case Weapon.PIZZA:
				// PIZZA is a ranged weapon whose name string is ChainBallPizza.
				return "Ranged/ChainBallPizza";

			case Weapon.PISTOL:
				return "Shootable/Pistol";

			case Weapon.MINIGUN:
				return "Shootable/Minigun";

			case Weapon.LASERGUN:
				return "Shootable/LaserGun";

			case Weapon.IGNI_SPAWN:
				return "Shootable/IgniSign";

			case Weapon.BATARANG_LAUNCHER:
				return "Shootable/BatarangWeapon";
				
			case Weapon.BOW:
				return "Shootable/BowWeapon";

			case Weapon.UZI:
				return "Shootable/Uzi";

			default:
				DebugUtils.LogWarning("Cant' find weapon name: " + weapon);
				return string.Empty;
		}
	}

	/// <summary>
	/// A first pass counts the matching weapons so the array can be sized, and a second pass fills
	/// it with their enum values.
	/// </summary>
	public string GetRandomWeaponNameFromCategory(WeaponCategory weaponCategory)
	{
		//iterate through all possibilities
		int possibilitiesCount = 0;
		for (int j = 0; j < (int)Weapon.__WEAPONS_COUNT; j++)
		{
			Weapon individualWeapon = (Weapon)j;
			if (GetWeaponCategory(individualWeapon) == weaponCategory)
			{
				possibilitiesCount++;
			}
		}

		//get random from 0 to possibilitiesCount - calc the real weapon
		int[] possibilityMask = new int[possibilitiesCount];
		// Write cursor into possibilityMask; it ends equal to possibilitiesCount.
		int possibilityCounter = 0;
		for (int j = 0; j < (int)Weapon.__WEAPONS_COUNT; j++)
		{
			Weapon individualWeapon = (Weapon)j;
			if (GetWeaponCategory(individualWeapon) == weaponCategory)
			{
				possibilityMask[possibilityCounter] = j;
				possibilityCounter++;
			}
		}

		// Example: WEAPON_RANGE fills the mask with [2,3,5,6,12]; idx 3 gives 6, GRAVITYMOUSE,
		// which becomes "Ranged/GravityMouse". Melee also counts RANDOM_UNLOCKED, and drawing it
		// returns an empty string.
		int idx = UnityEngine.Random.Range(0, possibilitiesCount);
		Weapon weaponToReturn = (Weapon)possibilityMask[idx];
		string nameToReturn = GetWeaponName(weaponToReturn);
		return nameToReturn;
	}

	public string GetRandomWeapon()
	{
		// Draws any value 0..20, RANDOM_UNLOCKED included, so an empty name string is possible.
		Weapon weaponToReturn = (Weapon)UnityEngine.Random.Range(0, (int)Weapon.__WEAPONS_COUNT);
		string nameToReturn = GetWeaponName(weaponToReturn);
		return nameToReturn;
	}

	public string GetCharacterWeapon(string characterId)
	{
		// The character's configured weapon enum comes from ConfigManager and is turned into its
		// name string.
		return GetWeaponName(Singleton.DataManager.ConfigManager.Viewer.GetCharacterWeapon(characterId));
	}
}
