/*
 * Moves an object leftward in local space with a sine bob once StartMove has set its parameters,
 * and destroys it when it passes a world-space x limit.
 */
using UnityEngine;

public class SingleLikeMovement : MonoBehaviour {

    private float _fSpeed;
    private float _fAmplitude;
    private float _fFrequency;
    private Vector3 _startPosition;

    private bool init = false;

    private float phase;
    private float _fStartTime = 0f;

    private float _fmaxHorizontalValueWorld;

    public void StartMove(float speed, float amplitude, float freq, float vertStrech, float maxX)
    {
        _startPosition = this.transform.localPosition;
        _fSpeed = speed;
        _fAmplitude = amplitude;
        _fFrequency = freq;

        // Range with integer arguments gives a whole-number phase from 0 to 4, so bobbing objects
        // start out of step.
        phase = Random.Range(0,5);

        Vector3 tmpVector = this.transform.localPosition;
        // Only x is randomised, to somewhere between 0 and vertStrech; the sine bob centres on the
        // y captured above.
        tmpVector.x = Random.Range(0, vertStrech);
        this.transform.localPosition = tmpVector;

        _fStartTime = 0f;
        _fmaxHorizontalValueWorld = maxX;

        init = true;
    }

    void FixedUpdate()
    {
        if(init)
        {
            // Inside FixedUpdate, Unity reports the fixed timestep as deltaTime, so motion
            // advances by a constant step per physics tick.
            _fStartTime += Time.deltaTime;

            Vector3 calculatedPosition = this.transform.localPosition;

            calculatedPosition.y = _startPosition.y + Mathf.Sin((_fStartTime * _fFrequency) + phase) * _fAmplitude;

            calculatedPosition.x -= _fSpeed * Time.deltaTime;

            this.transform.localPosition = calculatedPosition;

            // The limit is compared with world x while movement happens in local x, so maxX must
            // be given in world units.
            if (this.transform.position.x < _fmaxHorizontalValueWorld)
            {
                Destroy(gameObject);
            }
        }
    }
}
