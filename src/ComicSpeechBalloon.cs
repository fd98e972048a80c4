/*
 * Plays a one-shot impact balloon: InitComicBalloon colours the background by player, picks a
 * foreground sprite by weapon type and starts the cycle. A StateMachine ticked each Update then
 * goes through init, scale_up, wait and scale_down, turning both sprites toward the hit, growing
 * them from startScale to middleScale with optional spins, holding, shrinking toward endScale and
 * finally destroying the object end_wait seconds later.
 */
using UnityEngine;

public class ComicSpeechBalloon : MonoBehaviour {


	public float startScale;
	public float middleScale = 3.0f;
	public float endScale = 3.0f;

	public float start_middle_transition =0.3f;
	public float middle_wait = 0.1f;
	public float middle_end_transition = 0.1f;
	public float end_wait = 0.1f;

    public Sprite zap;
    public Sprite bang;
    public Sprite kaboom;
    public Sprite pow;

	public SpriteRenderer background;
	public SpriteRenderer foreground;

	public Color Player_1;
	public Color Player_2;

	public int howManyFlips=2;
	public bool foregroundSpin = true;
	public bool backgroundSpin = false;
	
	private enum CyclePhase
	{
		init,
		scale_up,
		wait,
		scale_down,

		enum_count
	}
	
	
	
	private CyclePhase state = CyclePhase.init;

	private StateMachine _stateMachine;
	
	/// <summary>
	/// Seconds accumulated in the current scale phase; reset on init and when scale_up finishes, so
	/// scale_down times itself from zero.
	/// </summary>
	private float _scaleProgress=0.0f;
	private float _newScale = 1.0f;

	private Vector3 _weaponPos;
	private Vector3 _characterPos;

	private float desiredAngle;

	public void Update() {
		if (_stateMachine != null) {
			_stateMachine.Update ();
		}
	}

	private void OnProcessStateAndPhase(StateMachine.StatePhaseDesc statePhaseDesc) {
		state = (CyclePhase)statePhaseDesc.state;
		switch(state)
		{
		case CyclePhase.init:
	
						if (statePhaseDesc.phase == StateMachine.StateMachinePhase.ENTER) {
								this._scaleProgress = 0;
								// The angle is taken from the hit direction against the horizontal on the side
								// facing the movement, then turned 90 degrees so the bubble lines
								// up with the hit.
								var hitDirection = (_characterPos - _weaponPos).normalized;
								float angle;
								// For example, weapon at (0, 1) and character at the origin give
								// direction (0, -1); the weapon is not below, so it is compared
								// with (-1, 0), the angle is 90 and desiredAngle is 0. Weapon at
								// (1, 0) gives direction (-1, 0), angle 0 and desiredAngle 90.
								if (_weaponPos.y >= _characterPos.y) {
										angle = Vector3.Angle (hitDirection, new Vector3 (-1, 0, 0));
								} else {
										angle = Vector3.Angle (hitDirection, new Vector3 (1, 0, 0));
								}
								desiredAngle = 90 - angle;
								foreground.transform.eulerAngles = new Vector3 (0, 0, desiredAngle);
								background.transform.eulerAngles = new Vector3 (0, 0, desiredAngle);
								foreground.transform.localScale = new Vector3 (startScale, startScale);
								background.transform.localScale = new Vector3 (startScale, startScale);
				
				
								ChangeState (CyclePhase.scale_up);
						} 
			break;
		case CyclePhase.scale_up:
				if (statePhaseDesc.phase == StateMachine.StateMachinePhase.PROGRESS) {

						_scaleProgress += Singleton.TimeMachine.deltaTimeReal;

						// Lerp clamps its factor, so once progress reaches start_middle_transition
						// the scale equals middleScale exactly; with startScale 1, middleScale 3
						// and transition 0.3, after 0.15 seconds the scale is 2.
						_newScale = Mathf.Lerp (startScale, middleScale, _scaleProgress / start_middle_transition);

						foreground.transform.localScale = new Vector3 (_newScale, _newScale);
						background.transform.localScale = new Vector3 (_newScale, _newScale);

						if (foregroundSpin) {
								// Adds howManyFlips full turns spread over the transition, e.g. 2
								// flips at half progress adds 360 degrees, ending at desiredAngle
								// plus 720.
								foreground.transform.rotation = Quaternion.Euler (new Vector3 (foreground.transform.rotation.x, foreground.transform.rotation.y, desiredAngle + howManyFlips * 360 * Mathf.Clamp01 (_scaleProgress / start_middle_transition)));
						}
						if (backgroundSpin) {
								background.transform.rotation = Quaternion.Euler (new Vector3 (background.transform.rotation.x, background.transform.rotation.y, desiredAngle + howManyFlips * 360 * Mathf.Clamp01 (_scaleProgress / start_middle_transition)));
						}

			
			
						// The exact comparison holds because of the clamped Lerp; when startScale
						// already equals middleScale the phase completes on its first tick.
						if (_newScale == middleScale) {
								_stateMachine.StateAccomplished();
						}
				}else if (statePhaseDesc.phase == StateMachine.StateMachinePhase.DONE) {
			
								_scaleProgress = 0;
								ChangeState(CyclePhase.wait);
				}
			break;
		case CyclePhase.wait:
				if(statePhaseDesc.phase == StateMachine.StateMachinePhase.PROGRESS) {
						// Holds the full-size balloon until more than middle_wait seconds have
						// passed in this state.
						if( statePhaseDesc.timeInState > middle_wait )
						{
							_stateMachine.StateAccomplished();
						}
				}else if (statePhaseDesc.phase == StateMachine.StateMachinePhase.DONE) {
			
								ChangeState(CyclePhase.scale_down);
				}
			break;
		case CyclePhase.scale_down:
				if (statePhaseDesc.phase == StateMachine.StateMachinePhase.PROGRESS) {
			
						_scaleProgress += Singleton.TimeMachine.deltaTimeReal;
						
						// With the defaults middleScale and endScale are both 3, so this phase
						// completes on its first tick.
						_newScale = Mathf.Lerp (middleScale, endScale, _scaleProgress / middle_end_transition);
						
						foreground.transform.localScale = new Vector3 (_newScale, _newScale);
						background.transform.localScale = new Vector3 (_newScale, _newScale);
						
						if (_newScale == endScale) {
								_stateMachine.StateAccomplished();
						}
				}else if( statePhaseDesc.phase == StateMachine.StateMachinePhase.DONE) {
						// The object is destroyed end_wait seconds after the shrink completes.
						Destroy(gameObject,end_wait);			
			}
			break;
		}
	}

	private void Awake() {
		// The initial state enum_count matches no case, so nothing happens until InitComicBalloon
		// moves the machine into init.
		_stateMachine = new StateMachine( (int)CyclePhase.enum_count,
		                                 StateMachine.StateMachinePhase.PROGRESS );
		_stateMachine.SetTimeMode(TimeMachine.TimeMode.TIME_GAME);
		_stateMachine.OnProcessStateAndPhase += this.OnProcessStateAndPhase;
	}

	/// <summary>
	/// Both positions are stored before the state change because the init phase reads them to compute the
	/// angle.
	/// </summary>
	public void InitComicBalloon(Vector3 weaponPos, Vector3 characterPos, ItemManager.Weapon weapon, int playerId) {
		_weaponPos = weaponPos;
		_characterPos = characterPos;
				
		// Only ids 1 and 2 recolour the background; other ids keep its existing colour.
		switch (playerId) {
			case 1:
				background.color = Player_1;
				break;
			case 2:
				background.color = Player_2;
				break;
			default:
				break;
		}
		
		// Weapons not listed keep whatever foreground sprite the renderer already has.
		switch (weapon) {
			case ItemManager.Weapon.PISTOL:
			case ItemManager.Weapon.MINIGUN:
			case ItemManager.Weapon.IGNI_SPAWN:
			case ItemManager.Weapon.BATARANG_LAUNCHER:
			case ItemManager.Weapon.UZI:
				foreground.gameObject.GetComponent<SpriteRenderer> ().sprite = zap;
				break;
			case ItemManager.Weapon.HAMMER:
            case ItemManager.Weapon.CHAINBALL:
			case ItemManager.Weapon.NUNCHAKU:
			case ItemManager.Weapon.GRAVITYBALL:
			case ItemManager.Weapon.GRAVITYMOUSE:
			case ItemManager.Weapon.SWORD:
			case ItemManager.Weapon.SWORDSHEMAN:
			case ItemManager.Weapon.PIZZA:
			case ItemManager.Weapon.LIGHTSABER:
                case ItemManager.Weapon.AXE:
                foreground.gameObject.GetComponent<SpriteRenderer>().sprite = bang;
				break;
			case ItemManager.Weapon.LASERGUN:
			case ItemManager.Weapon.BOW:
				foreground.gameObject.GetComponent<SpriteRenderer>().sprite = kaboom;
				break;
			case ItemManager.Weapon.PIKE:
			case ItemManager.Weapon.STUNMACE:
            case ItemManager.Weapon.PICKAXE:
                foreground.gameObject.GetComponent<SpriteRenderer>().sprite = pow;
				break;
			default:
				break;
		}
		ChangeState(CyclePhase.init);
	}

	private void ChangeState(CyclePhase state) {
		_stateMachine.ChangeState ((int)state);
	}



}
