/*
 * Grows a laser ray's height from MinYScale to MaxYScale over LerpTime seconds of game time. It
 * raises a hit event for each character collider that enters its trigger.
 */
using UnityEngine;


public class LaserRayControl : BaseProjectileControl
{

    private float _time = 0f;
    public float MinYScale = 0.1f;
    public float MaxYScale = 1f;
    public float LerpTime = 0.25f;
    private float newYScale = 1f;

    protected override void Start()
    {
        _time = 0f;
        transform.localScale = new Vector3(transform.localScale.x, MinYScale, transform.localScale.z);
    }

    protected override void Update()
    {
        base.Update();
        
        if (_time <= LerpTime)
        {
            // With the defaults, at _time 0.125 the ratio is 0.5 and the scale is 0.1 + 0.9 × 0.5
            // = 0.55.
            newYScale = Mathf.Lerp(MinYScale, MaxYScale, _time / LerpTime);
        } else
        {
            newYScale = MaxYScale;
        }

        transform.localScale = new Vector3(transform.localScale.x, newYScale, transform.localScale.z);
        // Time advances after the scale is applied, so the first frame shows MinYScale.
        _time += Singleton.TimeMachine.deltaTimeGame;
    }

    void OnTriggerEnter2D(Collider2D colider)
    {

        if (colider.gameObject.GetComponent<Character>() != null)
        {
            RaisePlayerHitEvent(colider.gameObject);
        }
    }


}
