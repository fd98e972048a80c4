/*
 * Drives a 2D orthographic camera each LateUpdate through a small state machine: the move and
 * target calls fill start and destination fields and pick a state, and MoveUpdate then eases
 * toward a point, snaps to one, or follows a Rigidbody2D. The zoom calls set a start and
 * destination size that ZoomUpdate eases over time, and Shake adds a random offset on top. Every
 * size change passes through SetNewCameraOrtoSize, which clamps to the min/max sizes, and each
 * frame ends by pushing the view back inside the world bounds. ResetCameraState needs Start to
 * have run first, because the bounds math and the move read the camera component.
 */
using System;
using UnityEngine;

public class BaseCamera : MonoBehaviour
{
	/// <summary>
	/// Raised by MoveUpdate on the frame a MoveTo tween reaches its end.
	/// </summary>
	public delegate void CameraMoveEndHandler();

	/// <summary>
	/// Invoked after every call to SetNewCameraOrtoSize, even when the clamped size did not change.
	/// </summary>
	public delegate void CameraOrthoChange();

	public enum ECameraCurve
	{
		CURVE_LINEAR,
		CURVE_SLOWDOWN,
		CURVE_ACCELERATE,
		CURVE_ACCELERATE_SLOWDOWN,
		CURVE_SHAKE
	}

	/// <summary>
	/// STOP_MOVE makes MoveUpdate do nothing, MOVE_TO eases along the move curve, SET_TARGET
	/// re-applies a fixed destination each frame, and FOLLOW tracks _TargetRigidBody with
	/// speed-based look-ahead and zoom.
	/// </summary>
	public enum ECameraState
	{
		CAMERA_STOP_MOVE,
		CAMERA_MOVE_TO,
		CAMERA_SET_TARGET,
		CAMERA_FOLLOW
	}

	/// <summary>
	/// Called each LateUpdate after move, zoom and shake but before the bounds clamp, so any
	/// position it sets is still kept inside the world bounds.
	/// </summary>
	public delegate void OverrideBaseCamera();

	/// <summary>
	/// Destination size used by ResetZoom; like any size, it is clamped when applied.
	/// </summary>
	private const float DEF_ORTHO_SIZE = 15.36f;

	/// <summary>
	/// Any requested zoom duration below this is applied at once inside the requesting call instead
	/// of over frames.
	/// </summary>
	private const float TIME_EPSILON = 0.001f;

	/// <summary>
	/// When true, LateUpdate and SetWorldBounds do nothing, so no tween, shake or clamp is applied
	/// and the bounds are never stored.
	/// </summary>
	public bool staticCamera;

	public AnimationCurve linearCurve;

	public AnimationCurve accelerateCurve;

	public AnimationCurve slowdownCurve;

	public AnimationCurve acceleratedSlowdownCurve;

	public AnimationCurve shakeCurve;

	public OverrideBaseCamera overrideBaseCamera;

	public CameraOrthoChange onCameraOrthoChange;

	private Camera _myCamera;

	private Rigidbody2D _TargetRigidBody;

	private ECameraState _cameraState;

	private float _fCurrentCameraOrtho;

	/// <summary>
	/// Normalized 0..1 progress shared by the move, zoom and shake updates; each one overwrites it
	/// before use, so it only holds whatever the last updater wrote.
	/// </summary>
	private float _fLinearProgres;

	private float _fMaxOrtho;

	private float _fMinOrtho;

	private Vector2 _minXY = Vector2.zero;

	private Vector2 _maxXY = Vector2.zero;

	private float _fShakeAmplitude;

	private bool _bShakeInProgress;

	private bool _bSetTargetInTime;

	private float _fOffsetMin;

	private float _fOffsetSpeedFactor;

	private float _fZoomSpeedFactor;

	private Vector3 _v3StartPosition = Vector3.zero;

	private Vector3 _v3DestPosition = Vector3.zero;

	private Vector3 _v3CurrentPosition = Vector3.zero;

	private float _fMoveToTime;

	private float _fMoveToCurrentTime;

	private AnimationCurve _currentMoveCurve;

	private float _fShakeTime;

	private float _fShakeCurrentTime;

	private AnimationCurve _currentShakeCurve;

	private float _fStartOrtographicSize;

	private float _fDestOrtho;

	private float _fZoomTime;

	/// <summary>
	/// Starting above any zoom duration keeps ZoomUpdate idle until a zoom request resets this to
	/// zero.
	/// </summary>
	private float _fZoomToCurrentTime = float.MaxValue;

	private AnimationCurve _currentZoomCurve;

	/// <summary>
	/// The empty default delegate lets MoveUpdate raise the event without a null check.
	/// </summary>
	public event CameraMoveEndHandler OnCameraMoveEnd = delegate
	{
	};

	private void Start()
	{
		// The camera on this object, whether or not it is tagged as the main camera.
		_myCamera = GetComponent<Camera>();
		// Seeds the zoom start size so it holds a real value before the first zoom request.
		_fStartOrtographicSize = _myCamera.orthographicSize;
	}

	/// <summary>
	/// Puts the camera back to an idle baseline for new limits and bounds. The zero-time MoveTo to
	/// the origin enters MOVE_TO; on the next MoveUpdate the elapsed time exceeds zero with no
	/// target, so the move finishes in one frame and OnCameraMoveEnd fires. The max size passed
	/// here may still be lowered by SetWorldBounds.
	/// </summary>
	public void ResetCameraState(float fMinOrtho, float fMaxOrtho, Vector2 minXY, Vector2 maxXY)
	{
		_fMinOrtho = fMinOrtho;
		_fMaxOrtho = fMaxOrtho;
		_TargetRigidBody = null;
		_fLinearProgres = 0f;
		_bSetTargetInTime = false;
		_fMoveToTime = 0f;
		_fZoomTime = 0f;
		_fShakeTime = 0f;
		_fMoveToCurrentTime = 0f;
		_fShakeCurrentTime = 0f;
		_fZoomToCurrentTime = float.MaxValue;
		_bShakeInProgress = false;
		_cameraState = ECameraState.CAMERA_STOP_MOVE;
		MoveTo(Vector3.zero, ECameraCurve.CURVE_LINEAR, 0f);
		SetWorldBounds(minXY, maxXY);
	}

	private void SetWorldBounds(Vector2 minXY, Vector2 maxXY)
	{
		if (!staticCamera)
		{
			_minXY = minXY;
			_maxXY = maxXY;
			// Largest size whose view fits the bounds on each axis. Example: bounds x -40..40, y
			// -20..20, aspect 16/9: height gives 20, width gives 80/(2*1.78)=22.5, so 20 wins; a
			// max of 25 is cut to 20, and a min of 22 would then be raised... lowered to 20.
			float heightOrtho = Mathf.Abs(_minXY.y - _maxXY.y) / 2f;
			float widthOrtho = Mathf.Abs(_minXY.x - _maxXY.x) / (_myCamera.aspect * 2f);
			float boundsOrtho = Mathf.Min(heightOrtho, widthOrtho);
			if (_fMaxOrtho > boundsOrtho)
			{
				Debug.LogWarning("World Bounds crops max ortho size to " + boundsOrtho);
			}
			_fMaxOrtho = Mathf.Min(_fMaxOrtho, boundsOrtho);
			if (_fMaxOrtho < _fMinOrtho)
			{
				Debug.LogWarning("Wrong Camera Operator Params: Max Zoom value calculated from world bounds is lower than Zoom Min [" + _fMaxOrtho + "].\nFixing by setting Zoom Min value to calculated Zoom Max");
				_fMinOrtho = _fMaxOrtho;
			}
			// Copies the final limits to a BaseCameraOperator on the same object, when one exists,
			// so both components use the same range.
			if (GetComponent<BaseCameraOperator>() != null)
			{
				GetComponent<BaseCameraOperator>().zoomMin = _fMinOrtho;
				GetComponent<BaseCameraOperator>().zoomMax = _fMaxOrtho;
			}
			// Re-applies the current size so it is clamped to the new range and listeners are
			// notified.
			SetNewCameraOrtoSize(GetCurrentOrthoSize());
		}
	}

	/// <summary>
	/// Order matters: move sets the position, zoom sets the size, shake offsets the position, the
	/// override runs, and the clamp then uses the final size and position for the visible area.
	/// </summary>
	private void LateUpdate()
	{
		if (!staticCamera)
		{
			MoveUpdate();
			ZoomUpdate();
			ShakeUpdate();
			if (overrideBaseCamera != null)
			{
				overrideBaseCamera();
			}
			ClampCameraPositionToWorldSize();
		}
	}

	/// <summary>
	/// Unknown values fall back to the linear curve.
	/// </summary>
	public AnimationCurve GetCurve(ECameraCurve curve)
	{
		switch (curve)
		{
		case ECameraCurve.CURVE_LINEAR:
			return linearCurve;
		case ECameraCurve.CURVE_ACCELERATE:
			return accelerateCurve;
		case ECameraCurve.CURVE_SLOWDOWN:
			return slowdownCurve;
		case ECameraCurve.CURVE_ACCELERATE_SLOWDOWN:
			return acceleratedSlowdownCurve;
		case ECameraCurve.CURVE_SHAKE:
			return shakeCurve;
		default:
			return linearCurve;
		}
	}

	/// <summary>
	/// Finds the visible world rectangle from the screen corners and slides the camera so the view
	/// edge sits on the bound. Only one side per axis is corrected, with the min side checked
	/// first. Example: min x 0, half width 10, left edge at -3 gives camera x 10. The top edge is
	/// not corrected while in FOLLOW.
	/// </summary>
	private void ClampCameraPositionToWorldSize()
	{
		Vector3 screenMin = new Vector3(0f, 0f, 0f);
		Vector3 screenMax = new Vector3(Screen.width, Screen.height, 0f);
		Vector3 worldMin = _myCamera.ScreenToWorldPoint(screenMin);
		Vector3 worldMax = _myCamera.ScreenToWorldPoint(screenMax);
		float halfWidth = (worldMax.x - worldMin.x) / 2f;
		float halfHeight = (worldMax.y - worldMin.y) / 2f;
		if (worldMin.x < _minXY.x)
		{
			_myCamera.transform.position = new Vector3(_minXY.x + halfWidth, _myCamera.transform.position.y, _myCamera.transform.position.z);
		}
		else if (worldMax.x > _maxXY.x)
		{
			_myCamera.transform.position = new Vector3(_maxXY.x - halfWidth, _myCamera.transform.position.y, _myCamera.transform.position.z);
		}
		if (worldMin.y < _minXY.y)
		{
			_myCamera.transform.position = new Vector3(_myCamera.transform.position.x, _minXY.y + halfHeight, _myCamera.transform.position.z);
		}
		else if (worldMax.y > _maxXY.y && _cameraState != ECameraState.CAMERA_FOLLOW)
		{
			_myCamera.transform.position = new Vector3(_myCamera.transform.position.x, _maxXY.y - halfHeight, _myCamera.transform.position.z);
		}
	}

	/// <summary>
	/// The size is stored first and then clamped to the min/max range.
	/// </summary>
	public void SetNewCameraOrtoSize(float newCameraOrtographicSize)
	{
		_myCamera.orthographicSize = newCameraOrtographicSize;
		_myCamera.orthographicSize = Mathf.Clamp(_myCamera.orthographicSize, _fMinOrtho, _fMaxOrtho);
		if (onCameraOrthoChange != null)
		{
			onCameraOrthoChange();
		}
	}

	public float GetCurrentOrthoSize()
	{
		return _myCamera.orthographicSize;
	}

	public float GetMaxOrthoSize()
	{
		return _fMaxOrtho;
	}

	public float GetMinOrthoSize()
	{
		return _fMinOrtho;
	}

	public float GetAspectRatio()
	{
		return _myCamera.aspect;
	}

	public float GetPixelWidth()
	{
		return _myCamera.pixelWidth;
	}

	public float GetPixelHeight()
	{
		return _myCamera.pixelHeight;
	}

	/// <summary>
	/// Virtual width scales the fixed virtual height by the aspect ratio.
	/// </summary>
	public float GetVirtualWidth()
	{
		return GuiManager.REFER_SCREEN_SIZE * _myCamera.aspect;
	}

	public float GetVirtualHeight()
	{
		return GuiManager.REFER_SCREEN_SIZE;
	}

	public Vector2 ScreenToWorldPosition(Vector2 v2ScreenPosition)
	{
		return _myCamera.ScreenToWorldPoint(v2ScreenPosition);
	}

	public Vector2 WorldToScreenPosition(Vector2 v2WorldPosition)
	{
		return _myCamera.WorldToScreenPoint(v2WorldPosition);
	}

	/// <summary>
	/// Converts pixels to virtual units, then moves the origin to the screen centre. Example on
	/// 1920x1080: the centre pixel (960,540) maps to half the virtual width and height, and the
	/// subtraction leaves (0,0).
	/// </summary>
	public Vector2 WorldToVirtualScreenPosition(Vector2 v2WorldPosition)
	{
		Vector2 screenPosition = _myCamera.WorldToScreenPoint(v2WorldPosition);
		Vector2 result = default(Vector2);
		result.x = GuiManager.REFER_SCREEN_SIZE * _myCamera.aspect * screenPosition.x / _myCamera.pixelWidth;
		result.y = GuiManager.REFER_SCREEN_SIZE * screenPosition.y / _myCamera.pixelHeight;
		result -= new Vector2(GetVirtualWidth() / 2f, GetVirtualHeight() / 2f);
		return result;
	}

	public int GetCullingMask()
	{
		return _myCamera.cullingMask;
	}

	public Vector2 GetLeftAndRightWorldBounds()
	{
		return new Vector2(_minXY.x, _maxXY.x);
	}

	/// <summary>
	/// Advances the active move mode once per frame; called from LateUpdate before zoom and shake.
	/// </summary>
	private void MoveUpdate()
	{
		if (_cameraState == ECameraState.CAMERA_STOP_MOVE)
		{
			return;
		}
		switch (_cameraState)
		{
		case ECameraState.CAMERA_MOVE_TO:
			_fMoveToCurrentTime += Time.deltaTime;
			_fLinearProgres = 0f;
			// A move ends only when its time has passed and no rigidbody target is set; with a
			// target, progress keeps growing past 1 and the state stays MOVE_TO.
			if (_fMoveToCurrentTime > _fMoveToTime && _TargetRigidBody == null)
			{
				_fLinearProgres = 1f;
				_cameraState = ECameraState.CAMERA_STOP_MOVE;
			}
			else
			{
				_fLinearProgres = _fMoveToCurrentTime / _fMoveToTime;
			}
			// While easing, a target that starts moving sideways switches the camera back to timed
			// FOLLOW with the stored factors.
			if (_TargetRigidBody && _TargetRigidBody.velocity.x != 0f)
			{
				SetTarget(_TargetRigidBody, _fZoomSpeedFactor, _fOffsetMin, _fOffsetSpeedFactor, ECameraCurve.CURVE_ACCELERATE_SLOWDOWN, _fMoveToTime);
			}
			float t = _currentMoveCurve.Evaluate(_fLinearProgres);
			_v3CurrentPosition = Vector3.Lerp(_v3StartPosition, _v3DestPosition, t);
			_myCamera.transform.position = new Vector3(_v3CurrentPosition.x, _v3CurrentPosition.y, _myCamera.transform.position.z);
			// The event fires after the final position is written, and only on the frame the state
			// became STOP_MOVE.
			if (_cameraState == ECameraState.CAMERA_STOP_MOVE)
			{
				this.OnCameraMoveEnd();
			}
			break;
		// Uses the position captured when SetTarget(GameObject) was called, not the object's live
		// position.
		case ECameraState.CAMERA_SET_TARGET:
			_myCamera.transform.position = new Vector3(_v3DestPosition.x, _v3DestPosition.y, _myCamera.transform.position.z);
			break;
		case ECameraState.CAMERA_FOLLOW:
		{
			// Progress counts from the timed SetTarget call that reset the timer.
			_fMoveToCurrentTime += Time.deltaTime;
			_fLinearProgres = _fMoveToCurrentTime / _fMoveToTime;
			float curveValue = _currentMoveCurve.Evaluate(_fLinearProgres);
			if (_TargetRigidBody != null)
			{
				if (_TargetRigidBody.velocity.x != 0f)
				{
					float speed = Mathf.Abs(_TargetRigidBody.velocity.x);
					// Look-ahead in the direction of travel. Example: factor 0.5, velocity x -4
					// puts the camera 2 units left of the target.
					_v3CurrentPosition.x = _TargetRigidBody.position.x + _fOffsetSpeedFactor * speed * Mathf.Sign(_TargetRigidBody.velocity.x);
					_v3CurrentPosition.y = _TargetRigidBody.position.y;
					_v3CurrentPosition.z = _myCamera.transform.position.z;
					// Size grows with speed, then is limited to 7..15. Example: min 7, zoom factor
					// 0.5, speed 4 gives 9.
					float targetOrtho = Mathf.Clamp(_fMinOrtho + _fZoomSpeedFactor * speed, 7f, 15f);
					// Timed follow re-reads the start from the camera each frame, so it eases from
					// wherever the camera now is toward the look-ahead by the curve value.
					if (_bSetTargetInTime)
					{
						_fCurrentCameraOrtho = _myCamera.orthographicSize;
						_v3StartPosition.x = _myCamera.transform.position.x;
						_v3StartPosition.y = _myCamera.transform.position.y;
						// When the speed look-ahead falls below the minimum offset, or the speed
						// size is not above min, the camera sits at the fixed minimum offset
						// without x easing.
						if (speed * _fOffsetSpeedFactor > _fOffsetMin && targetOrtho > _fMinOrtho)
						{
							_v3CurrentPosition.x = _v3StartPosition.x + (_v3CurrentPosition.x - _v3StartPosition.x) * curveValue;
							_fCurrentCameraOrtho = Mathf.Lerp(_fCurrentCameraOrtho, targetOrtho, curveValue);
						}
						else
						{
							_v3CurrentPosition.x = _TargetRigidBody.position.x + _fOffsetMin * Mathf.Sign(_TargetRigidBody.velocity.x);
							targetOrtho = _fMinOrtho;
						}
						_v3CurrentPosition.y = _v3StartPosition.y + (_TargetRigidBody.transform.position.y - _v3StartPosition.y) * curveValue;
						SetNewCameraOrtoSize(_fCurrentCameraOrtho);
					}
					else
					{
						// Untimed follow applies the speed size directly each frame.
						SetNewCameraOrtoSize(targetOrtho);
					}
					_myCamera.transform.position = _v3CurrentPosition;
				}
				else
				{
					// Target stopped sideways: ease toward it plus the minimum offset in MOVE_TO;
					// the target stays set, so the MOVE_TO branch returns to follow once it moves
					// again.
					MoveToInternal(new Vector3(_TargetRigidBody.transform.position.x + _fOffsetMin, _TargetRigidBody.transform.position.y, _myCamera.transform.position.y), ECameraCurve.CURVE_ACCELERATE_SLOWDOWN, _fMoveToTime);
					// Zoom checks the follow state; MoveToInternal has just set it to
					// CAMERA_MOVE_TO, so this zoom is accepted. Zoom multiplies the present size, so the
					// ratio is taken from it and the zoom ends at min ortho.
					Zoom(_fMinOrtho / _myCamera.orthographicSize, ECameraCurve.CURVE_ACCELERATE_SLOWDOWN, _fMoveToTime);
				}
			}
			else
			{
				// With no target, ease back to the stored start position.
				MoveToInternal(new Vector3(_v3StartPosition.x, _v3StartPosition.y, _myCamera.transform.position.z), ECameraCurve.CURVE_ACCELERATE_SLOWDOWN, _fMoveToTime);
			}
			break;
		}
		}
	}

	/// <summary>
	/// Both MoveTo overloads clear the target so the move ends at its duration.
	/// </summary>
	public void MoveTo(GameObject obj, ECameraCurve curveType, float t)
	{
		_TargetRigidBody = null;
		MoveToInternal(obj.transform.position, curveType, t);
	}

	public void MoveTo(Vector3 v3DestPoint, ECameraCurve curveType, float t)
	{
		_TargetRigidBody = null;
		MoveToInternal(v3DestPoint, curveType, t);
	}

	/// <summary>
	/// Destination is relative to the current position; a zero time finishes on the next frame.
	/// </summary>
	public void Move(Vector2 v2MoveVector, ECameraCurve curveType, float t = 0f)
	{
		_TargetRigidBody = null;
		Vector2 v2MoveToPoint = _myCamera.transform.position.ToVector2() + v2MoveVector;
		MoveToInternal(v2MoveToPoint, curveType, t);
	}

	/// <summary>
	/// Enters MOVE_TO with zero duration at the current position, so with no target the next frame
	/// ends it and fires OnCameraMoveEnd.
	/// </summary>
	public void StopMoveTo()
	{
		_v3StartPosition = _myCamera.transform.position;
		_v3DestPosition = _v3StartPosition;
		_v3CurrentPosition = _v3StartPosition;
		_fMoveToTime = 0f;
		_fMoveToCurrentTime = 0f;
		_currentMoveCurve = GetCurve(ECameraCurve.CURVE_LINEAR);
		_cameraState = ECameraState.CAMERA_MOVE_TO;
	}

	/// <summary>
	/// Keeps the camera's z and leaves _TargetRigidBody unchanged; callers decide whether to clear
	/// it.
	/// </summary>
	private void MoveToInternal(Vector3 v3DestPoint, ECameraCurve curveType, float t)
	{
		_v3StartPosition = _myCamera.transform.position;
		_v3DestPosition = new Vector3(v3DestPoint.x, v3DestPoint.y, _myCamera.transform.position.z);
		_v3CurrentPosition = _v3StartPosition;
		_fMoveToTime = t;
		_fMoveToCurrentTime = 0f;
		_currentMoveCurve = GetCurve(curveType);
		_cameraState = ECameraState.CAMERA_MOVE_TO;
	}

	/// <summary>
	/// The object's position is read once here; later object movement is not tracked.
	/// </summary>
	public void SetTarget(GameObject obj)
	{
		_v3DestPosition = new Vector3(obj.transform.position.x, obj.transform.position.y, _myCamera.transform.position.z);
		_cameraState = ECameraState.CAMERA_SET_TARGET;
	}

	public void SetTarget(GameObject obj, ECameraCurve curveType, float t)
	{
		MoveTo(obj, curveType, t);
	}

	/// <summary>
	/// The offset is applied on x only.
	/// </summary>
	public void SetTarget(GameObject obj, float offset, ECameraCurve curveType, float t)
	{
		_v3StartPosition = _myCamera.transform.position;
		_v3DestPosition = new Vector3(obj.transform.position.x + offset, obj.transform.position.y, _myCamera.transform.position.z);
		MoveTo(_v3DestPosition, curveType, t);
	}

	/// <summary>
	/// Timed follow: sets FOLLOW through the untimed overload, then stores curve and duration for
	/// the easing branch. Only ResetCameraState clears the timed flag, so a later untimed SetTarget
	/// still eases.
	/// </summary>
	public void SetTarget(Rigidbody2D rb, float zoomSpeedFactor, float offsetMin, float offsetSpeedFactor, ECameraCurve curveType, float t)
	{
		SetTarget(rb, zoomSpeedFactor, offsetMin, offsetSpeedFactor);
		_fCurrentCameraOrtho = _myCamera.orthographicSize;
		_currentMoveCurve = GetCurve(curveType);
		_fMoveToTime = t;
		_bSetTargetInTime = true;
		_fMoveToCurrentTime = 0f;
	}

	/// <summary>
	/// Enters FOLLOW; while the target is set, Zoom, ZoomTo, ScrollZoom and ResetZoom are refused.
	/// </summary>
	public void SetTarget(Rigidbody2D rb, float zoomSpeedFactor, float offsetMin, float offsetSpeedFactor)
	{
		_v3StartPosition = _myCamera.transform.position;
		_v3DestPosition = new Vector3(rb.transform.position.x, rb.transform.position.y, _myCamera.transform.position.z);
		_TargetRigidBody = rb;
		_fOffsetMin = offsetMin;
		_fZoomSpeedFactor = zoomSpeedFactor;
		_fOffsetSpeedFactor = offsetSpeedFactor;
		_cameraState = ECameraState.CAMERA_FOLLOW;
	}

	/// <summary>
	/// Strength is the shake curve at progress times amplitude; the final frame uses progress 1.
	/// Two separate random points give the x and y offsets.
	/// </summary>
	public void ShakeUpdate()
	{
		if (_bShakeInProgress)
		{
			_fShakeCurrentTime += Time.deltaTime;
			if (_fShakeCurrentTime > _fShakeTime)
			{
				_fLinearProgres = 1f;
				_bShakeInProgress = false;
			}
			else
			{
				_fLinearProgres = _fShakeCurrentTime / _fShakeTime;
			}
			float shakeStrength = _currentShakeCurve.Evaluate(_fLinearProgres) * _fShakeAmplitude;
			_myCamera.transform.position += new Vector3(UnityEngine.Random.insideUnitCircle.x * shakeStrength, UnityEngine.Random.insideUnitCircle.y * shakeStrength, 0f);
		}
	}

	/// <summary>
	/// Replaces any shake already running.
	/// </summary>
	public void Shake(float amplitude, ECameraCurve curveType, float t)
	{
		_fShakeAmplitude = amplitude;
		_fShakeTime = t;
		_fShakeCurrentTime = 0f;
		_currentShakeCurve = GetCurve(curveType);
		_bShakeInProgress = true;
	}

	/// <summary>
	/// Runs while elapsed time has not passed the duration; the frame that passes it uses progress
	/// 1, so the curve's end value is applied before going idle.
	/// </summary>
	public void ZoomUpdate()
	{
		if (!(_fZoomToCurrentTime > _fZoomTime))
		{
			_fZoomToCurrentTime += Time.deltaTime;
			if (_fZoomToCurrentTime > _fZoomTime)
			{
				_fLinearProgres = 1f;
			}
			else
			{
				_fLinearProgres = _fZoomToCurrentTime / _fZoomTime;
			}
			float t = _currentZoomCurve.Evaluate(_fLinearProgres);
			_fCurrentCameraOrtho = Mathf.Lerp(_fStartOrtographicSize, _fDestOrtho, t);
			SetNewCameraOrtoSize(_fCurrentCameraOrtho);
		}
	}

	/// <summary>
	/// Marks the zoom finished and applies the destination size at once.
	/// </summary>
	private void SetZoomImidiate()
	{
		_fZoomToCurrentTime = float.MaxValue;
		_fLinearProgres = 1f;
		_fCurrentCameraOrtho = _fDestOrtho;
		SetNewCameraOrtoSize(_fDestOrtho);
	}

	/// <summary>
	/// Multiplicative: size 10 with zoomPerc 0.5 aims for 5, then clamps to min/max.
	/// </summary>
	public void Zoom(float zoomPerc, ECameraCurve curveType, float t = 0f)
	{
		if (_cameraState == ECameraState.CAMERA_FOLLOW && _TargetRigidBody != null)
		{
			DebugUtils.LogWarning("Can't Zoom camera while following rigid body target");
			return;
		}
		_fStartOrtographicSize = _myCamera.orthographicSize;
		_fDestOrtho = _fStartOrtographicSize * zoomPerc;
		_fDestOrtho = Mathf.Clamp(_fDestOrtho, _fMinOrtho, _fMaxOrtho);
		_fCurrentCameraOrtho = _fStartOrtographicSize;
		_fZoomTime = t;
		_fZoomToCurrentTime = 0f;
		_currentZoomCurve = GetCurve(curveType);
		if (_fZoomTime < TIME_EPSILON)
		{
			SetZoomImidiate();
		}
	}

	/// <summary>
	/// Absolute target size, clamped to min/max.
	/// </summary>
	public void ZoomTo(float TargetOrthosize, ECameraCurve curveType, float t)
	{
		if (_cameraState == ECameraState.CAMERA_FOLLOW && _TargetRigidBody != null)
		{
			DebugUtils.LogWarning("Can't Zoom camera while following rigid body target");
			return;
		}
		_fStartOrtographicSize = _myCamera.orthographicSize;
		_fDestOrtho = TargetOrthosize;
		_fDestOrtho = Mathf.Clamp(_fDestOrtho, _fMinOrtho, _fMaxOrtho);
		_fCurrentCameraOrtho = _fStartOrtographicSize;
		_fZoomTime = t;
		_fZoomToCurrentTime = 0f;
		_currentZoomCurve = GetCurve(curveType);
		if (_fZoomTime < TIME_EPSILON)
		{
			SetZoomImidiate();
		}
	}

	/// <summary>
	/// Additive: size 10 with -2 aims for 8, then clamps.
	/// </summary>
	public void ScrollZoom(float Orthosize, ECameraCurve curveType, float t)
	{
		if (_cameraState == ECameraState.CAMERA_FOLLOW && _TargetRigidBody != null)
		{
			DebugUtils.LogWarning("Can't Zoom camera while following rigid body target");
			return;
		}
		_fStartOrtographicSize = _myCamera.orthographicSize;
		_fDestOrtho = _fStartOrtographicSize + Orthosize;
		_fDestOrtho = Mathf.Clamp(_fDestOrtho, _fMinOrtho, _fMaxOrtho);
		_fCurrentCameraOrtho = _fStartOrtographicSize;
		_fZoomTime = t;
		_fZoomToCurrentTime = 0f;
		_currentZoomCurve = GetCurve(curveType);
		if (_fZoomTime < TIME_EPSILON)
		{
			SetZoomImidiate();
		}
	}

	/// <summary>
	/// The destination is not clamped here, but SetNewCameraOrtoSize clamps each applied size.
	/// </summary>
	public void ResetZoom(ECameraCurve curveType, float t)
	{
		if (_cameraState == ECameraState.CAMERA_FOLLOW && _TargetRigidBody != null)
		{
			DebugUtils.LogWarning("Can't Zoom camera while following rigid body target");
			return;
		}
		_fStartOrtographicSize = _myCamera.orthographicSize;
		_fDestOrtho = DEF_ORTHO_SIZE;
		_fCurrentCameraOrtho = _fStartOrtographicSize;
		_fZoomTime = t;
		_fZoomToCurrentTime = 0f;
		_currentZoomCurve = GetCurve(curveType);
		if (_fZoomTime < TIME_EPSILON)
		{
			SetZoomImidiate();
		}
	}

	/// <summary>
	/// These width/height/rect zooms skip the follow check. Size is half the width divided by
	/// aspect: width 32, aspect 16/9 gives 9.
	/// </summary>
	public void ZoomToWidth(float fRectWidth, ECameraCurve curveType, float t)
	{
		_fStartOrtographicSize = _myCamera.orthographicSize;
		_fCurrentCameraOrtho = _fStartOrtographicSize;
		_fDestOrtho = fRectWidth / GetAspectRatio() * 0.5f;
		_fDestOrtho = Mathf.Clamp(_fDestOrtho, _fMinOrtho, _fMaxOrtho);
		_fZoomTime = t;
		_fZoomToCurrentTime = 0f;
		_currentZoomCurve = GetCurve(curveType);
		if (_fZoomTime < TIME_EPSILON)
		{
			SetZoomImidiate();
		}
	}

	/// <summary>
	/// Orthographic size is half the visible height.
	/// </summary>
	public void ZoomToHeight(float fRectHeight, ECameraCurve curveType, float t)
	{
		_fStartOrtographicSize = _myCamera.orthographicSize;
		_fCurrentCameraOrtho = _fStartOrtographicSize;
		_fDestOrtho = fRectHeight * 0.5f;
		_fDestOrtho = Mathf.Clamp(_fDestOrtho, _fMinOrtho, _fMaxOrtho);
		_fZoomTime = t;
		_fZoomToCurrentTime = 0f;
		_currentZoomCurve = GetCurve(curveType);
		if (_fZoomTime < TIME_EPSILON)
		{
			SetZoomImidiate();
		}
	}

	/// <summary>
	/// Margins are percentages that enlarge the size, and the larger of the two sizes is kept so
	/// the whole rect fits. Example: rect 40x10, aspect 2, margins (20,0): width gives 10/0.8=12.5,
	/// height gives 5, so 12.5.
	/// </summary>
	public void ZoomToRect(Rect viewRect, Vector2 margins, ECameraCurve curveType, float t)
	{
		_fStartOrtographicSize = _myCamera.orthographicSize;
		_fCurrentCameraOrtho = _fStartOrtographicSize;
		float widthOrtho = viewRect.width / GetAspectRatio() * 0.5f / (1f - margins.x / 100f);
		float heightOrtho = viewRect.height * 0.5f / (1f - margins.y / 100f);
		_fDestOrtho = Mathf.Max(widthOrtho, heightOrtho);
		_fDestOrtho = Mathf.Clamp(_fDestOrtho, _fMinOrtho, _fMaxOrtho);
		_fZoomTime = t;
		_fZoomToCurrentTime = 0f;
		_currentZoomCurve = GetCurve(curveType);
		if (_fZoomTime < TIME_EPSILON)
		{
			SetZoomImidiate();
		}
	}

	/// <summary>
	/// A shrinking size (zoom in) uses zoomInTime; equal or larger uses zoomOutTime.
	/// </summary>
	public void ZoomToRect(Rect viewRect, Vector2 margins, ECameraCurve curveType, float zoomInTime, float zoomOutTime)
	{
		_fStartOrtographicSize = _myCamera.orthographicSize;
		_fCurrentCameraOrtho = _fStartOrtographicSize;
		float widthOrtho = viewRect.width / GetAspectRatio() * 0.5f / (1f - margins.x / 100f);
		float heightOrtho = viewRect.height * 0.5f / (1f - margins.y / 100f);
		_fDestOrtho = Mathf.Max(widthOrtho, heightOrtho);
		_fDestOrtho = Mathf.Clamp(_fDestOrtho, _fMinOrtho, _fMaxOrtho);
		float orthoDelta = _fDestOrtho - GetCurrentOrthoSize();
		if (orthoDelta < 0f)
		{
			_fZoomTime = zoomInTime;
		}
		else
		{
			_fZoomTime = zoomOutTime;
		}
		_fZoomToCurrentTime = 0f;
		_currentZoomCurve = GetCurve(curveType);
		if (_fZoomTime < TIME_EPSILON)
		{
			SetZoomImidiate();
		}
	}
}
