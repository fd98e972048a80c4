/*
 * Wobbles the object's z rotation on a sine wave around the rotation it had at Start. It has two
 * modes. ShakeOnce shakes for a fixed duration and raises OnShakedOnceComplete.
 * EnableShaking(true) repeats a cycle that rests until periodStart and shakes until periodEnd.
 * Whenever shaking stops, the start rotation is restored.
 */
using UnityEngine;

public class ShakeBehaviour : MonoBehaviour
{
    public float shakeSpeed = 1.0f;
    public float shakePower = 0.5f;

    public float periodStart = 2.0f;
    public float periodEnd = 2.0f;
    
    /// <summary>
    /// A positive value selects one-shot mode. The value -1 selects the repeating mode.
    /// </summary>
    float _fShakeDuration = -1;

    bool _bShake = false;
    float _fTimeCounter = 0;

	Vector3 startRotation;

    public delegate void BehaviourComplete();
	public event BehaviourComplete OnShakedOnceComplete = delegate { };

	// Use this for initialization
	void Start () 
    {
	    _bShake = false;
        _fTimeCounter = 0;
        startRotation = this.transform.localEulerAngles;
	}
	
	// Update is called once per frame
	void Update () 
    {
        if (_bShake)
        {
            _fTimeCounter += Time.deltaTime;
            if (_fShakeDuration > 0)
            {
                // shakePower is the peak angle in degrees, and shakeSpeed scales the sine's phase
                // per second.
                Vector3 v3Rotation = new Vector3(0, 0, Mathf.Sin(_fTimeCounter * shakeSpeed) * shakePower);
                gameObject.transform.localRotation = Quaternion.Euler(v3Rotation + startRotation);

                if (_fTimeCounter > _fShakeDuration)
                {
                    gameObject.transform.localRotation = Quaternion.Euler(startRotation);
                    _bShake = false;

					OnShakedOnceComplete();
                }
            }
            else if(_fTimeCounter > periodStart)
            {
                Vector3 v3Rotation = new Vector3(0, 0, Mathf.Sin(_fTimeCounter * shakeSpeed) * shakePower);
                gameObject.transform.localRotation = Quaternion.Euler(v3Rotation + startRotation);

                if (_fTimeCounter > periodEnd)
                {
                    _fTimeCounter = 0;
                    gameObject.transform.localRotation = Quaternion.Euler(startRotation);
                }
            }
        }

	}

	public void EnableShaking(bool bEnable)
    {
        if (bEnable)
        {
            _bShake = true;
            _fShakeDuration = -1;
        }
        else
        {

			gameObject.transform.localRotation = Quaternion.Euler(startRotation);

            _fTimeCounter = 0;

            _bShake = false;
        }
    }

    public void ShakeOnce(float fDuration)
    {

        // A duration of 0 or less falls into the repeating mode in Update, not a one-shot.
        _fShakeDuration = fDuration;
        _fTimeCounter = 0;
        _bShake = true;
    }
}
