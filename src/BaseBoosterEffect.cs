/*
 * Runs a timed effect on one player. SetAffectedPlayerAndStartBooster stores the player and calls
 * OnBoosterStart. That call ends conflicting boosters, raises a start event and records the start
 * time. Update then calls BoosterUpdate each frame. Once boosterDuration has passed, OnBoosterEnd
 * raises the end event and the object is destroyed. Subclasses override the three hooks and call
 * the base versions to keep the events and timing.
 */
using UnityEngine;

public class BaseBoosterEffect : MonoBehaviour 
{


    /// <summary>
    /// Payload raised through Singleton.EventManager. Start is true when a booster begins and false
    /// when it ends.
    /// </summary>
    public class BoosterEffectEvent
    {
        public bool Start;
        public ItemManager.Booster BoosterType;
        public int PlayerId;
        public float BoosterDuration;
        public BoosterEffectEvent(bool StartOrEnd, ItemManager.Booster type, int playerId, float duration)
        {
            Start = StartOrEnd;
            BoosterType = type;
            PlayerId = playerId;
            BoosterDuration = duration;
        }
        
    }

    public float boosterDuration = 3.0f;
    public ItemManager.Booster boosterType;
    public ItemManager.Booster[] disableBoostersArray;

    protected Character _affectedPlayer;
    protected bool _isMissionModBoost = false;

    float startTimeStamp;
    bool boosterStarted = false;
	// Use this for initialization
	void Start ()
    {
	    
	}


    protected virtual void OnBoosterStart()
    {
        // Searches the affected player's hierarchy, so only boosters under that player are checked
        // against disableBoostersArray. Skipping this instance keeps the new booster from ending
        // itself.
        BaseBoosterEffect[] beArray = _affectedPlayer.transform.GetComponentsInChildren<BaseBoosterEffect>();
        foreach (BaseBoosterEffect be in beArray)
        {
            if(be != this)
            {
                foreach (var a in disableBoostersArray)
                {
                    if (be.boosterType == a)
                    {
                        Debug.Log("This booster [" + boosterType.ToString() + "] destoy booster of type [" + a.ToString() + "]");
                        be.DisableBooster();
                    }
                }
            }
        }


        Singleton.EventManager.Raise(new BoosterEffectEvent(true, boosterType, _affectedPlayer.PlayerId,boosterDuration));
        startTimeStamp = Time.time;
        // Update ignores this component until this flag is set, so a booster that was never
        // started never times out.
        boosterStarted = true;
        
    }

	protected virtual void OnBoosterEnd(){

        Singleton.EventManager.Raise(new BoosterEffectEvent(false, boosterType,_affectedPlayer.PlayerId, boosterDuration));

    }

    protected virtual void BoosterUpdate()
    {

    }

    public void SetAffectedPlayerAndStartBooster(Character player)
    {
        _affectedPlayer = player;
        OnBoosterStart();
    }

    public void DisableBooster()
    {
        OnBoosterEnd();
        Destroy(this.gameObject);
    }

    // Update is called once per frame
    void Update () {
        // Mission-mod boosters never expire here and end only through DisableBooster. Example:
        // with boosterDuration 3 and a start at time 10, the booster ends on the first frame at or
        // after time 13.
        if (boosterStarted && Time.time - startTimeStamp >= boosterDuration && !_isMissionModBoost)
        {
            OnBoosterEnd();
            Destroy(this.gameObject);
        }
        else if(boosterStarted)
        {
            BoosterUpdate();
        }
    }

	public Character GetAffectedPlayer()
	{
		return _affectedPlayer;
	}

    public void SetMissionMod(bool missionMod = true)
    {
        _isMissionModBoost = missionMod;
    }


        
}
