using UnityEngine;

/// <summary>
/// Particle that flies to a target and, on arrival, starts a booster prefab already parented under
/// that target.
/// </summary>
public class FollowingBoosterParticleControl : FollowingParticleControl
{
    // prefab of the booster itself
    private GameObject boosterGameObject;

    public void PlayParticleAndFollowBoosterToTargetTransform(Transform target,
        string booster_path,
        float playbackSpeed = 1, bool destroyAfterPlaying = false)
    {
        Play(playbackSpeed, destroyAfterPlaying);
        _target = target;

        // load and instantiate booster
        boosterGameObject = Instantiate(Resources.Load(booster_path)) as GameObject;
        // assigns the booster to the same parent as target
        boosterGameObject.transform.parent = target;
        boosterGameObject.transform.localPosition = new Vector3(0, 0, 0);

        OnTargetReached += FollowingBoosterParticleControl_OnTargetReached;
    }

    private void OnDestroy()
    {
        OnTargetReached -= FollowingBoosterParticleControl_OnTargetReached;
    }

    private void FollowingBoosterParticleControl_OnTargetReached(GameObject go)
    {
        // The event may report other objects, so only this particle's own target starts the
        // booster, and it unsubscribes so this happens once.
        if (this._target.gameObject == go)
        {
            OnTargetReached -= FollowingBoosterParticleControl_OnTargetReached;

            // tells the booster that the particle that started following (FollowingBoosterParticleControl)
            // has reached its target and the booster can turn on
            // note that boosterGameObject has to have BaseBoosterEffect or one of its inherited classes
            if (boosterGameObject != null && boosterGameObject.GetComponent<BaseBoosterEffect>() != null)
                boosterGameObject.GetComponent<BaseBoosterEffect>().SetAffectedPlayerAndStartBooster(go.GetComponent<Character>());
            else
                Debug.LogWarning("FollowingBoosterParticleControl_OnTargetReached: GetComponent<BaseBoosterEffect>() is null");
        }
    }
}
