using UnityEngine;

/// <summary>
/// Flight controller on every fighter. Input (buttons for humans, movement types for the AI) picks
/// the movement; FixedUpdate turns it into forces on the Rigidbody2D: forward thrust is split
/// between the two drag transforms, turning steers the angular velocity at Maneuverability degrees
/// per second. This is the old steering: one button only turns, both buttons fly forward.
/// </summary>
public class CharacterInputControl : MonoBehaviour
{
    public enum ControlType
    {
        PLAYER,
        AI
    }

    public enum CharacterMovementType
    {
        NO_MOVE,
        MOVE_UP,
        MOVE_LEFT,
        MOVE_RIGHT,
        FALLING_DOWN
    }

    public enum ButtonType
    {
        BUTTON_LEFT,
        BUTTON_RIGHT
    }

    /// <summary>
    /// Raised through the EventManager whenever a fighter's movement changes; player is the
    /// fighter's PlayerId.
    /// </summary>
    public class CharacterSpinEvent
    {
        public int player;
        public CharacterMovementType spin;

        public CharacterSpinEvent(int playerId, CharacterMovementType movement)
        {
            player = playerId;
            spin = movement;
        }
    }

    public delegate void TutorialButtonClick();
    public event TutorialButtonClick OnTutorialButtonClick = delegate { };

    public delegate void FullSpeed();
    public event FullSpeed OnFullSpeed = delegate { };

    public ControlType controlType = ControlType.PLAYER;

    // Tuning: Weight sets the bump strength against other fighters, Speed the top forward speed,
    // Acceleration the thrust (units/s^2), Maneuverability the turn rate (degrees/s).
    public float Weight = 1.0f;
    public float Speed = 8.0f;
    public float Acceleration = 25.0f;
    public float Maneuverability = 220.0f;

    // Thrust is applied at these two points; placed symmetrically they give no torque.
    public Transform leftDragTransform;
    public Transform rightDragTransform;

    /// <summary>
    /// How fast the angular velocity reaches its target, in multiples of Maneuverability per second.
    /// </summary>
    protected const float TURN_RESPONSE = 8.0f;

    public CharacterMovementType CurrentCharacterMove { get; private set; }

    protected Rigidbody2D _rigidbody;

    private float _fBaseDrag;
    private bool _bLeftHeld;
    private bool _bRightHeld;
    private bool _bInvertInput;
    private bool _bInputDisabled;
    private float _fStunTime;
    private CharacterMovementType _inputMove = CharacterMovementType.NO_MOVE;

    protected virtual void Awake()
    {
        _rigidbody = GetComponent<Rigidbody2D>();
        // Read before any booster can change it (mission boosters start right after spawning), so
        // a speed booster's drag change scales the top speed.
        _fBaseDrag = _rigidbody.drag;
        CurrentCharacterMove = CharacterMovementType.NO_MOVE;
    }

    protected virtual void FixedUpdate()
    {
        if (_fStunTime > 0.0f)
        {
            _fStunTime -= Time.fixedDeltaTime;
            if (_fStunTime <= 0.0f)
            {
                _fStunTime = 0.0f;
                UpdateMove();
            }
        }

        Fly(CurrentCharacterMove, Time.fixedDeltaTime);
    }

    //--------------------

    /// <summary>
    /// A human's button pressed or released: left alone turns left, right alone turns right, both
    /// fly forward, none gives no thrust.
    /// </summary>
    public void ResolveCharacterInput(ButtonType button, bool pressed)
    {
        if (button == ButtonType.BUTTON_LEFT)
        {
            _bLeftHeld = pressed;
        }
        else
        {
            _bRightHeld = pressed;
        }

        if (pressed)
        {
            OnTutorialButtonClick();
        }

        CharacterMovementType move = CharacterMovementType.NO_MOVE;
        if (_bLeftHeld && _bRightHeld)
        {
            move = CharacterMovementType.MOVE_UP;
        }
        else if (_bLeftHeld)
        {
            move = CharacterMovementType.MOVE_LEFT;
        }
        else if (_bRightHeld)
        {
            move = CharacterMovementType.MOVE_RIGHT;
        }

        _inputMove = _bInvertInput ? Inverted(move) : move;
        UpdateMove();
    }

    /// <summary>
    /// The AI's movement request.
    /// </summary>
    public void SetCharacterInput(CharacterMovementType movementType)
    {
        _inputMove = _bInvertInput ? Inverted(movementType) : movementType;
        UpdateMove();
    }

    public void SetInvertInput(bool invert)
    {
        if (invert != _bInvertInput)
        {
            _bInvertInput = invert;
            _inputMove = Inverted(_inputMove);
            UpdateMove();
        }
    }

    /// <summary>
    /// Stops the fighter where it is and ignores its input for the given time; held buttons apply
    /// again afterwards.
    /// </summary>
    public void StunCharacter(float time)
    {
        _fStunTime = time;
        _rigidbody.velocity = Vector2.zero;
        _rigidbody.angularVelocity = 0.0f;
        UpdateMove();
    }

    /// <summary>
    /// For a defeated fighter: input is ignored from now on and gravity takes it down.
    /// </summary>
    public void DisableInputAndSetCharacterIntoFallState()
    {
        _bInputDisabled = true;
        UpdateMove();
    }

    //--------------------

    /// <summary>
    /// Applies the forces for one physics step.
    /// </summary>
    protected virtual void Fly(CharacterMovementType move, float dt)
    {
        switch (move)
        {
            case CharacterMovementType.MOVE_UP:
                Thrust(1.0f);
                Steer(0.0f, dt);
                break;
            case CharacterMovementType.MOVE_LEFT:
                Steer(Maneuverability, dt);
                break;
            case CharacterMovementType.MOVE_RIGHT:
                Steer(-Maneuverability, dt);
                break;
            case CharacterMovementType.NO_MOVE:
                // Without input the fighter stops turning and falls; a defeated one tumbles freely.
                Steer(0.0f, dt);
                break;
        }
    }

    /// <summary>
    /// Pushes along the fighter's up direction, half at each drag transform, while the forward
    /// speed is below the top speed.
    /// </summary>
    protected void Thrust(float scale)
    {
        Vector2 forward = transform.up;
        if (Vector2.Dot(_rigidbody.velocity, forward) >= GetMaxSpeed())
        {
            return;
        }

        Vector2 halfForce = forward * (Acceleration * _rigidbody.mass * scale * 0.5f);
        _rigidbody.AddForceAtPosition(halfForce, leftDragTransform.position);
        _rigidbody.AddForceAtPosition(halfForce, rightDragTransform.position);
    }

    /// <summary>
    /// Moves the angular velocity towards the target (positive turns left, as in Unity).
    /// </summary>
    protected void Steer(float targetAngularVelocity, float dt)
    {
        _rigidbody.angularVelocity = Mathf.MoveTowards(_rigidbody.angularVelocity, targetAngularVelocity, Maneuverability * TURN_RESPONSE * dt);
    }

    /// <summary>
    /// A lower drag than the fighter started with (speed booster) raises the top speed in the same
    /// ratio, a higher one lowers it.
    /// </summary>
    protected float GetMaxSpeed()
    {
        if (_fBaseDrag > 0.0f && _rigidbody.drag > 0.0f)
        {
            return Speed * _fBaseDrag / _rigidbody.drag;
        }
        return Speed;
    }

    private void UpdateMove()
    {
        CharacterMovementType move = _inputMove;
        if (_bInputDisabled)
        {
            move = CharacterMovementType.FALLING_DOWN;
        }
        else if (_fStunTime > 0.0f)
        {
            move = CharacterMovementType.NO_MOVE;
        }

        if (move == CurrentCharacterMove)
        {
            return;
        }

        CurrentCharacterMove = move;
        Singleton.EventManager.Raise(new CharacterSpinEvent(GetComponent<Character>().PlayerId, move));

        if (move == CharacterMovementType.MOVE_UP)
        {
            OnFullSpeed();
        }
    }

    private static CharacterMovementType Inverted(CharacterMovementType move)
    {
        if (move == CharacterMovementType.MOVE_LEFT)
        {
            return CharacterMovementType.MOVE_RIGHT;
        }
        if (move == CharacterMovementType.MOVE_RIGHT)
        {
            return CharacterMovementType.MOVE_LEFT;
        }
        return move;
    }
}
