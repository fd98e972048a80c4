/*
 * Shifts this object against camera movement to give a parallax layer. Tracking begins only once a
 * scene-load notification reports the END phase, which supplies the main camera. Each frame, the
 * camera's movement since the last frame becomes a smoothed offset.
 */
using UnityEngine;

public class ParallaxObject : MonoBehaviour
{
	private Camera _camera = null;
	public float influenceX = 1;
	public float influenceY = 1;
	private float _fParallaxScale = 0.8f;
	private float _fParallaxReductionFactor = 2.0f;
	private float _fParallaxSmoothing = 3.0f;
	private Vector3 _v3LastCamPos;
	private bool _bCameraInited = false;

	// Use this for initialization
	void Start () 
	{
		Singleton.ScenesManager.OnSceneLoad += OnSceneLoad;
	}

	void OnDestroy()
	{
		if (Singleton.IsValid)
		{
			// Unsubscribes only while the singleton still exists, since it may already be gone
			// during shutdown.
			Singleton.ScenesManager.OnSceneLoad -= OnSceneLoad;
		}
	}

	void OnSceneLoad(ScenesManager.ESceneType sceneType,ScenesManager.LevelStatePhase phase)
	{
		if (phase == ScenesManager.LevelStatePhase.END)
		{
			_camera = Camera.main;
			_v3LastCamPos = _camera.transform.position;
			_bCameraInited = true;
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (!_bCameraInited)
		{
			return;
		}

		float fDistX = (_v3LastCamPos.x - _camera.transform.position.x)*_fParallaxScale;
		float fDistY = (_v3LastCamPos.y - _camera.transform.position.y)*_fParallaxScale;
		
		// Example: the camera moves +1 on x and influenceX is 1. Then fDistX is -0.8, and the
		// target is 0.8 × 3 = 2.4 units to the right of the object.
		float fNewPosX = transform.position.x + fDistX * (_fParallaxReductionFactor + 1) * influenceX * -1;
		float fNewPosY = transform.position.y + fDistY * (_fParallaxReductionFactor + 1) * influenceY * -1;
		
		Vector3 v3NewPos = new Vector3(fNewPosX,fNewPosY,transform.position.z);
		// With smoothing 3 and a 0.016 s frame, the object moves about 4.8% of the way toward that
		// target per frame.
		transform.position = Vector3.Lerp(transform.position, v3NewPos,_fParallaxSmoothing * Time.deltaTime);
		
		_v3LastCamPos = _camera.transform.position;
	}
}
