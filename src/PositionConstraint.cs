/*
 * Each frame after animation, moves this object and a hand transform to follow either the
 * animation target or the held weapon. When IKhandsActive is set and a weapon is held, the target
 * is the weapon's left or right IK hand from WeaponAnimation. Failing that, it is the anchor of a
 * BaseChainWeapon, or otherwise the weapon itself. Without IK the animation target is used. The
 * hand takes the target's rotation turned 180 degrees about z, and this object takes the target's
 * position.
 */
using UnityEngine;

public class PositionConstraint : MonoBehaviour
{
	public GameObject weaponTarget;
	public GameObject animTarget;
	public GameObject hand;
	public GameObject Player;
	public GameObject target;
	public bool LeftHand;
	
	private CharacterAnimation _characterAnimation;
	private Character _character;
	private BaseChainWeapon _baseChain = null;
	private WeaponAnimation _weaponAnimation = null;
	

	//--------------------------------------------
	
	//  use this for initialization
	void Start()
	{
		// Without a CharacterAnimation on Player, Start and LateUpdate both do nothing and
		// _character stays null.
		if ( null != Player.GetComponent< CharacterAnimation >( ) )
		{
			_characterAnimation = Player.GetComponent< CharacterAnimation >( );
			_character = Player.GetComponent< Character >( );
			target = weaponTarget;

			transform.position = target.transform.position;
		}
	}
	
	//--------------------------------------------
	
	//  update is called once per frame
	void LateUpdate()
	{
		if ( null != Player.GetComponent< CharacterAnimation >( ) )
		{
			// This first snap to the animation target is repeated or replaced by the branches
			// below in the same call.
			target = animTarget;			
			
			//  hand correction
			hand.transform.rotation = target.transform.rotation;
			hand.transform.rotation *= Quaternion.Euler ( 0.0f, 0.0f, 180.0f );
			transform.position = target.transform.position;


			if ( true == _characterAnimation.IKhandsActive )
			{
				if ( null != _character.AttachedWeapon )
				{
					_baseChain = _character.AttachedWeapon.GetComponent< BaseChainWeapon > ( );
					_weaponAnimation = _character.AttachedWeapon.GetComponent< WeaponAnimation > ( );
				
					// WeaponAnimation takes priority over BaseChainWeapon when a weapon has both.
					if ( null != _weaponAnimation )
					{
						if ( true == LeftHand )
						{
							target = _weaponAnimation.IKHandL;
						}
						else
						{
							target = _weaponAnimation.IKHandR;
						}
						
					}
					else if ( null == _baseChain )
					{
						target = _character.AttachedWeapon;
					}
					else
					{
						target = _baseChain.AnchorObject;
					}
				}
				else
				{
					// IK is active but no weapon is held, so the hand falls back to weaponTarget.
					target = weaponTarget;
				}
				
				
				//  inverse kinematics hack
				hand.transform.rotation = target.transform.rotation;
				hand.transform.rotation *= Quaternion.Euler ( 0.0f, 0.0f, 180.0f );
			}
			else
			{
				target = animTarget;

				//  hand correction
				hand.transform.rotation = target.transform.rotation;
				hand.transform.rotation *= Quaternion.Euler ( 0.0f, 0.0f, 180.0f );
			}
			
		
			transform.position = target.transform.position;
		}
	}
	//--------------------------------------------
}
