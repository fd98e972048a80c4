/*
 * Handles a fighter's death, its pushback on collisions and the weapon it carries. Start
 * subscribes one handler to deadly-collider events and one to weapon-hit events, and OnDestroy
 * removes both. Each handler ignores events while shieldEnable is set, in god mode for a
 * player-controlled character, or while a benchmark runs. Otherwise a handler acts only when the
 * event names this character's own GameObject. A death disables input, reports PlayerId to the
 * game manager, plays a death sound and spawns particles. OnCollisionEnter2D only stores a
 * pushback impulse, which LateUpdate applies once and clears.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Character : MonoBehaviour
{
	/// <summary>
	/// Passed to RegisterPlayerDeath and to the comic balloon; -1 until set.
	/// </summary>
	public int PlayerId = -1;
	/// <summary>
	/// Key handed to the item manager to pick the starting weapon prefab name under
	/// Prefabs/Weapons/.
	/// </summary>
	public String CharacterId = String.Empty;
	public Transform WeaponAttachTransform;
	public ParticleControl trailParticle;
	/// <summary>
	/// Final multiplier on the pushback impulse computed in OnCollisionEnter2D.
	/// </summary>
	public float PushBackScaler = 2;
	
	/// <summary>
	/// While true, both death handlers return before doing anything.
	/// </summary>
	[HideInInspector]
	public bool shieldEnable = false;
	
	/// <summary>
	/// Read during a DEADLY_TOUCH event on another character: the touch kills that character only
	/// if it is in this list of the booster's affected player.
	/// </summary>
	[HideInInspector]
	public List< GameObject > enemyTeam = new List< GameObject > ();
		
	/// <summary>
	/// Used as a ratio between two colliding characters: the other one's value divided by this
	/// one's.
	/// </summary>
	[HideInInspector]
	public float pushBackForce;
	
	private Rigidbody2D _rigidbody;
	/// <summary>
	/// Never initialized here, so it starts as LEFT, the enum's first value.
	/// </summary>
	private PlayerOrientation _orientation;
	private GameObject ComicBalloon;
	/// <summary>
	/// Pending impulse written by OnCollisionEnter2D and consumed in LateUpdate; zero means nothing
	/// is pending, and a second collision in the same frame overwrites the first.
	/// </summary>
	private Vector3 _pushBackForceVector3 = Vector3.zero;
	/// <summary>
	/// Set only through SetPlayerDefeted and never reset here; both handlers check it so a death is
	/// not registered twice.
	/// </summary>
	private bool _bIsDefeated = false;
	/// <summary>
	/// The weapon instance this character owns; replacing or detaching it destroys the previous
	/// GameObject.
	/// </summary>
	public GameObject AttachedWeapon { get; private set; }

	/// <summary>
	/// Facing direction; SetOrientation mirrors the weapon attach point when it changes.
	/// </summary>
	public enum PlayerOrientation
	{
		LEFT,
		RIGHT,
		GAY
	}

	//--------------------

	protected void Start ( ) 
	{
		AttachedWeapon = null;
		// LateUpdate applies pushback through this body, so it must be set here.
		_rigidbody = GetComponent< Rigidbody2D >( );
		Singleton.EventManager.AddListener < Obstacle.DeadlyColliderEvent > ( DeadlyColliderEntered );
		Singleton.EventManager.AddListener < BaseWeaponControl.PlayerHitEvent > ( OnWeaponHit );
		// Runs after the subscriptions; AttachWeapon passes the current _orientation, which is
		// still LEFT unless SetOrientation ran earlier.
		SpawnStartingWeapon ( );
	}
	
	//--------------------
	
	protected void OnDestroy()
	{
		// When the singleton is no longer valid, nothing is unsubscribed and the weapon is left in
		// place.
		if ( true == Singleton.IsValid )
		{
			Singleton.EventManager.RemoveListener < Obstacle.DeadlyColliderEvent > ( DeadlyColliderEntered );
			Singleton.EventManager.RemoveListener < BaseWeaponControl.PlayerHitEvent > ( OnWeaponHit );
			
			if ( null != AttachedWeapon )
			{
				DetachWeapon ( );
			}
		}
	}

	//--------------------
	
	private void Update ( ) 
	{
	}
	
	//--------------------

	private void DeadlyColliderEntered( Obstacle.DeadlyColliderEvent evt )
	{
		if( false == shieldEnable )
		{
			// God mode protects only player-controlled characters, while a running benchmark
			// protects everyone.
			if ( ( Singleton.DebugManager.IsGodModeSet( ) && GetComponent<CharacterInputControl>( ).controlType == CharacterInputControl.ControlType.PLAYER ) || Singleton.BenchmarkManager.IsStarted()  )
				return;
			
			// Every character receives every deadly-collider event, so only the one named in the
			// event reacts.
			if ( evt.GameObjectThatEnteredDeadlyCollider == gameObject )
			{
				// The listener is removed before the obstacle type is checked, so no later
				// deadly-collider event reaches this character; a touch that does not count adds it back.
				Singleton.EventManager.RemoveListener < Obstacle.DeadlyColliderEvent > ( DeadlyColliderEntered );
				
				switch( evt.type )
				{
					case Obstacle.ObstacleType.DEADLY_TOUCH:
					{ 
						// A DEADLY_TOUCH comes from a booster effect and kills only while the
						// booster's affected player is not defeated and lists this character as an
						// enemy. Otherwise the listener is restored and the method returns before
						// any death handling.
						if(!evt.GameObjectThatHasDeadlyColider.GetComponent<BaseBoosterEffect>( ).GetAffectedPlayer().IsPlayerDefeated()  && evt.GameObjectThatHasDeadlyColider.GetComponent<BaseBoosterEffect>( ).GetAffectedPlayer().enemyTeam.Contains(gameObject))
						{
							// Burn look: every child sprite is tinted dark grey and a burn
							// particle is attached to the character.
							SpriteRenderer[] spriteRenderers = gameObject.GetComponentsInChildren<SpriteRenderer> ( );
							foreach ( var sprite in spriteRenderers )
							{
								sprite.color = new Color ( 0.3f, 0.3f, 0.3f );
							}
						
							Singleton.ParticleManager.SpawnAndAttachParticleControl ( ParticleManager.ParticleType.PLAYER_BURNED, gameObject );
	
							SpawnKillEffectParticle( transform.position );
						}
						else
						{
							Singleton.EventManager.AddListener < Obstacle.DeadlyColliderEvent > ( DeadlyColliderEntered );
							return;
						}
						break;
					}
					
					// Same burn look as a counting DEADLY_TOUCH but without the team check;
					// OnParticleCollision below also raises this event type.
					case Obstacle.ObstacleType.FLAME_THROWER:
					{
						SpriteRenderer[] spriteRenderers = gameObject.GetComponentsInChildren<SpriteRenderer> ( );
						foreach ( var sprite in spriteRenderers )
						{
							sprite.color = new Color ( 0.3f, 0.3f, 0.3f );
						}
						
						Singleton.ParticleManager.SpawnAndAttachParticleControl ( ParticleManager.ParticleType.PLAYER_BURNED, gameObject );
	
						SpawnKillEffectParticle( transform.position );
						break;
					}
	
					// These obstacles only spawn the kill effect, with no tint.
					case Obstacle.ObstacleType.SAW:
					case Obstacle.ObstacleType.SPIKE_BOX:
					case Obstacle.ObstacleType.TRAIN:
					{
						SpawnKillEffectParticle( transform.position );
						break;
					}
				
				}
				
				// Reached for every obstacle type, including types no case lists. The defeated
				// check stops a second registration, and the listener stays removed either way.
				if ( false == IsPlayerDefeated( ) )
				{
					GetComponent< CharacterInputControl > ( ).DisableInputAndSetCharacterIntoFallState ( );
					
					Singleton.GameManager.RegisterPlayerDeath ( PlayerId, gameObject );
					Singleton.SoundManagerValvatix.PlaySFX ( SoundManagerValvatix.TypeOfSFX.DEATH, float.MaxValue );
				}
			}
		}
	}
		
	//--------------------
	
	private void OnWeaponHit( BaseWeaponControl.PlayerHitEvent weaponHitEvent )
	{
		// Same guards as DeadlyColliderEntered, but this handler keeps its subscription after a
		// kill.
		if( false == shieldEnable )
		{
			if ( ( Singleton.DebugManager.IsGodModeSet( ) && GetComponent<CharacterInputControl>( ).controlType == CharacterInputControl.ControlType.PLAYER ) || Singleton.BenchmarkManager.IsStarted() )
				return;
				
			if( weaponHitEvent.player == gameObject
			&& false == IsPlayerDefeated( ) )
			{
				// This first switch decides the death: the listed weapons kill outright, and
				// IGNI_SPAWN and BOW also add the burn look. A weapon type in neither list
				// registers no death but still reaches the sound, balloon and stats code below.
				switch ( weaponHitEvent.type )
				{
					case ItemManager.Weapon.HAMMER:
					case ItemManager.Weapon.PISTOL:
					case ItemManager.Weapon.CHAINBALL:
					case ItemManager.Weapon.NUNCHAKU:
					case ItemManager.Weapon.GRAVITYBALL:
					case ItemManager.Weapon.GRAVITYMOUSE:
					case ItemManager.Weapon.LASERGUN:
					case ItemManager.Weapon.PIKE:
					case ItemManager.Weapon.STUNMACE:
					case ItemManager.Weapon.SWORD:
					case ItemManager.Weapon.SWORDSHEMAN:
					case ItemManager.Weapon.PIZZA:
					case ItemManager.Weapon.LIGHTSABER:
					case ItemManager.Weapon.BATARANG_LAUNCHER:
					case ItemManager.Weapon.UZI:
					case ItemManager.Weapon.PICKAXE:
					case ItemManager.Weapon.AXE:
					{
						GetComponent<CharacterInputControl>( ).DisableInputAndSetCharacterIntoFallState( );
						
						Singleton.GameManager.RegisterPlayerDeath( PlayerId, gameObject );
						Singleton.SoundManagerValvatix.PlaySFX ( SoundManagerValvatix.TypeOfSFX.DEATH, float.MaxValue );
						
						SpawnKillEffectParticle( transform.position );
						break;
					}
	
					//  fire weapons
					case ItemManager.Weapon.IGNI_SPAWN:
					case ItemManager.Weapon.BOW:
					{
						GetComponent<CharacterInputControl>( ).DisableInputAndSetCharacterIntoFallState( );
						
						Singleton.GameManager.RegisterPlayerDeath( PlayerId, gameObject );
						Singleton.SoundManagerValvatix.PlaySFX ( SoundManagerValvatix.TypeOfSFX.DEATH, float.MaxValue );
						
						SpriteRenderer[] spriteRenderers = gameObject.GetComponentsInChildren<SpriteRenderer> ( );
						foreach ( var sprite in spriteRenderers )
						{
							sprite.color = new Color ( 0.3f, 0.3f, 0.3f );
						}
						
						Singleton.ParticleManager.SpawnAndAttachParticleControl ( ParticleManager.ParticleType.PLAYER_BURNED, gameObject );
	
						SpawnKillEffectParticle( transform.position );
						break;
					}
				}
				
				// This second switch only picks the hit sound; GRAVITYMOUSE kills above but has no
				// case here, so it gets only the death sound.
				switch ( weaponHitEvent.type )
				{
					case ItemManager.Weapon.HAMMER:
					case ItemManager.Weapon.CHAINBALL:
					case ItemManager.Weapon.NUNCHAKU:
					case ItemManager.Weapon.GRAVITYBALL:
					case ItemManager.Weapon.PIKE:
					case ItemManager.Weapon.STUNMACE:
					case ItemManager.Weapon.SWORD:
					case ItemManager.Weapon.SWORDSHEMAN:
					case ItemManager.Weapon.PIZZA:
					case ItemManager.Weapon.BATARANG_LAUNCHER:
					case ItemManager.Weapon.UZI:
					case ItemManager.Weapon.PICKAXE:
					case ItemManager.Weapon.AXE:
					{
						Singleton.SoundManagerValvatix.PlaySFX ( SoundManagerValvatix.TypeOfSFX.MELE_HIT_WEAPON, float.MaxValue );
						break;
					}
					
					case ItemManager.Weapon.LASERGUN:
					case ItemManager.Weapon.LIGHTSABER:
					{
						Singleton.SoundManagerValvatix.PlaySFX ( SoundManagerValvatix.TypeOfSFX.ELECTRIC_SHOCK, float.MaxValue );
						break;
					}
					
					case ItemManager.Weapon.IGNI_SPAWN:
					case ItemManager.Weapon.BOW:
					{
						Singleton.SoundManagerValvatix.PlaySFX ( SoundManagerValvatix.TypeOfSFX.FT_SMALL_BURST, float.MaxValue );
						break;
					}
				}
				
				// A new balloon spawns only when none is referenced; in Unity a destroyed object
				// compares equal to null, so one can spawn again once the previous one is gone.
				if ( null == ComicBalloon )
				{
					// Example: character at (0,0,0) and weapon at (3,4,0) give a direction of
					// (-3,-4,0), normalized to (-0.6,-0.8,0), so the balloon appears at (-3,-4,0),
					// five units away on the side opposite the weapon.
					Vector3 direction = transform.position - weaponHitEvent.weaponPos;
					
					//position of comic speech balloon should be targeted after picked character
					Vector3 spwPos = transform.position + ( direction.normalized * 5.0f );
					
					ComicBalloon = Instantiate ( Resources.Load("Prefabs/Effects/ComicSpeechBalloon") as GameObject );
					ComicBalloon.transform.position = spwPos;
					ComicBalloon.GetComponent<ComicSpeechBalloon> ( ).InitComicBalloon ( weaponHitEvent.weaponPos, transform.position, weaponHitEvent.type, PlayerId );
				}
			
				//StatsManager we killed guy with pizza
				if ( ItemManager.Weapon.PIZZA == weaponHitEvent.type )
				{
					// Adds one pizza kill for each pizza hit that passed the guards above.
					Singleton.StatsManager.ChangeStatValue( StatsManager.EStatType.PIZZA_KILL, 1 );
				}
			}
		}
	}
	
	//--------------------
	
	public void OnCollisionEnter2D( Collision2D collision )
	{
		// These early returns skip both the bump sound and the pushback.
		if ( collision.gameObject.GetComponent< KillingObject > ( ) != null )
			return;
			
		//weapon turnedon is aanough to kill everybody
		if ( collision.gameObject.GetComponent< BaseWeaponControl > ( ) != null )
			return;
		
		//weaponend is the end of chain weapon, just handle the chainweapon
		if ( collision.gameObject.GetComponent< ChainWeaponEndControl > ( ) != null )
			return;
		
		Character otherPlayer = collision.gameObject.GetComponent< Character > ( );
		
		// Only plain environment hits, where the other object is neither a character nor a
		// projectile, get the obstacle sound and particle.
		if( otherPlayer == null &&  collision.gameObject.GetComponent<BaseProjectileControl>()== null )
		{
			// comparison to eliminate sliding along borders from calling the sound	
			if( gameObject.GetComponent<Rigidbody2D>().velocity.magnitude > 10f )
			{
				Singleton.SoundManagerValvatix.PlaySFX ( SoundManagerValvatix.TypeOfSFX.HIT_BASIC_BACKGROUND, float.MaxValue );
			
				ParticleControl particle = Singleton.ParticleManager.SpawnParticleControl (ParticleManager.ParticleType.PLAYERHIT_OBSTACLE , collision.contacts[ 0 ].point, 1.0f, true);
				// Turns the particle so that its up axis points along the first contact normal.
				Quaternion newRotation = Quaternion.FromToRotation( particle.transform.up, collision.contacts[ 0 ].normal );
				particle.gameObject.transform.rotation *= newRotation;
				
			}
		}

		if( otherPlayer!= null )
		{
			Singleton.SoundManagerValvatix.PlaySFX ( SoundManagerValvatix.TypeOfSFX.HIT_CHARACTER, float.MaxValue );
			// Evaluated as (other / this) * speed. Example: the other character has pushBackForce
			// 4, this one has 2 and the other moves at speed 5, so pushFactor is 10; with
			// PushBackScaler 2 the stored impulse is the contact normal times 20.
			float pushFactor = collision.gameObject.GetComponent<Character>().pushBackForce / this.pushBackForce * collision.gameObject.GetComponent<Rigidbody2D>().velocity.magnitude;
			
			Singleton.ParticleManager.SpawnParticleControl ( ParticleManager.ParticleType.PLAYERHIT_PLAYER, collision.transform.position, 1.0f, true );
			_pushBackForceVector3 = collision.contacts[ 0 ].normal * pushFactor * PushBackScaler;
		}
	}
	
	//--------------------
	public void LateUpdate ( )
	{
		// Applies the stored impulse once and resets it, so each collision pushes for a single
		// frame only.
		if ( _pushBackForceVector3 != Vector3.zero )
		{
			_rigidbody.AddForce( _pushBackForceVector3, ForceMode2D.Impulse );
			_pushBackForceVector3 = Vector3.zero;
		}
	}
	
	//--------------------
	
	public void AttachWeapon ( GameObject weapon )
	{
		// Destroys any previous weapon before taking the new one, which must carry a
		// BaseWeaponControl to receive the attach transform and orientation.
		if ( null != AttachedWeapon )
		{
			DestroyObject ( AttachedWeapon );
		}

		AttachedWeapon = weapon;
		AttachedWeapon.GetComponent<BaseWeaponControl> ( ).AttachWeapon ( WeaponAttachTransform, _orientation );
	}
	
	//--------------------
	
	public void DetachWeapon ( )
	{
		if ( null != AttachedWeapon )
		{
			DestroyObject ( AttachedWeapon );
		}
		
		AttachedWeapon = null;
	}
	
	//--------------------
	
	public PlayerOrientation GetOrientation()
	{
		return _orientation;
	}
	
	//--------------------
	
	public void SetOrientation( PlayerOrientation newOrientation )
	{
		// Only a real change mirrors the attach point's local x, so repeating the same orientation
		// does not flip it back; x 0.5 becomes -0.5 on a switch from LEFT to RIGHT.
		if ( newOrientation != _orientation )
		{
			WeaponAttachTransform.localPosition = new Vector3( -WeaponAttachTransform.localPosition.x, WeaponAttachTransform.localPosition.y, WeaponAttachTransform.localPosition.z );	
		}

		_orientation = newOrientation;
	}
	
	//--------------------
	
	void OnParticleCollision ( GameObject other )
	{
		// A particle hit from an object named exactly Flame_colider becomes the same
		// deadly-collider event as the flamethrower obstacle, with this character as the one that
		// entered.
		if ( "Flame_colider" == other.name )
		{
			Singleton.EventManager.Raise ( new Obstacle . DeadlyColliderEvent ( gameObject, Obstacle.ObstacleType.FLAME_THROWER, other ) );
		}
	}
	
	//--------------------
	
	private void SpawnStartingWeapon ( )
	{
		string weaponPath = "Prefabs/Weapons/";

		// The prefab path is Prefabs/Weapons/ followed by the name the item manager returns for
		// CharacterId.
		weaponPath += Singleton.ItemManager.GetCharacterWeapon ( CharacterId );
		UnityEngine.Object weaponPrefab = Resources.Load ( weaponPath );

		GameObject weapon = Instantiate ( weaponPrefab ) as GameObject;
		
		int weaponLayer = 0;
		
		// The weapon's layer follows the character's layer: Player1 maps to Player1Weapon and
		// Player2 maps to Player2Weapon. Any other layer logs an error and leaves weaponLayer at
		// 0, which is then applied to the whole weapon.
		switch ( LayerMask.LayerToName ( gameObject.layer ) )
		{
			case "Player1":
			{
				weaponLayer = LayerMask.NameToLayer ( "Player1Weapon" );
				break;
			}
			
			case "Player2":
			{
				weaponLayer = LayerMask.NameToLayer ( "Player2Weapon" );
				break;
			}
			
			default:
			{
				DebugUtils.LogError ( "Couldn't resolve player's layer!" );
				break;
			}
		}
		
		Usefull.LayerUtils.SetLayerRecursively ( weapon, weaponLayer );
		
		AttachWeapon ( weapon );
	}		

	public void SetPlayerDefeted( )
	{
		// One-way: nothing in this class clears the flag.
		_bIsDefeated = true;
	}

	public bool IsPlayerDefeated( )
	{
		return _bIsDefeated;
	}

	private void SpawnKillEffectParticle( Vector3 pos )
	{
		// The FINAL_BOOM effect is used when the objective reports MISSION_DONE; every other result
		// gets STAR_BOOM.
		if( Singleton.GameManager.CurrentObjective.CheckObjectiveStatus( ) == GameManager.BaseObjectiveDescription.MissionObjectiveStatus.MISSION_DONE )
		{
			Singleton.ParticleManager.SpawnParticleControl ( ParticleManager.ParticleType.FINAL_BOOM, pos, 1.0f, true );
		}
		else
		{
			Singleton.ParticleManager.SpawnParticleControl ( ParticleManager.ParticleType.STAR_BOOM, pos, 1.0f, true );
		}
	}
}
