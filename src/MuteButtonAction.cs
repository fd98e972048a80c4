/*
 * Keeps a button's Image sprite in step with SoundManager's mute state: Start shows the current
 * state, and ChangeMuteState flips it, setting the sprite for the new state before calling
 * SoundManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class MuteButtonAction : MonoBehaviour {

    public Sprite soundON;
    public Sprite soundOFF;

    public void Start()
    {
        if (SoundManager.IsMuted())
            gameObject.GetComponent<Image>().sprite = soundOFF;
        else
            gameObject.GetComponent<Image>().sprite = soundON;
    }

    public void ChangeMuteState()
	{
        if (SoundManager.IsMuted())
        {
            gameObject.GetComponent<Image>().sprite = soundON;
            SoundManager.Mute(false);
        }
        else
        {
            gameObject.GetComponent<Image>().sprite = soundOFF;
            SoundManager.Mute();
        }
	}
}
