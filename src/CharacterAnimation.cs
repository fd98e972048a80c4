/*
 * Drives the character rig's Animator and places the held weapon each frame, using the physics
 * body's motion and the movement state from CharacterInputControl. RotateCount turns velocity and
 * angular velocity into smoothed MOVE_DIR, ANG_VEL and MOVE_SPEED parameters. Update then sets the
 * MOVE_UP and IS_DEAD flags. While a weapon is attached, Update also chooses a target node and arm
 * and hand angles by weapon type and eases the weapon attach object toward them. Smoothing steps
 * are (target - current) * deltaTime / 0.2, and FixRotation keeps angle differences within ±180
 * degrees.
 */
using UnityEngine;

public class CharacterAnimation : MonoBehaviour
{
	public GameObject charRig;
	/// <summary>
	/// Overwritten every Update from whether the Character has a weapon; PositionConstraint reads
	/// it.
	/// </summary>
	public bool IKhandsActive;
	public float weaponRotateSpeed;
	public GameObject weaponAttachParent;
	public GameObject weaponAttach;
	public Transform weaponNodeUp;
	public Transform weaponNodeLeft;
	public Transform weaponNodeRight;
	/// <summary>
	/// Overwritten every Update with the node that the weapon attach slides toward.
	/// </summary>
	public Transform weaponTargetTransform;
	
	private Rigidbody2D _rigidbody;
	private FloatingBehaviour _floatingBehaviour;
	private CharacterInputControl _characterInput;
	private BaseWeaponControl _weaponControl;
	private Animator _animator;
	private Character _character;
		
	private float _fSoftVel;
	private float _fSoftSpeed;
	private float _fLocalSoftDir;
	private float _fDragAngle;
	private float _fRotationAngle;
	private float _fLocalMovementDir;
	private float _fRigidbodySpeed;
	private float _fHandRotationSoft;
	private float _fArmRotationSoft;

	/// <summary>
	/// -1 when the character faces RIGHT at Start, otherwise 1; later orientation changes do not
	/// update it.
	/// </summary>
	private int _iFacingDirection;

	/// <summary>
	/// Smoothing time in seconds: each frame closes deltaTime/0.2 of the gap, so about 8.3% at 60
	/// fps (0.0167/0.2).
	/// </summary>
	private const float _ANGLE_CHANGE_TIME = 0.2f;
			
	//--------------------------------------------
	
	// Use this for initialization
	void Start ( )
	{
		_rigidbody = GetComponent< Rigidbody2D >( );
		_floatingBehaviour = GetComponent< FloatingBehaviour >( );
		_characterInput = GetComponent< CharacterInputControl >( );
		_animator = charRig.GetComponent< Animator >( );
		_character = GetComponent< Character >( );
		
		if ( Character.PlayerOrientation.RIGHT == _character.GetOrientation() )
		{
			_iFacingDirection = -1;
		}
		else
		{
			_iFacingDirection = 1;
		}
		
		// Facing RIGHT mirrors the rig by negating its x scale.
		charRig.transform.localScale = new Vector3(charRig.transform.localScale.x * _iFacingDirection, charRig.transform.localScale.y, charRig.transform.localScale.z);

		_fLocalSoftDir = 0.0f;
		_fSoftVel = _rigidbody.angularVelocity;
		_fSoftSpeed = 0.0f;

		// Only the speed smoothing uses this argument; the direction and angular-velocity blends
		// read Time.deltaTime directly.
		RotateCount ( 0.0f );
	}

	// Update is called once per frame
	void Update ( )
	{
		RotateCount ( Time.deltaTime );
		
		// Both flags are cleared each frame so that only the current move's flag ends up true.
		_animator.SetBool ( "MOVE_UP", false );
		_animator.SetBool ( "IS_DEAD", false );
		
		//  set player animation
		switch ( _characterInput.CurrentCharacterMove )
		{
			case CharacterInputControl.CharacterMovementType.MOVE_UP:
			{
				_animator.SetBool ( "MOVE_UP", true );
				break;
			}
					
			case CharacterInputControl.CharacterMovementType.FALLING_DOWN:
			{
				_animator.SetBool ( "IS_DEAD", true );
				break;
			}
		}

		//  set hand trigger
		if ( null != GetComponent<Character>().AttachedWeapon )
		{
			IKhandsActive = true;
		}
		else
		{
			IKhandsActive = false;
		}
			

		if ( IKhandsActive == true )
		{
			float fAngleHand = 0.0f;
			float fAngleArm = 0.0f;
			// The default hand node is the left one, or the right one when facing RIGHT.
			Transform customNode = weaponNodeLeft;

			if ( -1 == _iFacingDirection )
			{
				customNode = weaponNodeRight;
			}
			
			//  target default state
			weaponTargetTransform = customNode;

			//  specific weapon ~~~~
			if ( null != GetComponent< Character > ( ).AttachedWeapon )
			{
				_weaponControl = GetComponent< Character > ( ).AttachedWeapon.GetComponent< BaseWeaponControl > ( );
				
				//  weapon type constraint
				switch ( _weaponControl.weaponType )
				{
					//  melee type
					case ItemManager.Weapon.HAMMER:
					case ItemManager.Weapon.PIKE:
					case ItemManager.Weapon.STUNMACE:
					case ItemManager.Weapon.SWORD:
					case ItemManager.Weapon.SWORDSHEMAN:
					case ItemManager.Weapon.LIGHTSABER:
					case ItemManager.Weapon.PICKAXE:
					case ItemManager.Weapon.AXE:
						// Melee weapons: while falling the hand tilts 90 degrees, signed by
						// facing; while moving up the weapon goes to the up node; otherwise it
						// goes to the facing node.
						switch ( _characterInput.CurrentCharacterMove )
						{
							//  if player falling
							case CharacterInputControl.CharacterMovementType.FALLING_DOWN:
							{
								fAngleHand = 90 * _iFacingDirection;
								break;
							}
							
							//  if player moving up
							case CharacterInputControl.CharacterMovementType.MOVE_UP:
							{
								weaponTargetTransform = weaponNodeUp;
								break;
							}
							
							//  default state
							default:
							{
								weaponTargetTransform = customNode;
								break;
							}
						}
						break;
					
					//  gun like arm angle
					case ItemManager.Weapon.PISTOL:
					case ItemManager.Weapon.MINIGUN:
					case ItemManager.Weapon.LASERGUN:
					case ItemManager.Weapon.IGNI_SPAWN:
					case ItemManager.Weapon.BATARANG_LAUNCHER:
					case ItemManager.Weapon.BOW:
					case ItemManager.Weapon.UZI:
						weaponTargetTransform = customNode;
						
						// Every branch below except falling replaces this starting value, and
						// falling is overridden after the switch anyway.
						fAngleArm = weaponTargetTransform.localEulerAngles.z;
	
						switch ( _characterInput.CurrentCharacterMove )
						{
							//  if player falling
							case CharacterInputControl.CharacterMovementType.FALLING_DOWN:
							{
								break;
							}
							
							//  if player moving up
							case CharacterInputControl.CharacterMovementType.MOVE_UP:
							{
								// Facing LEFT (1) gives -90 and facing RIGHT (-1) gives 90.
								fAngleArm = -90 * _iFacingDirection;
								break;
							}
							
							//  default state
							default:
							{
								fAngleArm = 0.0f;
								break;
							}
						}
						break;
						
					//  ball animation
					case ItemManager.Weapon.CHAINBALL:
					case ItemManager.Weapon.NUNCHAKU:
					case ItemManager.Weapon.GRAVITYBALL:
					case ItemManager.Weapon.GRAVITYMOUSE:
					case ItemManager.Weapon.PIZZA:
						switch ( _characterInput.CurrentCharacterMove )
						{
							//  if player falling
							case CharacterInputControl.CharacterMovementType.FALLING_DOWN:
							{
								break;
							}
							
							//  if player moving up
							case CharacterInputControl.CharacterMovementType.MOVE_UP:
							{
								fAngleArm = -90 * _iFacingDirection;
								break;
							}
							
							//  if player moving left
							case CharacterInputControl.CharacterMovementType.MOVE_LEFT:
							{
								// Moving left gives 180 when facing 1 and 0 when facing -1; moving
								// right mirrors this, giving 0 and 180.
								fAngleArm = 90 + ( 90 * _iFacingDirection );
								break;
							}
							
							//  if player moving right
							case CharacterInputControl.CharacterMovementType.MOVE_RIGHT:
							{
								fAngleArm = 90 - ( 90 * _iFacingDirection );
								break;
							}
							
							//  default state
							default:
							{
								fAngleArm = 20 * _iFacingDirection;
								break;
							}
						}
						break;
						
					// Other weapon types keep both angles at 0 and aim at the facing node.
					default:
						break;
				}
			}


			// While falling, this replaces the arm angle chosen above for every weapon type, using
			// the smoothed move direction and the body angle from RotateCount.
			if ( CharacterInputControl.CharacterMovementType.FALLING_DOWN == _characterInput.CurrentCharacterMove )
			{
				float fDAngle = _fLocalSoftDir + _fRotationAngle - transform.eulerAngles.z;
				
				fDAngle -= FixRotation ( _fDragAngle );
				
				fAngleArm = fDAngle;
			}
			
			
			// First the stored angle is shifted by whole turns to lie within 180 degrees of the
			// target, then it blends toward the target. Example: stored 350 and target 10 give
			// FixRotation(-340) = -360, so the stored angle becomes -10 and eases the short way to
			// 10.
			_fArmRotationSoft += FixRotation ( fAngleArm - _fArmRotationSoft );
			_fArmRotationSoft += ValueBlending ( _fArmRotationSoft, fAngleArm, _ANGLE_CHANGE_TIME );
			weaponAttachParent.transform.rotation = Quaternion.Euler ( 0.0f, 0.0f, _fArmRotationSoft ) * transform.rotation;
			
			
			_fHandRotationSoft += FixRotation ( fAngleHand -_fHandRotationSoft );
			_fHandRotationSoft += ValueBlending ( _fHandRotationSoft, fAngleHand, _ANGLE_CHANGE_TIME );
			
			// Moves the attach object the fraction deltaTime/0.2 of the way to the target node in
			// x and y; the offset's z is 0, so z stays unchanged.
			Vector3 _attachPositionInterpolation = new Vector3 ( ( weaponTargetTransform.position.x - weaponAttach.transform.position.x ) * ( Time.deltaTime / _ANGLE_CHANGE_TIME ), ( weaponTargetTransform.position.y - weaponAttach.transform.position.y ) * ( Time.deltaTime / _ANGLE_CHANGE_TIME ) );
			weaponAttach.transform.position += _attachPositionInterpolation;
			
			// Hand and arm angles add together, and then the body's own rotation is applied on
			// top.
			weaponAttach.transform.rotation = Quaternion.Euler ( 0.0f, 0.0f, ( _fHandRotationSoft + _fArmRotationSoft ) );
			weaponAttach.transform.rotation *= transform.rotation;
		}
	}

	//--------------------------------------------
	
	private float FixRotation ( float _fValue )
	{
		// Returns the whole-turn offset, not the wrapped angle, and callers subtract it to bring a
		// value into [-180, 180]. For example, 400 gives 360 (400 - 360 = 40), and -200 gives -360
		// (leaving 160).
		float fRez = 0.0f;
		
		while ( _fValue - fRez < -180.0f )
		{
			fRez -= 360.0f;
		}
			
		while ( _fValue - fRez > 180.0f ) {
				fRez += 360.0f;
		}

		return fRez;
	}

	//--------------------------------------------
	
	private float ValueBlending ( float baseValue, float targetValue, float changeTime )
	{
		// Returns the step, not the new value, and callers add it. Example: from 0 toward 90 with
		// deltaTime 0.02, the step is 90 * 0.1 = 9.
		baseValue = ( targetValue - baseValue ) * ( Time.deltaTime / changeTime );
		
		return baseValue;
	}

	//--------------------------------------------

	private void RotateCount(float _fDeltaT)
	{
		// Velocity heading in degrees from Atan2, in the range -180 to 180; the body angle below
		// is shifted by 180.
		_fDragAngle = Mathf.Atan2 ( _rigidbody.velocity.y, _rigidbody.velocity.x ) * 180.0f / Mathf.PI;
		_fRotationAngle = transform.eulerAngles.z - 180.0f;
		_fLocalMovementDir = _fDragAngle - _fRotationAngle;
		
		
		// When facing RIGHT, both angles are offset by a further 180 degrees before being wrapped
		// back into ±180.
		if ( Character.PlayerOrientation.RIGHT == _character.GetOrientation() )
		{
			_fDragAngle -= 180.0f;
		}
		
		if ( Character.PlayerOrientation.RIGHT == _character.GetOrientation() )
		{
			_fLocalMovementDir -= 180.0f;
		}


		_fLocalMovementDir -= FixRotation ( _fLocalMovementDir );
		_fDragAngle -= FixRotation ( _fDragAngle );

		// The smoothed MOVE_DIR set here is overwritten a few lines below with the unsmoothed
		// direction, so only that later value is in the animator after this call.
		_fLocalSoftDir += ValueBlending ( _fLocalSoftDir, _fLocalMovementDir, _ANGLE_CHANGE_TIME );
		_animator.SetFloat ( "MOVE_DIR", _fLocalSoftDir );

		_fSoftVel += ValueBlending ( _fSoftVel, _rigidbody.angularVelocity, _ANGLE_CHANGE_TIME );
		
		// The signs of MOVE_DIR and ANG_VEL flip with facing, and the smoothed angular velocity is
		// halved.
		if ( Character.PlayerOrientation.RIGHT == _character.GetOrientation() )
		{
			_animator.SetFloat ( "MOVE_DIR", _fLocalMovementDir );
			_animator.SetFloat ( "ANG_VEL", -_fSoftVel / 2.0F );
		}
		else
		{
			_animator.SetFloat ( "MOVE_DIR", -_fLocalMovementDir );
			_animator.SetFloat ( "ANG_VEL", _fSoftVel / 2.0F );
		}
		
		_fRigidbodySpeed = _rigidbody.velocity.magnitude;
		// Unlike the other blends this uses the argument, so Start's call with 0 leaves the speed
		// at 0.
		_fSoftSpeed += ( _fRigidbodySpeed - _fSoftSpeed ) * ( _fDeltaT / _ANGLE_CHANGE_TIME );

		_animator.SetFloat ( "MOVE_SPEED", _fSoftSpeed );
	}

	//--------------------------------------------
	
	void OnDestroy()
	{
	}

	//--------------------------------------------
}
