/*
 * Drives an AI-controlled character by turning decisions into left, right or up movement commands
 * for the CharacterInputControl on the same object. FixedUpdate picks an enemy if none is set,
 * then updates a StateMachine once per decision period, which comes from difficulty settings
 * loaded in Start; OnProcessStateAndPhase handles the machine's state and phase events. Each event
 * first casts five rays ahead and jumps to AVOID_OBSTACLE on any hit; otherwise the state fetches
 * a weapon, chases, closes in or aims, mostly through GoToPosition. Every command passes through
 * SetCharacterMovementType, which diverts to FIND_OTHER_WAY after a long run of turns to one side.
 */
using UnityEngine;
using static DataManager;


//ai providing aiming by sensing the weapon and generation some accuracy for holding it (default one)
//these sensing are adopts with cooldown timers, generation some faults during the ai analyzing to hit or not

public class AIinputControl : MonoBehaviour 
{
    public GameObject enemyPlayer;

    /// <summary>
    /// Bounds for the per-ray length factor; CheckForObstackles blends between them and multiplies
    /// by the rigidbody speed, so a ray reaches as far as the character would travel in that many
    /// seconds.
    /// </summary>
    public float raycastMaxDistanceMultiplier = 0.5f;
    public float raycastMinDistanceMultiplier = 0.3f;

    public float raysSpread = 0.33f; //spreading rays 5 with 0.33 in multiple units in view field is like 1/3 of 90 = 30 degree

    public bool showDebug;

    public enum AIstate
    {
        IDLE,
        GET_WEAPON,
        CHASE_ENEMY,
        TRY_TO_HIT_ENEMY,
        SHOOT_ENEMY,
        AVOID_OBSTACLE,
        FIND_OTHER_WAY
    }

    /// <summary>
    /// Angle in degrees from the facing direction beyond which a turn is always issued; below it
    /// the chance of turning is angle/40, so 10 degrees gives a 25% turn and a 75% MOVE_UP.
    /// </summary>
    float TURN_ANGLE_DEVIATION = 40.0f;//moving up angle tolerance detail by percent, so more spread angle there - more linear it till border value angle
    float RAYCAST_START_OFFSET = 0.5f; //start from center
    /// <summary>
    /// Distance within which AVOID_OBSTACLE treats its target as reached; it is compared squared.
    /// </summary>
    float TARGET_REACHED_DISTANCE = 1.0f;
    /// <summary>
    /// Time budget for AVOID_OBSTACLE, advanced by one fixed delta per tick and only on ticks with
    /// no obstacle in view.
    /// </summary>
    float AVOID_MAX_TIME = 0.7f;
    /// <summary>
    /// Angle between the hit-to-character vector and the wall normal above which FindAvoidPosition
    /// mirrors across the normal instead of sidestepping.
    /// </summary>
    float AVOID_ANGLE_DECISION = 70.0f;
    /// <summary>
    /// Smallest distance from the hit point that a mirrored avoid target may have.
    /// </summary>
    float AVOID_MIN_DISTANCE = 3.0f;

    /// <summary>
    /// Counts down by the fixed delta, and the machine runs only once it reaches zero or below,
    /// after which it is reloaded with decisionPeriod; starting at zero makes the first FixedUpdate
    /// decide at once.
    /// </summary>
    float _fDecisionTimer = 0.0f;
    float _fAvoidTimer = 0.0f;
    float _fFindingOtherWayTimer = 0.0f;
    float FINDING_OTHER_WAY_TIME = 2.0f;

    /// <summary>
    /// Shared between states and ticks: AVOID_OBSTACLE and FIND_OTHER_WAY keep steering toward a
    /// value set on an earlier tick.
    /// </summary>
    Vector2 _v2CurrentTarget = Vector2.zero;

	/// <summary>
	/// Together with _fSameDirectionTime, tracks how long the AI has kept issuing sideways commands
	/// to one side.
	/// </summary>
	CharacterInputControl.CharacterMovementType _lastMovementType = CharacterInputControl.CharacterMovementType.MOVE_RIGHT;
	float _fSameDirectionTime = 0.0f;
	/// <summary>
	/// With a fixed delta of 0.02 this limit takes 150 sideways commands without a switch of side.
	/// </summary>
	float SAME_DIRECTION_MOVE_LIMIT = 3.0f;

    //all with one indicator simple state machine
    StateMachine _stateMachine;

    void Start() 
    {
        // States travel through the machine as ints and are cast back to AIstate in the handler; 0
        // is the value of IDLE.
        _stateMachine = new StateMachine(0, StateMachine.StateMachinePhase.PROGRESS);
        _stateMachine.OnProcessStateAndPhase += OnProcessStateAndPhase;
        SetState(AIstate.IDLE);

        // FixedUpdate reads _AISettings.decisionPeriod and the states read its deviations, so this
        // must run before the first decision.
        InitDifficulty();
    }

	void OnDestroy()
	{
		// Detaches the handler so the machine no longer calls into a destroyed component.
		if(_stateMachine != null)
			_stateMachine.OnProcessStateAndPhase -= OnProcessStateAndPhase; 
		
		_stateMachine = null;
	}
		
	void Update()
    {
    }

    void FixedUpdate()
    {
        // Re-queries the battle inspector every fixed step while no enemy is assigned.
        if (enemyPlayer == null)
        {
            enemyPlayer = Singleton.GameManager.battleInspector.GetRandomEnemyFor(gameObject);
        }
        if (enemyPlayer == null)
            SetState(AIstate.IDLE);

        // Example: with decisionPeriod 0.2 and a fixed delta of 0.02 the machine updates about
        // every tenth fixed step; a decisionPeriod of 0, as with null difficulty settings, makes
        // it update every step.
        _fDecisionTimer -= Singleton.TimeMachine.fixedTimeDelta;
        if (_fDecisionTimer > 0.0f)
            return;		
		
		_fDecisionTimer = _AISettings.decisionPeriod;

        //Find move direction and try to avoid walls
        _stateMachine.Update();
    }

    void OnProcessStateAndPhase(StateMachine.StatePhaseDesc stateDesc)
    {
        AIstate aiState = (AIstate)stateDesc.state;

        //check for all other states, because it is important
        RaycastHit2D raycastResult = CheckForObstackles();
        // The ray check runs on every event whatever the state, so any PROGRESS tick with a hit
        // pre-empts the current state; AVOID_OBSTACLE is excluded so it is not re-entered while
        // active, and it reuses raycastResult below.
        if (raycastResult.collider != null
            && aiState != AIstate.AVOID_OBSTACLE
            && stateDesc.phase == StateMachine.StateMachinePhase.PROGRESS)
        {
            SetState(AIinputControl.AIstate.AVOID_OBSTACLE);
            return;
        }

        switch (aiState)
        {
            case AIstate.IDLE:
                {

                    // IDLE lasts one decision and moves straight on to GET_WEAPON.
                    if (stateDesc.phase == StateMachine.StateMachinePhase.PROGRESS)
                    {

                        //next target is weapon, if no weapon should get one
                        SetState(AIstate.GET_WEAPON);
                    }

                }
                break;
            case AIstate.GET_WEAPON: 
                {

                    if (stateDesc.phase == StateMachine.StateMachinePhase.PROGRESS)
                    {
                        // Without a weapon the state stays GET_WEAPON and steers to the nearest
                        // weapon spawn each tick; when no spawn point is found, no new command is
                        // sent that tick.
                        if (GetComponent<Character>().AttachedWeapon == null)
                        {
                            SpawnPoint closestWeaponSpawn = Singleton.GameManager.battleInspector.layoutDesc.GetClosestWeaponSpawnPoint(gameObject.transform.position);
                            if (closestWeaponSpawn != null)
                            {
                                _v2CurrentTarget = closestWeaponSpawn.transform.position;

                                GoToPosition(_v2CurrentTarget);
                            }
                        }
                        else
                        {
                            //Attack according to the weapon type

                            ItemManager.Weapon weaponType = GetComponent<Character>().AttachedWeapon.GetComponent<BaseWeaponControl>().weaponType;
                            // The weapon category picks the attack state; any other category
                            // leaves the state at GET_WEAPON.
                            ItemManager.WeaponCategory weaponCategory = Singleton.ItemManager.GetWeaponCategory(weaponType);
                            if (weaponCategory == ItemManager.WeaponCategory.WEAPON_MELEE)
                            {
                                SetState(AIstate.CHASE_ENEMY);
                            }
                            else if (weaponCategory == ItemManager.WeaponCategory.WEAPON_RANGE)
                            {
                                SetState(AIstate.TRY_TO_HIT_ENEMY);
                            }
                            else if (weaponCategory == ItemManager.WeaponCategory.WEAPON_SHOOTABLE)
                            {
                                SetState(AIstate.SHOOT_ENEMY);
                            }

                        }
                    }

                }
                break;
            case AIstate.CHASE_ENEMY:
                {

                    if (stateDesc.phase == StateMachine.StateMachinePhase.PROGRESS)
                    {
                        // Re-aims every decision with a random offset of up to targetDev per axis,
                        // so targetDev 1 lands anywhere in a 2 by 2 square around the enemy.
                        _v2CurrentTarget = enemyPlayer.transform.position;
                        _v2CurrentTarget += new Vector2(Random.Range(-_AISettings.targetDev, _AISettings.targetDev), Random.Range(-_AISettings.targetDev, _AISettings.targetDev));
                        GoToPosition(_v2CurrentTarget);
                    }

                }
                break;
            case AIstate.TRY_TO_HIT_ENEMY:
                {
                    if (stateDesc.phase == StateMachine.StateMachinePhase.PROGRESS)
                    {
                        // Closes in to within 2 units, then issues MOVE_RIGHT instead of steering.
                        float fDistanceToEnemy = (enemyPlayer.transform.position - gameObject.transform.position).magnitude;
                        if (fDistanceToEnemy > 2.0f)
                        {
                            _v2CurrentTarget = enemyPlayer.transform.position;
                            _v2CurrentTarget += new Vector2(Random.Range(-_AISettings.targetDev, _AISettings.targetDev), Random.Range(-_AISettings.targetDev, _AISettings.targetDev));
                            GoToPosition(_v2CurrentTarget);
                        }
                        else
                        {
                            //attack!
                            SetCharacterMovementType(CharacterInputControl.CharacterMovementType.MOVE_RIGHT);
                        }
                    }

                }
                break;
            case AIstate.SHOOT_ENEMY:
                {
                    if (stateDesc.phase == StateMachine.StateMachinePhase.PROGRESS)
                    {
                        if (GetComponent<Character>().AttachedWeapon != null)
                        {
                            BaseRangedWeapon rangedWeapon = GetComponent<Character>().AttachedWeapon.GetComponent<BaseRangedWeapon>();
                            if (rangedWeapon != null)
                            {
                                // Aiming works by turning the character rather than by moving
                                // toward the enemy.
                                Vector3 v3ShootDirection = rangedWeapon.GetShootDirection();

                                Vector3 v3DirectionToEnemy = enemyPlayer.transform.position - gameObject.transform.position;

                                float fAngleToEnemy = Vector3.Angle(v3ShootDirection, v3DirectionToEnemy);
                                // The unsigned angle gets up to accuracyDev of noise; a result at
                                // or below zero never passes the turn test, so MOVE_UP is issued.
                                fAngleToEnemy += Random.Range(-_AISettings.accuracyDev, _AISettings.accuracyDev); ;

                                // Negative z of the cross product means the enemy lies clockwise
                                // of the shoot direction, which the code answers with MOVE_RIGHT.
                                bool bTurnClockWise = Vector3.Cross(v3ShootDirection, v3DirectionToEnemy).z < 0; //"z" is for counter/clockwise


                                if (bTurnClockWise)
                                {
                                    // Turn chance is angle/40: 20 degrees off gives a 50%
                                    // MOVE_RIGHT and otherwise MOVE_UP; at 40 degrees or more the
                                    // turn is all but certain.
                                    if (Random.Range(0.0f,1.0f) < fAngleToEnemy / TURN_ANGLE_DEVIATION)
                                        SetCharacterMovementType(CharacterInputControl.CharacterMovementType.MOVE_RIGHT);
                                    else
                                        SetCharacterMovementType(CharacterInputControl.CharacterMovementType.MOVE_UP);
                                }
                                else
                                {
                                    if (Random.Range(0.0f, 1.0f) < fAngleToEnemy / TURN_ANGLE_DEVIATION)
                                        SetCharacterMovementType(CharacterInputControl.CharacterMovementType.MOVE_LEFT);
                                    else
                                        SetCharacterMovementType(CharacterInputControl.CharacterMovementType.MOVE_UP);
                                }
                            }
                            else
                            {
                                // A weapon without BaseRangedWeapon, or no weapon at all, restarts
                                // the cycle from IDLE.
                                SetState(AIstate.IDLE);
                            }
                        }
                        else
                        {
                            SetState(AIstate.IDLE);
                        }
                    }
                }
                break;
            case AIstate.AVOID_OBSTACLE:
                {
                    if (stateDesc.phase == StateMachine.StateMachinePhase.INIT)
                    {
                        // Reset on entry so each avoidance gets the full AVOID_MAX_TIME.
                        _fAvoidTimer = 0.0f;
                    }
                    else if (stateDesc.phase == StateMachine.StateMachinePhase.PROGRESS)
                    {
                        // While the rays still hit, a fresh avoid target is computed each tick and
                        // forced, so GoToPosition always turns instead of sometimes moving up.
                        if (raycastResult.collider != null)
                        {
                            _v2CurrentTarget = FindAvoidPosition(raycastResult);
                            GoToPosition(_v2CurrentTarget, true); //Avoid position must be very strict
                        }
                        else
                        {
                            //do not see obscatle close some target has reached then go to IDLE
                            float fDistanceToTargetSQ = (_v2CurrentTarget - gameObject.transform.position.ToVector2()).sqrMagnitude;
                            // Reaching the target or running out of time returns to IDLE;
                            // GoToPosition below still issues one more command on that tick.
                            if (fDistanceToTargetSQ < TARGET_REACHED_DISTANCE * TARGET_REACHED_DISTANCE)
                            {
                                SetState(AIstate.IDLE);
                            }

                            // At a fixed delta of 0.02 the limit is passed after about 35
                            // obstacle-free ticks.
                            _fAvoidTimer += Singleton.TimeMachine.fixedTimeDelta;
                            if (_fAvoidTimer > AVOID_MAX_TIME) //Could not avoid, go to IDLE and AVOID again
                            {
                                SetState(AIstate.IDLE);
                                if(showDebug)
                                    Debug.Log("Avoid time limit reached");
                            }
                                

                            GoToPosition(_v2CurrentTarget);
                        }
                    }
                    else if (stateDesc.phase == StateMachine.StateMachinePhase.DEINIT)
                    {
                        // Hides the avoid-target marker placed by FindAvoidPosition.
                        if(showDebug)
                            GetMarker(2).SetActive(false);
                    }

                }
                break;
            case AIstate.FIND_OTHER_WAY: 
                {
                    if (stateDesc.phase == StateMachine.StateMachinePhase.INIT)
                    {
                        _fFindingOtherWayTimer = 0.0f;
                        // A random detour point within 10 units per axis, kept for the whole
                        // state.
                        _v2CurrentTarget = gameObject.transform.position.ToVector2() + new Vector2(Random.Range(-10.0f, 10.0f), Random.Range(-10.0f, 10.0f));
                    }
                    else if (stateDesc.phase == StateMachine.StateMachinePhase.PROGRESS)
                    {
                        // One fixed delta is added per decision, so the 2-second limit means about
                        // 100 decisions at a fixed delta of 0.02.
                        _fFindingOtherWayTimer += Time.fixedDeltaTime;
                        if (_fFindingOtherWayTimer > FINDING_OTHER_WAY_TIME)
                            SetState(AIstate.IDLE);
                        else
                            GoToPosition(_v2CurrentTarget);
                    }                
                }
                break;
        }
    }

    void SetState(AIinputControl.AIstate newState)
    {
        _stateMachine.ChangeState((int)newState);
    }
		
	RaycastHit2D CheckForObstackles()
	{
        // The default hit has a null collider, which callers test to see whether anything was hit;
        // the distance starts at float.MaxValue so the first real hit replaces it.
        RaycastHit2D closestHit = new RaycastHit2D();
        closestHit.distance = float.MaxValue;

        // Five rays, i from -2 to 2, fanned around the facing direction.
        for (int i = -2; i < 3; ++i)//the central straight vision is a straight line then -+ side ray lines
		{
			// Each ray starts half a unit ahead of the centre along the facing direction.
			Vector2 v2RayStart = gameObject.transform.position.ToVector2() + gameObject.transform.up.ToVector2() * RAYCAST_START_OFFSET;
            // The direction is up*(1-raysSpread) + right*i*raysSpread; with 0.33, after
            // normalizing, the outer rays sit about 45 degrees and the inner ones about 26 degrees
            // off centre.
            Vector2 v2Direction = (gameObject.transform.up - (gameObject.transform.up * raysSpread) + (gameObject.transform.right * i * raysSpread)).ToVector2();// Sizes are not important, only sum for constant distance.
            v2Direction.Normalize();

            //ray size fading from left to right in multiple case cheating ai before obstacle, therefore should not be the rad!
            float fMultiplyFrac = Mathf.Abs(Mathf.Abs(i) - 2) / 2.0f;
            // fMultiplyFrac is 1 for the centre ray, 0.5 for i = ±1 and 0 for the outer pair, so
            // with the default bounds and raycastLengthMultiplier 1 the factors are 0.5, 0.4 and
            // 0.3; raycastLengthMultiplier scales only the part above the minimum.
            float fRayMultiplier = raycastMinDistanceMultiplier + (raycastMaxDistanceMultiplier - raycastMinDistanceMultiplier) * (fMultiplyFrac) * _AISettings.raycastLengthMultiplier; //also corresponds to AI see distance
            // At 10 units per second the centre ray reaches 5 units, while a stationary character
            // casts zero-length rays and sees nothing.
            fRayMultiplier *= GetComponent<Rigidbody2D>().velocity.magnitude;	

            // Only colliders on the Obstacles and AvoidAI layers count.
            RaycastHit2D hit = Physics2D.Raycast(v2RayStart, v2Direction, fRayMultiplier, LayerMask.GetMask("Obstacles", "AvoidAI"));

            if (hit.collider != null)
            {
                // Keeps the nearest of the five hits; only rays that improve on it are drawn red.
                if (hit.distance < closestHit.distance)
                {
                    closestHit = hit; //closest hit selected to be returned
                    if(showDebug)
                    {
                        v2Direction *= fRayMultiplier;
                       
                        Debug.DrawRay(v2RayStart, v2Direction, Color.red);
                    }
                }
            }
            else
            {
                if(showDebug)
                {
                    v2Direction *= fRayMultiplier;
                    Debug.DrawRay(v2RayStart, v2Direction, Color.green);
                }
            }
		}

        if(showDebug)
        {
            // With no hit the marker is hidden and moved to the default hit point.
            GetMarker(1).SetActive(closestHit.collider != null);
            GetMarker(1).transform.position = closestHit.point;
        }	

		return closestHit;
	}

    /// <summary>
    /// Picks a point to steer to after a ray hit, then checks the line to it and swaps in random
    /// points while it is blocked.
    /// </summary>
    Vector2 FindAvoidPosition(RaycastHit2D raycastResult)
    {
        Vector2 v2AvoidDist = Vector2.zero;
        Vector2 v2HitVector = (Vector2)gameObject.transform.position - raycastResult.point;
        
        // Compares the wall normal with the vector from the hit point back to the character; above
        // 70 degrees the character sits well to the side of the hit point rather than straight in
        // front of the wall.
        float fAngle = Vector2.Angle(v2HitVector, raycastResult.normal);
        if (fAngle > AVOID_ANGLE_DECISION)
        {
            //diameter perpendicular to hit point
            Vector2 v2P1 = raycastResult.point + raycastResult.normal * Mathf.Cos(fAngle * Mathf.Deg2Rad) * v2HitVector.magnitude;
            // v2P1 is the character's projection onto the line through the hit point along the
            // normal, so the offset runs along the wall and doubling it mirrors the character
            // across that line; example: hit (0,0), normal (0,1), character (-4,1) gives about 76
            // degrees, v2P1 (0,1), offset (4,0) and target (4,1).
            Vector2 v2OpositeVector = v2P1 - gameObject.transform.position.ToVector2(); //parallel to wall normal

            v2AvoidDist = gameObject.transform.position.ToVector2() + v2OpositeVector * 2.0f; // So we reflect and prefer zero going from position to hit point
            // A mirrored point closer than 3 units to the hit point is pushed out to exactly 3,
            // along its offset bent toward the normal; the (4,1) above is about 4.1 away and
            // stays.
            if ((v2AvoidDist - raycastResult.point).magnitude < AVOID_MIN_DISTANCE)
                v2AvoidDist = raycastResult.point + (v2AvoidDist - raycastResult.point + raycastResult.normal).normalized * AVOID_MIN_DISTANCE;
        }
        else
        {
            // Head-on case: step 2 units sideways and 5 ahead; an angle above 90 means the normal
            // points against the character's right, so the step goes left, toward the side the
            // normal leans.
            float fAngle2 = Vector2.Angle(gameObject.transform.right, raycastResult.normal);
            if (fAngle2 > 90.0f) //hack here with the signs from unit cross but not 2d..
                v2AvoidDist = gameObject.transform.position.ToVector2() - gameObject.transform.right.ToVector2() * 2.0f + gameObject.transform.up.ToVector2() * 5.0f;
            else
                v2AvoidDist = gameObject.transform.position.ToVector2() + gameObject.transform.right.ToVector2() * 2.0f + gameObject.transform.up.ToVector2() * 5.0f;	
        }
			
		//Ugly hack for finding some avoid position, if obstackle exists search a point randomly
		for(int i = 0; i < 10; ++i)
		{
            // Up to ten line-of-sight checks; a blocked target is replaced by a random point
            // within 10 units per axis, and the point drawn after the tenth blocked check is
            // returned without a check.
            Vector2 v2RayStart = gameObject.transform.position.ToVector2() + gameObject.transform.up.ToVector2() * RAYCAST_START_OFFSET;
            Vector2 v2RayVectorToTarget = v2AvoidDist - v2RayStart;
			float fRayDist = v2RayVectorToTarget.magnitude;

            if (Physics2D.Raycast(v2RayStart, v2RayVectorToTarget, fRayDist, LayerMask.GetMask("Obstacles", "AvoidAI")).collider != null)
			{
                v2AvoidDist = gameObject.transform.position.ToVector2();
                v2AvoidDist.x += Random.Range(-10.0f, 10.0f);
                v2AvoidDist.y += Random.Range(-10.0f, 10.0f);
			}
			else
			{			 
				break;
			}
				 
		}
        if(showDebug)
        {
            // Marker 2 shows the chosen avoid target until the DEINIT phase of AVOID_OBSTACLE
            // hides it.
            GetMarker(2).SetActive(true);
            GetMarker(2).transform.position = v2AvoidDist;
        }

        return v2AvoidDist;
    }
		
    /// <summary>
    /// Turns a target into one command relative to the facing; bForce skips the random MOVE_UP
    /// choice.
    /// </summary>
    void GoToPosition(Vector3 v3Position, bool bForce = false)
    {
        //Turn up
        float fAngleUp = Vector3.Angle(v3Position - gameObject.transform.position, gameObject.transform.up);
        //Turn right/left
        float fAngleRight = Vector3.Angle(v3Position - gameObject.transform.position, gameObject.transform.right);
        // A target within 90 degrees of the right vector counts as right; a target straight ahead
        // or behind falls to the left branch, where straight ahead always yields MOVE_UP.
        bool bTurnRight = fAngleRight < 90;
        if (bTurnRight)
        {
            if (bForce || fAngleUp > TURN_ANGLE_DEVIATION)
                SetCharacterMovementType(CharacterInputControl.CharacterMovementType.MOVE_RIGHT);
            else
            {
                // A target 10 degrees off facing gives a 25% MOVE_RIGHT and 75% MOVE_UP, so small
                // errors are corrected over several decisions.
                if (Random.Range(0.0f, 1.0f) < fAngleUp / TURN_ANGLE_DEVIATION)
                    SetCharacterMovementType(CharacterInputControl.CharacterMovementType.MOVE_RIGHT);
                else
                    SetCharacterMovementType(CharacterInputControl.CharacterMovementType.MOVE_UP);
            }
        }
        else
        {
            if (bForce || fAngleUp > TURN_ANGLE_DEVIATION)
                SetCharacterMovementType(CharacterInputControl.CharacterMovementType.MOVE_LEFT);
            else
            {
                if (Random.Range(0.0f, 1.0f) < fAngleUp / TURN_ANGLE_DEVIATION)
                    SetCharacterMovementType(CharacterInputControl.CharacterMovementType.MOVE_LEFT);
                else
                    SetCharacterMovementType(CharacterInputControl.CharacterMovementType.MOVE_UP);
            }
        }

        if(showDebug)
        {
            // Marker 3 follows the latest steering target.
            GetMarker(3).SetActive(true);
		    GetMarker(3).transform.position = v3Position;
        }
        
    }

	void SetCharacterMovementType(CharacterInputControl.CharacterMovementType movementType)
	{
		// Each left or right command adds one fixed delta; MOVE_UP neither adds nor resets.
		if (movementType == CharacterInputControl.CharacterMovementType.MOVE_LEFT || movementType == CharacterInputControl.CharacterMovementType.MOVE_RIGHT)
			_fSameDirectionTime += Time.fixedDeltaTime;
		
		// Switching between left and right restarts the count, so only a run of turns to one side,
		// possibly mixed with MOVE_UP, builds up.
		if((movementType == CharacterInputControl.CharacterMovementType.MOVE_LEFT && _lastMovementType == CharacterInputControl.CharacterMovementType.MOVE_RIGHT)
           || (movementType == CharacterInputControl.CharacterMovementType.MOVE_RIGHT && _lastMovementType == CharacterInputControl.CharacterMovementType.MOVE_LEFT))
			{
				_fSameDirectionTime = 0.0f;
				_lastMovementType = movementType;
			}
		
		_lastMovementType = movementType;
		
		// Reaching the limit switches to FIND_OTHER_WAY, yet the current command is still sent
		// below.
		if (_fSameDirectionTime >= SAME_DIRECTION_MOVE_LIMIT)
		{
			_fSameDirectionTime = 0.0f;
			SetState(AIstate.FIND_OTHER_WAY);
		}

		GetComponent<CharacterInputControl>().SetCharacterInput(movementType);
	}

    private GameObject _Marker1 = null;
    private GameObject _Marker2 = null;
    private GameObject _Marker3 = null;
	/// <summary>
	/// Markers are created on first use from the Prefabs/Debug/Marker resource: 1 red for the
	/// closest ray hit, 2 green for the avoid target, 3 blue for the steering target; any other ID
	/// logs a warning and returns null.
	/// </summary>
	GameObject GetMarker(int iMarkerID)
	{
		if (iMarkerID == 1)
		{
			if (_Marker1 == null)
			{
                _Marker1 = Instantiate(Resources.Load("Prefabs/Debug/Marker")) as GameObject;
                _Marker1.GetComponent<SpriteRenderer>().color = Color.red;
			}
			
			return _Marker1;
		}
		
		if (iMarkerID == 2)
		{
			if (_Marker2 == null)
			{
                _Marker2 = Instantiate(Resources.Load("Prefabs/Debug/Marker")) as GameObject;
                _Marker2.GetComponent<SpriteRenderer>().color = Color.green;
			}
			
			return _Marker2;
		}
		
		if(iMarkerID == 3)
		{
			if (_Marker3 == null)
			{
                _Marker3 = Instantiate(Resources.Load("Prefabs/Debug/Marker")) as GameObject;
                _Marker3.GetComponent<SpriteRenderer>().color = Color.blue;
			}
			
			return _Marker3;
		}
		
		Debug.LogWarning("Wrong marker ID");
		return null;
	}

    /// <summary>
    /// Snapshot of the difficulty values this AI reads.
    /// </summary>
    public class AISettings
    {
        public AISettings(ConfigDataManager.AIDifficultySettings difficultySettings)
        {
            // A null settings object leaves every property at 0 or false, which makes decisions
            // run every fixed step and removes aim and target noise.
            if (difficultySettings == null)
                return;
            
            this.difficultyLvl = difficultySettings.difficultyLvl;
            this.accuracyDev = difficultySettings.accuracyDev;
            this.targetDev = difficultySettings.targetDev;
            this.decisionPeriod = difficultySettings.decisionPeriod;
            // The config's see-distance multiplier feeds the ray length in CheckForObstackles.
            this.raycastLengthMultiplier = difficultySettings.seeDistanceMultiplier;
            this.canUseSpeed = difficultySettings.useBoost;
        }

        //IT IS BASED ON SINGLE INTEGER DUE TO THE FACT THAT IT SHOULD BE COMPARED AS INTEGER, SEE VERY IMPORTANT
        public int difficultyLvl { get; private set; }

        public float accuracyDev { get; private set; }
        public float targetDev { get; private set; }
        public float decisionPeriod { get; private set; }
        public float raycastLengthMultiplier { get; private set; }
        public bool canUseSpeed { get; private set; }
    }

    //VERY IMPORTANT!!!
    AISettings _AISettings = null;

    /// <summary>
    /// An empty MissionID picks KOTH or quick-match settings by objective type; any other MissionID
    /// picks mission settings by EnemyDifficulty.
    /// </summary>
    void InitDifficulty()
    {
        ConfigDataManager.AIDifficultySettings difficultySettings = null;

        //hack here not verry obvious           
        if(string.IsNullOrEmpty(Singleton.GameManager.CurrentObjective.MissionID))
        {
            //its botmatch or PVP just for determine if it is quickMatch or KOTH
            if(Singleton.GameManager.CurrentObjective.CurrentObjective == GameManager.BaseObjectiveDescription.ObjectiveType.KING_OF_THE_HILL)
            {
                difficultySettings = Singleton.DataManager.ConfigManager.Viewer.GetAIDifficultySettingsForKOTH();
            }
            else
            {
                difficultySettings = Singleton.DataManager.ConfigManager.Viewer.GetAIDifficultySettingsForQuickMatch();
            }          
        }
        else //Mission
        {
            {
                difficultySettings = Singleton.DataManager.ConfigManager.Viewer.GetAIDifficultySettings(Singleton.GameManager.CurrentObjective.EnemyDifficulty);
            }
        }

        _AISettings = new AISettings(difficultySettings);
    }

    /// <summary>
    /// Valid only after Start, since _AISettings stays null until InitDifficulty runs.
    /// </summary>
    public int GetPlayerDifficultyLvl()
    {
        return _AISettings.difficultyLvl;
    }
}
