/*
 * A drag-to-spin lottery reel built on a horizontal ScrollRect. Start spawns seven LotteryItem
 * cards and lets the HorizontalLayoutGroup place them once. It measures their spacing, then
 * disables the layout so the code can move cards itself. Each frame the state machine sets the
 * ScrollRect velocity for the current spin state. UpdateLotteryItemsPosition then wraps the card
 * that left the view to the far end with new content, and a tick plays when a new card reaches the
 * win frame. Drag start checks funds and drag end launches the spin. SLOWING_DOWN chooses which
 * recycled card will receive the prize so that it comes to rest under the frame.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class LotteryScrollBar : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
{
    /// <summary>
    /// Keep this order: IsDrawRunning treats every value from START_LOTTERY through STOP_LOTTERY as
    /// a running draw.
    /// </summary>
    public enum LotteryState
    {
        IDLE,
        LOTTERY_START_DRAG,
        START_LOTTERY,
        START_SLOWING_DOWN,
        SLOWING_DOWN,
        SNAP_TO_ITEM,
        SHOW_WIN_ITEM,
        STOP_LOTTERY,
        SCORLL_ERROR_TO_SLOW,
        SCORLL_ERROR_NOT_ENOUGH_MONEY
    };

    private StateMachine _stateMachine;

    public GameObject lotteryItemRef;
    public GameObject scrollbarContent;

    public GameObject winFrame;
    public GameObject blink;

    /// <summary>
    /// The cards in creation order. An index into this array identifies a card wherever it
    /// currently sits on screen.
    /// </summary>
    private GameObject[] _lotteryControls;

	private float _fHorizontalSpacing;

    /// <summary>
    /// A release slower than lotteryMinSpeed is refused. A faster one is clamped to
    /// ±lotteryMaxSpeed. Both are in ScrollRect velocity units.
    /// </summary>
    private const float lotteryMaxSpeed = 10000;
    private const float lotteryMinSpeed = 2000;
    private const float lotterySlowingDownSpeed = 2000;
    private const float lotterySnapToItemSpeed = 100;
    
    /// <summary>
    /// The number of card widths travelled while slowing down. It is also how many places from the
    /// middle card the prize card is chosen.
    /// </summary>
    private const int lotteryWinItemOffset = 5;

	private float _fSlowdownDistance;
	private float _fDistanceToStop;
	private float _fContentPositionAtSlowingDownSpeed;
	private float _fLastScrollbarPosition;

    private float _fLotteryTime;
    private const float LOTTERY_MAIN_TIME = 3f;

    private const float LOTTERY_SLOWING_DOWN_TIME = 3f;
    private float _fWinItemShowTime;
    private const float LOTTERY_WIN_ITEM_SHOW_TIME = 1f;

    private float _fStartVelocity;

	/// <summary>
	/// Set when funds are refused, so the matching drag end returns to IDLE instead of judging
	/// speed.
	/// </summary>
	private bool _bCancelLottery;

	private int _iWinItemIndex;

	private string _sPreviousItemName = string.Empty;



	/// <summary>
	/// Fired by SetState with the state read back after each change. The empty delegate lets it
	/// fire with no subscribers.
	/// </summary>
	public event LotteryStateEvent OnLotteryStateEvent = delegate { };
	public delegate void LotteryStateEvent(LotteryState scollEvent); 

	private const int CONTROLS_COUNT = 7;

	void Start()
	{
		_lotteryControls = new GameObject[CONTROLS_COUNT];
		for ( int i = 0; i < CONTROLS_COUNT; ++i)
		{
			_lotteryControls[i] = Instantiate(lotteryItemRef, scrollbarContent.transform);
			_lotteryControls[i].name = "LotteryItemControl_" + i;

			_sPreviousItemName = _lotteryControls[i].GetComponent<LotteryItem>().SetRandomItem(_sPreviousItemName);
		}
		
		// Forces the layout now so card positions are valid for measuring the spacing in the same
		// frame.
		LayoutRebuilder.ForceRebuildLayoutImmediate( scrollbarContent.GetComponent<RectTransform>());

		// The gap between neighbouring cards, used both to wrap cards and to size the slowdown
		// distance.
		_fHorizontalSpacing =  _lotteryControls[1].transform.localPosition.x - _lotteryControls[0].transform.localPosition.x;


		// Disabled after measuring. Otherwise the group would pull the wrapped cards back into its
		// own layout.
		scrollbarContent.GetComponent<HorizontalLayoutGroup>().enabled = false;
		_stateMachine = new StateMachine(0, StateMachine.StateMachinePhase.PROGRESS);
		_stateMachine.OnProcessStateAndPhase += OnProcessStateAndPhase;

		SetState( LotteryState.IDLE);

		// Seeding lastTick keeps the tick from sounding for the card already under the frame at
		// start.
		lastTick = GetMostMiddleControl();
	}


	void OnDestroy()
	{
		if (_stateMachine != null)
		{
			_stateMachine.OnProcessStateAndPhase -= OnProcessStateAndPhase;
		}
		_stateMachine = null;
	}

	void Update()
	{

		// The state machine runs first, so this frame's velocity change is in place before cards
		// are wrapped.
		_stateMachine.Update();
		UpdateLotteryItemsPosition();

		GameObject mostMiddle = GetMostMiddleControl();
		float distance = mostMiddle.transform.position.x - winFrame.transform.position.x;
		// A card within 25 units of the frame plays the tick only if it differs from the last card
		// that ticked.
		if (mostMiddle != null && Mathf.Abs(distance) < 25f)
		{
			if( lastTick != mostMiddle)
			{
				Singleton.SoundManagerValvatix.PlaySFX(SoundManagerValvatix.TypeOfSFX.LOTTERY);
				lastTick = mostMiddle;
			}
		}
	}

	GameObject lastTick;

    void OnProcessStateAndPhase(StateMachine.StatePhaseDesc stateDesc)
    {
        LotteryState state = (LotteryState)stateDesc.state;
        StateMachine.StateMachinePhase phase = stateDesc.phase;


        switch (state)
		{
			case LotteryState.IDLE:

				if(phase == StateMachine.StateMachinePhase.INIT)
				{
					ResetLottery();
					gameObject.GetComponent<ScrollRect>().enabled = true;
				}
				break;

			case LotteryState.LOTTERY_START_DRAG:
				break;

            case LotteryState.START_LOTTERY:
                if (phase == StateMachine.StateMachinePhase.INIT)
                {
                    _fLotteryTime = 0;
					_fStartVelocity = gameObject.GetComponent<ScrollRect>().velocity.x;
                }
                if (phase == StateMachine.StateMachinePhase.PROGRESS)
                {
                    _fLotteryTime += Time.deltaTime;
                    float time01 = Mathf.Clamp01(_fLotteryTime / LOTTERY_MAIN_TIME);
							
                    // Speed eases linearly from the launch speed to lotteryMinSpeed over
                    // LOTTERY_MAIN_TIME, keeping the launch direction. Example: a launch of -8000
                    // at 1.5 s gives Lerp(8000, 2000, 0.5) = 5000, applied as -5000.
                    float multipler = Mathf.Lerp(Mathf.Abs(_fStartVelocity), lotteryMinSpeed, time01) * MathUtils.GetSignOfValue(_fStartVelocity);

					gameObject.GetComponent<ScrollRect>().velocity = new Vector2(multipler, 0f);

                    if (time01 >= 1)
                    {
                        SetState(LotteryState.START_SLOWING_DOWN);
                    }
                }

                break;

            case LotteryState.START_SLOWING_DOWN:
				
				if(phase == StateMachine.StateMachinePhase.INIT)
				{
					_fLastScrollbarPosition = GetMostMiddleControl().transform.position.x - winFrame.transform.position.x;
				}

				if (phase == StateMachine.StateMachinePhase.PROGRESS)
				{
					if ( gameObject.GetComponent<ScrollRect>().velocity.x > 0f )
					{
						gameObject.GetComponent<ScrollRect>().velocity = new Vector2(lotterySlowingDownSpeed, 0f);
					}
					else
					{
						gameObject.GetComponent<ScrollRect>().velocity = new Vector2(-lotterySlowingDownSpeed, 0f);
					}

					float newPosition = GetMostMiddleControl().transform.position.x - winFrame.transform.position.x;

					// A sign flip in the middle card's offset from the frame means a card crossed
					// the frame. The gap under 200 rules out the nearest card simply switching to
					// its neighbour, which also flips the sign but jumps far.
					if ( _fLastScrollbarPosition * newPosition < 0f &&  Mathf.Abs(_fLastScrollbarPosition - newPosition) < 200f )
					{
						SetState(LotteryState.SLOWING_DOWN);
					}
					else
					{
						_fLastScrollbarPosition = newPosition;
					}
				}
				break;


			case LotteryState.SLOWING_DOWN:

                if (phase == StateMachine.StateMachinePhase.INIT)
                {

                    _fContentPositionAtSlowingDownSpeed = scrollbarContent.transform.position.x;
                    _fLotteryTime = 0;

					_fStartVelocity = gameObject.GetComponent<ScrollRect>().velocity.x;

					int currentWinIndex = GetLotteryItemIndex(GetMostMiddleControl());

					// The prize card is the middle card shifted lotteryWinItemOffset places
					// against the sign of the velocity, wrapped into 0..6. Adding CONTROLS_COUNT
					// keeps the sum from going negative before the modulo. Example: middle index 2
					// and sign +1 gives (2 - 5 + 7) % 7 = 4.
					_iWinItemIndex = (currentWinIndex + (-lotteryWinItemOffset) * (int)MathUtils.GetSignOfValue(_fStartVelocity) + CONTROLS_COUNT) % CONTROLS_COUNT;

					_fSlowdownDistance = _fHorizontalSpacing * lotteryWinItemOffset;
					_fDistanceToStop = _fSlowdownDistance;

					_fLastScrollbarPosition = scrollbarContent.transform.localPosition.x;
                }
				if (phase == StateMachine.StateMachinePhase.PROGRESS)
					{

						
						// Subtracts the distance the content moved since last frame from the
						// distance still to travel.
						_fDistanceToStop -= Mathf.Abs( Mathf.Abs(_fLastScrollbarPosition) - Mathf.Abs(scrollbarContent.transform.localPosition.x));
						_fLastScrollbarPosition =  scrollbarContent.transform.localPosition.x;



						// Speed is the start speed times the fraction of distance left plus 0.05,
						// clamped to 0..1. Example: half left gives 0.55. From 2000 the speed
						// first drops to 100, which triggers the snap, when the factor reaches
						// 0.05, that is when the distance is used up.
						float time01 = Mathf.Clamp01(_fDistanceToStop /_fSlowdownDistance + 0.05f);

						gameObject.GetComponent<ScrollRect>().velocity = new Vector2(_fStartVelocity * time01, 0f);

					if (Mathf.Abs(gameObject.GetComponent<ScrollRect>().velocity.x) <= lotterySnapToItemSpeed)
						{
							SetState(LotteryState.SNAP_TO_ITEM);
						}

                }

                break;

            case LotteryState.SNAP_TO_ITEM:

				if (phase == StateMachine.StateMachinePhase.INIT)
				{

				}
				else if( phase == StateMachine.StateMachinePhase.PROGRESS)
				{
					float targetRelativePosFromFrame =  winFrame.transform.position.x - GetMostMiddleControl().transform.position.x;

					// Velocity is ten times the offset to the frame, so the reel eases in.
					// Snapping ends once the card is within 1 unit.
					gameObject.GetComponent<ScrollRect>().velocity = new Vector2(targetRelativePosFromFrame * 10f, 0f);

					if (Mathf.Abs(targetRelativePosFromFrame) < 1)
					{
						SetState(LotteryState.SHOW_WIN_ITEM);
					}
				}



                break;

            case LotteryState.SHOW_WIN_ITEM:
               
                if (stateDesc.phase == StateMachine.StateMachinePhase.INIT)
                {
					Singleton.SoundManagerValvatix.PlaySFX(SoundManagerValvatix.TypeOfSFX.SHINE);
					GetMostMiddleControl().GetComponent<LotteryItem>().ThisItemWin();
					// StopMovement zeroes the velocity so the reel stays on the prize card.
					gameObject.GetComponent<ScrollRect>().StopMovement();

                    blink.GetComponent<BlinkUI>().StartMoveing(false);

                    _fWinItemShowTime = 0;

                }
                if (phase == StateMachine.StateMachinePhase.PROGRESS)
                {
                    _fWinItemShowTime += Time.deltaTime;

                    if (_fWinItemShowTime > LOTTERY_WIN_ITEM_SHOW_TIME)
                    {
                        SetState(LotteryState.STOP_LOTTERY);
                    }
                }
                break;

            case LotteryState.STOP_LOTTERY:
                break;

            // Stops and disables scrolling and flags the cancel, so the drag end goes to IDLE,
            // whose INIT re-enables the ScrollRect.
            case LotteryState.SCORLL_ERROR_NOT_ENOUGH_MONEY:
                if (phase == StateMachine.StateMachinePhase.INIT)
                {
                    
                    gameObject.GetComponent<ScrollRect>().StopMovement();
					gameObject.GetComponent<ScrollRect>().enabled = false;
					_bCancelLottery = true;
                }    
            break;

            // Only halts the reel. The state stays until the next drag or SetIdleState.
            case LotteryState.SCORLL_ERROR_TO_SLOW:
                if (phase == StateMachine.StateMachinePhase.INIT)
                {
                    gameObject.GetComponent<ScrollRect>().StopMovement();
                }
                break;
        }
    }

    private void SetState(LotteryState newState)
    {
		_stateMachine.ChangeState((int)newState, true);
		OnLotteryStateEvent((LotteryState)_stateMachine.GetCurrentState());
	}

	/// <summary>
	/// Entering IDLE resets every card and re-enables scrolling through its INIT phase.
	/// </summary>
	public void SetIdleState()
	{
		SetState(LotteryState.IDLE);
	}

	/// <summary>
	/// From the spin's start until the won item is claimed and the reel is back to idle.
	/// </summary>
	private bool IsDrawRunning()
	{
		int state = _stateMachine.GetCurrentState();
		return state >= (int)LotteryState.START_LOTTERY && state <= (int)LotteryState.STOP_LOTTERY;
	}

	private void ResetLottery()
	{
		for (int i = 0; i < _lotteryControls.Length; ++i)
		{
			_lotteryControls[i].GetComponent<LotteryItem>().Reset();
		}

		// Clearing the flag lets the next drag be judged on speed again.
		_bCancelLottery = false;
	}

	/// <summary>
	/// Only the trailing edge is checked, and at most one card wraps per frame. Moving left, the
	/// leftmost card jumps seven spacings to the right once it is off canvas. At zero or rightward
	/// speed, the rightmost card wraps to the left instead.
	/// </summary>
	private void UpdateLotteryItemsPosition()
	{

		if (gameObject.GetComponent<ScrollRect>().velocity.x < 0f)
		{
			GameObject leftControl = GetMostLeftControl();
			
			if( !leftControl.GetComponent<RectTransform>().IsVisibleOnCanvas())
			{
				Usefull.MoveLocalPosition(leftControl, _fHorizontalSpacing * _lotteryControls.Length, 0f);
				SetNewItem(leftControl);
			}
			
		}
		else if (gameObject.GetComponent<ScrollRect>().velocity.x >= 0f)
		{
			
			GameObject rightControl = GetMostRightControl();

			if (!rightControl.GetComponent<RectTransform>().IsVisibleOnCanvas())
			{
				Usefull.MoveLocalPosition(rightControl, -_fHorizontalSpacing * _lotteryControls.Length, 0f);
				SetNewItem(rightControl);
			}
		}
	}

    private void SetNewItem(GameObject lotteryItemControl)
	{
		// Only while slowing down does a recycled card get the prize, and only if it is the card
		// chosen on entry. Every other card gets a random item differing from the previous one.
		if (_stateMachine.GetCurrentState() == (int)LotteryState.SLOWING_DOWN)
		{
			int newItemControlIndex = GetLotteryItemIndex(lotteryItemControl);


			if (newItemControlIndex == _iWinItemIndex )
			{
				lotteryItemControl.GetComponent<LotteryItem>().SetWinLotteryItemItem();
				return;
			}
		}

		_sPreviousItemName = lotteryItemControl.GetComponent<LotteryItem>().SetRandomItem( _sPreviousItemName);
	}

	private int GetLotteryItemIndex(GameObject lotteryItemControl)
	{
		// Stays -1 when the object is not one of the reel cards.
		int controlIndex = -1;

		for (int i = 0; i < _lotteryControls.Length; ++i)
		{
			if (lotteryItemControl == _lotteryControls[i])
			{
				controlIndex = i;
			}

		}

		return controlIndex;
	}

	private GameObject GetMostLeftControl()
	{

		GameObject mostLeftControl = _lotteryControls[0];

		for (int i = 1; i < _lotteryControls.Length; ++i)
		{
			if (_lotteryControls[i].transform.position.x < mostLeftControl.transform.position.x)
			{
				mostLeftControl = _lotteryControls[i];
			}
		}

		return mostLeftControl;
	}

	private GameObject GetMostRightControl()
	{
		GameObject mostRightControl = _lotteryControls[0];

		for (int i = 1; i < _lotteryControls.Length; ++i)
		{
			if (_lotteryControls[i].transform.position.x > mostRightControl.transform.position.x)
			{
				mostRightControl = _lotteryControls[i];
			}
		}

		return mostRightControl;
	}

	/// <summary>
	/// Picks the card with the smallest world-space X distance to the win frame. On a tie the lower
	/// index wins.
	/// </summary>
	private GameObject GetMostMiddleControl()
	{
		GameObject mostMiddleControl = _lotteryControls[0];

		for (int i = 1; i < _lotteryControls.Length; ++i)
		{
			if (Mathf.Abs(winFrame.transform.position.x - _lotteryControls[i].transform.position.x) < Mathf.Abs((winFrame.transform.position.x - mostMiddleControl.transform.position.x)) )
			{
				mostMiddleControl = _lotteryControls[i];
			}
		}

		return mostMiddleControl;
	}

	/// <summary>
	/// Funds are checked at drag start. Refusal cancels the spin before any movement counts.
	/// A drag while a draw runs (spin, snap, win shown) is ignored, so it neither ends nor pays again.
	/// </summary>
	public void OnBeginDrag(PointerEventData data)
	{
		if (IsDrawRunning())
		{
			return;
		}
		if (Singleton.ShopManager.CanIStartLottery() == false)
		{
			SetState(LotteryState.SCORLL_ERROR_NOT_ENOUGH_MONEY);			
		}
		else
		{
			SetState(LotteryState.LOTTERY_START_DRAG);
		}
	}

	public void OnDrag(PointerEventData data)
	{
	}


	/// <summary>
	/// A cancelled drag returns to IDLE. A release under 2000 becomes the too-slow error. Otherwise
	/// the speed is clamped and the spin starts. Example: a release at 14000 is set to 10000.
	/// </summary>
	public void OnEndDrag(PointerEventData data)
	{
		if (IsDrawRunning())
		{
			return;
		}
		if (_bCancelLottery)
		{
			SetState(LotteryState.IDLE);
		}
		else if ( Mathf.Abs(gameObject.GetComponent<ScrollRect>().velocity.x) < lotteryMinSpeed)
		{
            SetState(LotteryState.SCORLL_ERROR_TO_SLOW);
        }
		else
		{

			if( gameObject.GetComponent<ScrollRect>().velocity.x > lotteryMaxSpeed)
			{
				gameObject.GetComponent<ScrollRect>().velocity = new Vector2(lotteryMaxSpeed, 0f);
			}
			else if (gameObject.GetComponent<ScrollRect>().velocity.x < -lotteryMaxSpeed)
			{
				gameObject.GetComponent<ScrollRect>().velocity = new Vector2(-lotteryMaxSpeed, 0f);
			}

			SetState(LotteryState.START_LOTTERY);
		}
	}
}
