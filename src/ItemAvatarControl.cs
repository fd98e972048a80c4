/*
 * Base for scroll view cards that plays a tick sound each time a card grows past scale 1, once the
 * scene has finished loading. Subclasses implement SetAvatar and re-arm canTick when their scale
 * returns to a resting value.
 */
using UnityEngine;

public abstract class ItemAvatarControl : MonoBehaviour
{
    public GameObject ItemAvatarSprite;

    /// <summary>
    /// Stays false until the scene load event reports its END phase, which keeps Update silent
    /// until then.
    /// </summary>
    protected bool initiated;

    public abstract void SetAvatar(string avatarID, bool isAvailable);

    /// <summary>
    /// Cleared after each sound, and at load end for a card that is already enlarged, so that card
    /// does not tick at startup.
    /// </summary>
    protected bool canTick = true;

    protected virtual void Start()
    {
        Singleton.ScenesManager.OnSceneLoad += ScenesManager_OnSceneLoad;
    }

    private void ScenesManager_OnSceneLoad(ScenesManager.ESceneType scene, ScenesManager.LevelStatePhase phase)
    {
        if(phase == ScenesManager.LevelStatePhase.END)
        {
            if (transform.localScale.x > 1.0f)
            {
                canTick = false;
            }

            initiated = true;
        }
    }

    protected virtual void Update()
    {
        if (!initiated) { return; }

        if (transform.localScale.x > 1.0f && canTick == true)
        {
            Singleton.SoundManagerValvatix.PlaySFX(SoundManagerValvatix.TypeOfSFX.LOTTERY, float.MaxValue);
            canTick = false;
        }
    }

    protected virtual void OnDestroy()
    {
        // The unsubscribe is skipped when the singleton is no longer valid.
        if (Singleton.IsValid == true)
        {
            Singleton.ScenesManager.OnSceneLoad -= ScenesManager_OnSceneLoad;
        }
    }
}
