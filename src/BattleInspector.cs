/*
 * Spawns characters into the battle and keeps the two team lists that characters use to find their
 * enemies. Start finds the anchor and layout objects by name and subscribes to the current
 * objective's spawn events, which forward to SpawnPlayer and SpawnAI. Both spawn methods
 * instantiate a prefab under the anchor, place it, set its layer, ids, orientation and trail, add
 * it to BlueTeam or RedTeam by player number, attach any mission booster, and end with
 * ResolveEnemy, which gives the character the opposite list. KillAllAI later walks both lists to
 * force AI characters down.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using static Usefull;

public class BattleInspector : MonoBehaviour {

	/// <summary>
	/// Pointer at Player unit on scene
	/// </summary>
	public GameObject Player1;

	/// <summary>
	/// Pointer at second player unit on scene
	/// </summary>
	public GameObject Player2;

	/// <summary>
	/// Component that defines i.e level of ground fo asigning spawn coordinates
	/// </summary>
	public LayoutDescriptor layoutDesc;

	/// <summary>
	/// Root Object of all spawned monsters in current scean.
	/// </summary>
	private GameObject _anchor;

	/// <summary>
	/// List of characters of team one
	/// </summary>
	public List<GameObject> BlueTeam = new List<GameObject>();

	/// <summary>
	/// List of characters of team two
	/// </summary>
	public List<GameObject> RedTeam = new List<GameObject>();

	/// <summary>
	/// Used only to name AI instances; it starts at 1 and keeps rising across every SpawnAI call,
	/// so names stay distinct.
	/// </summary>
	private int _iEnemyAINumber = 1;

	// Use this for initialization
	protected virtual void Start () {
		// Both lookups use exact object names, so the scene must contain objects called
		// PlayersAnchor and LayoutDescriptor when Start runs.
		_anchor = GameObject.Find ("PlayersAnchor");
		layoutDesc = GameObject.Find ("LayoutDescriptor").GetComponent<LayoutDescriptor> ();

		Singleton.GameManager.CurrentObjective.OnEnemyCharaterSpawn += OnSpawnAIEvent;
		Singleton.GameManager.CurrentObjective.OnPlayerCharaterSpawn += OnSpawnPlayerEvent;
	}

	private void OnDestroy() {
		// Unsubscription only happens while Singleton.IsValid holds, so teardown does not reach
		// into the game manager otherwise.
		if (Singleton.IsValid) {
			Singleton.GameManager.CurrentObjective.OnEnemyCharaterSpawn -= OnSpawnAIEvent;
			Singleton.GameManager.CurrentObjective.OnPlayerCharaterSpawn -= OnSpawnPlayerEvent;
		}
	}

	/// <summary>
	/// Spawns players.
	/// </summary>
	/// <param name="playerNumber">Wich player.</param>
	/// <param name="characterPrefab">Character prefab id.</param>
	public void SpawnPlayer(int playerNumber, string characterPrefab = "")
	{
		GameObject instance = GameObject.Instantiate (Singleton.DataManager.PrefabLoader.LoadCharacterPrefab (characterPrefab) as GameObject);
		instance.transform.parent = _anchor.transform;
		instance.transform.position = this.layoutDesc.GetComponent<LayoutDescriptor>().GetPlayerXRandomPosition(playerNumber);
		instance.name=("Player" + playerNumber);

		instance.SetLayerRecursively (LayerMask.NameToLayer ("Player" + playerNumber));
		instance.GetComponent<Character> ().PlayerId = playerNumber;
		instance.GetComponent<Character> ().CharacterId = characterPrefab;

		// PLAYER is set before any steering swap because ChangeSteering copies controlType from
		// the old input component into the new one.
		instance.GetComponent<CharacterInputControl> ().controlType = CharacterInputControl.ControlType.PLAYER;
		// Any number other than 1 is treated as the second player: it faces left, gets the red
		// trail and joins RedTeam.
		if (playerNumber == 1) {
			instance.GetComponent<Character> ().SetOrientation (Character.PlayerOrientation.RIGHT);
			instance.GetComponent<Character> ().trailParticle = Singleton.ParticleManager.SpawnAndAttachParticleControl (ParticleManager.ParticleType.TRAIL_BLUE, instance);
			Player1 = instance;
			BlueTeam.Add (Player1);
		} else {
			instance.GetComponent<Character> ().SetOrientation (Character.PlayerOrientation.LEFT);
			instance.GetComponent<Character> ().trailParticle = Singleton.ParticleManager.SpawnAndAttachParticleControl (ParticleManager.ParticleType.TRAIL_RED, instance);
			Player2 = instance;	
			RedTeam.Add (Player2);
		}
		if (Singleton.DebugManager.IsOldSteeringActve () == false) {
			ChangeSteering (instance);
		}

		// The booster prefab is loaded from Resources at Prefabs/Boosters/ plus the booster name,
		// parented to the character at zero local offset, flagged as a mission mod and started on
		// this character.
		if (Singleton.GameManager.CurrentObjective.IsAnyCharacterMod()) {
			var path = "Prefabs/Boosters/";
			
			path += Singleton.ItemManager.GetBoosterName(Singleton.GameManager.CurrentObjective.GetCharacterMod());
			
			GameObject mod = GameObject.Instantiate(Resources.Load(path)) as GameObject;
			mod.transform.parent = instance.transform;
			mod.transform.localPosition = new Vector3(0, 0 , 0);
			mod.GetComponent<BaseBoosterEffect>().SetMissionMod (true);
			mod.GetComponent<BaseBoosterEffect>().SetAffectedPlayerAndStartBooster (instance.GetComponent<Character>());
		}

			// Must come after the team add above, since ResolveEnemy only assigns an enemy list to
			// a character already in BlueTeam or RedTeam.
			Singleton.GameManager.battleInspector.ResolveEnemy(instance);

	}

	/// <summary>
	/// Spawns the AI. Differ with layer only. Which means which team it is part of
	/// </summary>
	/// <param name="playerNumber">Player number.</param>
	/// <param name="layer">Layer.</param>
	public void SpawnAI(string layer, int playerNumber, string enemyPrefab="", bool isAdditionalSpawn = false)
	{
		GameObject instance = GameObject.Instantiate (Singleton.DataManager.PrefabLoader.LoadCharacterPrefab (enemyPrefab) as GameObject);
		instance.transform.parent = _anchor.transform;
		// A first spawn uses the per-player position for playerNumber; an additional spawn takes a
		// random enemy AI position from the layout instead.
		if( ! isAdditionalSpawn)
		{
			instance.transform.position = this.layoutDesc.GetComponent<LayoutDescriptor>().GetPlayerXRandomPosition(playerNumber);
		}
		else
		{
			Vector3 vecSpawnPos = this.layoutDesc.GetComponent<LayoutDescriptor>().GetEnemyAIRandomPosition();
			instance.transform.position = vecSpawnPos;
		}
		
		// Post-increment names the first AI EnemyAI1 and moves the counter to 2; the team suffix
		// is appended below, e.g. EnemyAI1_blue.
		instance.name=("EnemyAI" + _iEnemyAINumber++);

		instance.SetLayerRecursively (LayerMask.NameToLayer (layer));
		instance.GetComponent<Character> ().PlayerId = playerNumber;
		instance.GetComponent<Character> ().CharacterId = enemyPrefab;
		instance.GetComponent<CharacterInputControl> ().controlType = CharacterInputControl.ControlType.AI;
		var ai = instance.AddComponent<AIinputControl>();
		
		// A number other than 1 or 2 logs an error and leaves the character in no team, with no
		// orientation or trail set, so ResolveEnemy gives it no enemy list.
		switch (playerNumber) {
		case 1:
			BlueTeam.Add(instance);
			instance.name += "_blue";
			instance.GetComponent<Character> ().SetOrientation (Character.PlayerOrientation.RIGHT);
			instance.GetComponent<Character> ().trailParticle = Singleton.ParticleManager.SpawnAndAttachParticleControl (ParticleManager.ParticleType.TRAIL_BLUE, instance);
			break;
		case 2:
			RedTeam.Add(instance);
			instance.name += "_red";
			instance.GetComponent<Character> ().SetOrientation (Character.PlayerOrientation.LEFT);
			instance.GetComponent<Character> ().trailParticle = Singleton.ParticleManager.SpawnAndAttachParticleControl (ParticleManager.ParticleType.TRAIL_RED, instance);
			break;
		default:
			Debug.LogError("There are only two teams");
			break;
		}

		if (Singleton.GameManager.CurrentObjective.IsAnyCharacterMod()) {
			var path = "Prefabs/Boosters/";
		
			path += Singleton.ItemManager.GetBoosterName(Singleton.GameManager.CurrentObjective.GetCharacterMod());
		
			GameObject mod = GameObject.Instantiate(Resources.Load(path)) as GameObject;
			mod.transform.parent = instance.transform;
			mod.transform.localPosition = new Vector3(0, 0 , 0);
			mod.GetComponent<BaseBoosterEffect>().SetMissionMod (true);
			mod.GetComponent<BaseBoosterEffect>().SetAffectedPlayerAndStartBooster (instance.GetComponent<Character>());
		}
	
			Singleton.GameManager.battleInspector.ResolveEnemy(instance);
						
	}

	private void OnSpawnAIEvent( string layer, int playerNumber , string prefabId, bool isAdditionalSpawn) {
		SpawnAI(layer, playerNumber, prefabId, isAdditionalSpawn);
	}

	private void OnSpawnPlayerEvent(int playerNumber, string prefabId) {
		SpawnPlayer(playerNumber, prefabId);
	}

	/// <summary>
	/// Red is checked before blue and the method returns after the first removal; a character in
	/// neither list logs an error and nothing changes.
	/// </summary>
	public void RemoveEnemyFromList(GameObject player)
	{
		if (RedTeam.Contains (player)) {
			RedTeam.Remove(player);
			return;
		} else
		if (BlueTeam.Contains (player)) {
			BlueTeam.Remove(player);
			return;
		}
		Debug.LogError ("Player has to have team");
	}

	/// <summary>
	/// Anything that is not the stored Player1 or Player2 object counts as AI, including objects in
	/// no team.
	/// </summary>
	public bool IsPlayerAnEnemyAI(GameObject player) {
		if (Player1 == player || Player2 == player)
			return false;
		return true;
	}

	/// <summary>
	/// Stores a reference to the opposite list, not a copy, so later additions or removals on that
	/// team show up in the character's enemyTeam. A character in neither list keeps the enemyTeam
	/// it already had.
	/// </summary>
	public void ResolveEnemy(GameObject player)
	{
		if (BlueTeam != null && BlueTeam.Contains (player.gameObject)) {
						
			player.GetComponent<Character> ().enemyTeam = RedTeam;			
		} else if (RedTeam != null && RedTeam.Contains (player.gameObject)) {
			player.GetComponent<Character> ().enemyTeam = BlueTeam;
		}
	}

	/// <summary>
	/// changes the steering of player. either multiplayer or singleplayer
	/// </summary>
	/// <param name="Player">GameObject Character</param>
	public void ChangeSteering(GameObject Player)
	{
		// The control type and tuning values are copied from the old component before it is
		// destroyed; Destroy takes effect at the end of the frame.
		CharacterInputControl charInputOld = Player.GetComponent<CharacterInputControl>();
		CharacterInputControl charInputNew = Player.AddComponent<CharacterInputControlNew>();
		charInputNew.controlType = charInputOld.controlType;
		charInputNew.Weight = charInputOld.Weight;
		charInputNew.Speed = charInputOld.Speed;
		charInputNew.Acceleration = charInputOld.Acceleration;
		charInputNew.Maneuverability = charInputOld.Maneuverability;
		charInputNew.leftDragTransform = charInputOld.leftDragTransform;
		charInputNew.rightDragTransform = charInputOld.rightDragTransform;
		GameObject.Destroy(charInputOld);
	}

	public GameObject GetRandomEnemyFor(GameObject findEnemyFor)
	{
		GameObject enemy = null;
		List<GameObject> enemyTeam = findEnemyFor.GetComponent<Character>().enemyTeam;
		if(enemyTeam.Count > 0)
		{
			// Random.Range with int arguments excludes the upper bound, so with 3 enemies the
			// index is 0, 1 or 2; an empty list gives null.
			enemy = enemyTeam[UnityEngine.Random.Range(0, enemyTeam.Count)];
			return enemy;
		}
		else return null;
	}

	/// <summary>
	/// Walks each list from the end, so removing the current or a later entry during the loop does
	/// not shift indexes still to be visited. Only AI characters that have a Character and are not
	/// yet defeated are put into the fall state and passed to the game manager with team number 1
	/// for blue or 2 for red.
	/// </summary>
	public void KillAllAI()
	{
		for (int ii = this.BlueTeam.Count - 1; ii >= 0; ii--) {
			if(this.BlueTeam[ii].GetComponent<Character>() != null && ! this.BlueTeam[ii].GetComponent<Character>().IsPlayerDefeated() && this.IsPlayerAnEnemyAI(this.BlueTeam[ii]))
			{
				BlueTeam[ii].GetComponent<CharacterInputControl>().DisableInputAndSetCharacterIntoFallState();
				Singleton.GameManager.ForceExterminationOnAI(1, BlueTeam[ii]);
			}
		}

		for(int ii = this.RedTeam.Count - 1; ii >= 0; ii--)
		{
			if(this.RedTeam[ii].GetComponent<Character>() != null && ! this.RedTeam[ii].GetComponent<Character>().IsPlayerDefeated() && this.IsPlayerAnEnemyAI(this.RedTeam[ii]))
			{
				RedTeam[ii].GetComponent<CharacterInputControl>().DisableInputAndSetCharacterIntoFallState();
				Singleton.GameManager.ForceExterminationOnAI(2, RedTeam[ii]);
			}
		}
	}
}
