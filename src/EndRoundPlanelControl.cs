/*
 * Slides an end-of-round label in from the left or right screen edge and a button up from below.
 * Each slide starts after its own delay and follows slideCurve over slideTime, on unscaled time.
 * The resting positions are captured whenever the root canvas's DeviceScaller refreshes.
 * ShowEndRoundPanel places both widgets off-screen, records their starts and resets the timer.
 * Update then lerps them toward the captured positions, which stay at zero until a refresh has
 * happened.
 */
using UnityEngine;
using UnityEngine.UI;

public class EndRoundPlanelControl : MonoBehaviour 
{
	public Text EndRoundInfoLabel;
	public GameObject EveryplayButton;

	public float slideTime = 0.25f;
	public float slideInfoDelay;
	public float slideEveryplayDelay = 0.2f;
	public AnimationCurve slideCurve;

    /// <summary>
    /// Start positions are set by ShowEndRoundPanel, and destinations by the scaler refresh.
    /// </summary>
    private Vector3 _v3StartEndRoundInfoPos = Vector3.zero;
    private Vector3 _v3DestEndRoundInfoPos = Vector3.zero;
    private Vector3 _v3StartEveryplayButtonPos = Vector3.zero;
    private Vector3 _v3DestEveryplayButtonPos = Vector3.zero;

	/// <summary>
	/// The timer advances every frame, even when no slide is running.
	/// </summary>
	private float _fTimeCounter;
	
	private bool _bShowEndRoundInfoPos;
	private bool _bShowEveryplayButton;

	private DeviceScaller _rootCanvasDeviceScaller;
		
	
	private void Start()
	{
		Canvas rootCanvas = gameObject.transform.root.GetComponent<Canvas>();
		
		if ( rootCanvas != null )
		{
			_rootCanvasDeviceScaller = rootCanvas.GetComponent<DeviceScaller>();
			
			if ( _rootCanvasDeviceScaller != null )
			{
				// The handler is only attached when the root object holds both a Canvas and a
				// DeviceScaller; otherwise the destinations stay at zero.
				_rootCanvasDeviceScaller.OnDeviceScallerRefresh += OnRootDeviceScallerRefresh;
			}
		}
	}

	private void OnDestroy()
	{
		if ( _rootCanvasDeviceScaller != null )
		{
			_rootCanvasDeviceScaller.OnDeviceScallerRefresh -= OnRootDeviceScallerRefresh;
		}	
	}
	
	/// <summary>
	/// Records the current positions as the resting spots, so a refresh during a slide would store
	/// a partly moved position.
	/// </summary>
	private void OnRootDeviceScallerRefresh()
	{
        _v3DestEndRoundInfoPos = EndRoundInfoLabel.transform.position;
        _v3DestEveryplayButtonPos = EveryplayButton.transform.position;
	}

	public void ShowEndRoundPanel( int ScoredPlayerID,  string sText , Color ScoreColor , Color ScoreShadowColor )
	{
		EndRoundInfoLabel.color = ScoreColor;
        EndRoundInfoLabel.GetComponent<Shadow>().effectColor = ScoreShadowColor;

		EndRoundInfoLabel.text = sText;

        // The width-to-height ratio widens the reference size so the start lies past the screen
        // edge: 1920x1080 gives about 1.78.
        float scalerRatio = (float)Screen.width / (float)Screen.height;

		// Player 0 slides in from the left and any other id from the right. The start sits half
		// the label width plus 10 beyond the edge, so a 200-wide label starts 110 further out.
		if ( ScoredPlayerID == 0 )
		{
            EndRoundInfoLabel.transform.position = new Vector3(-GuiManager.REFER_SCREEN_SIZE * scalerRatio - (EndRoundInfoLabel.GetComponent<RectTransform>().sizeDelta.x / 2.0f + 10),
                                                                _v3DestEndRoundInfoPos.y);
		}
		else
		{
            EndRoundInfoLabel.transform.position = new Vector3(GuiManager.REFER_SCREEN_SIZE * scalerRatio + (EndRoundInfoLabel.GetComponent<RectTransform>().sizeDelta.x / 2.0f + 10),
                                                                _v3DestEndRoundInfoPos.y);
		}

		_v3StartEndRoundInfoPos = EndRoundInfoLabel.transform.position;

		// The button keeps its resting x and starts below the screen by half its height plus 10.
		EveryplayButton.transform.position = new Vector3(_v3DestEveryplayButtonPos.x,
														  -GuiManager.REFER_SCREEN_SIZE - (EveryplayButton.GetComponent<RectTransform>().sizeDelta.y / 2.0f + 10));
		_v3StartEveryplayButtonPos = EveryplayButton.transform.position;

		// Resetting the timer restarts both delays together.
		_fTimeCounter = 0.0f;

		_bShowEndRoundInfoPos = true;

		_bShowEveryplayButton = true;
	}
	
	public void Update()
	{
		_fTimeCounter += Singleton.TimeMachine.deltaTimeReal;

		if ( _bShowEndRoundInfoPos == true && _fTimeCounter >= slideInfoDelay )
		{
			//计算物体的时间
			float moveTime = _fTimeCounter - slideInfoDelay;
            float scaleValue = 1;
			// Progress is normalised to slideTime: with slideTime 0.25 and moveTime 0.1, the curve
			// is evaluated at 0.4, and from 0.25 onward at 1.
			if ( moveTime < slideTime )
			{
                scaleValue = moveTime / slideTime;
			}
			float scaleRatio = slideCurve.Evaluate( scaleValue );
			
			EndRoundInfoLabel.transform.position = Vector3.Lerp( _v3StartEndRoundInfoPos , _v3DestEndRoundInfoPos , scaleRatio );
		
			// Updates stop one second after the delay rather than at slideTime, holding the
			// curve's value at 1 in between.
			if ( moveTime >= 1.0f )
			{
				_bShowEndRoundInfoPos = false;
			}
		}
		
		// The button has its own delay (default 0.2), so it can lag behind the label.
		if ( _bShowEveryplayButton == true && _fTimeCounter >= slideEveryplayDelay )
		{
			//计算物体的时间
			float moveTime = _fTimeCounter - slideEveryplayDelay;
            float scaleValue = 1;
			if ( moveTime < slideTime )
			{
                scaleValue = moveTime / slideTime;
			}
			float scaleRatio = slideCurve.Evaluate( scaleValue );
			
			EveryplayButton.transform.position = Vector3.Lerp( _v3StartEveryplayButtonPos , _v3DestEveryplayButtonPos , scaleRatio );
		
			if ( moveTime >= 1.0f )
			{
				_bShowEveryplayButton = false;
			}
		}
	}
}
