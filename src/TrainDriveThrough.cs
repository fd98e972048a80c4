/*
 * Runs a train across the scene in a loop. It waits firstDelay, plays a horn or rails sound once,
 * then moves deltaX along local x at trainSpeed units per second. On arrival it snaps back to the
 * start and waits a randomized break.
 */
using UnityEngine;

public class TrainDriveThrough : MonoBehaviour
{
    public float trainSpeed = 40;
    public float firstDelay = 2.0f;
    public float breakTime = 5.0f;
    public float deltaX = 4.0f;
    public float breakTimeAmplitude = 0.0f;
    public bool isKillingTrain = false;

    bool _trainNoise = true;
    float counter = 0;
    float currentDelay = 0;
    private Vector3 start;
    private Vector3 target;
	// Use this for initialization
	void Start () {
        start = transform.localPosition;
        target = transform.localPosition + new Vector3(deltaX, 0.0f, 0.0f);

    }
	
	// Update is called once per frame
	void Update () 
    {
        counter += Time.deltaTime;
        if (counter > firstDelay)
        {
            if (_trainNoise)
            {
                if (isKillingTrain)
                {
                    // The horn marks a killing train, and other trains play the rails sound.
                    // _trainNoise makes this happen once per run.
                    Singleton.SoundManagerValvatix.PlaySFX(SoundManagerValvatix.TypeOfSFX.TRAIN_HORN, float.MaxValue);
                }
                else
                {
                    Singleton.SoundManagerValvatix.PlaySFX(SoundManagerValvatix.TypeOfSFX.TRAIN_RAILS,float.MaxValue);
                }
                 
                _trainNoise = false;
            }
            float step = trainSpeed * Time.deltaTime;
            // MoveTowards stops exactly on the target, so the equality test below is reached.
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, target, step);
            if (transform.localPosition == target)
            {   
                // Overwrites firstDelay, so the configured first delay applies only to the first
                // run. Example: breakTime 5 and amplitude 1 give a wait between 4 and 6 seconds.
                firstDelay = breakTime + Random.Range(-breakTimeAmplitude, breakTimeAmplitude); 
                counter = 0.0f;
                transform.localPosition = start;
                _trainNoise = true;
            }
        }
	}
}
