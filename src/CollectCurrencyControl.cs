using UnityEngine;

/// <summary>
/// The flying likes or subs (prefabs Prefabs/UI/Controls/CollectLikesControl and
/// CollectSubsControl): flies from where the reward was granted to the player's currency counter,
/// then starts the counter's count-up of the already credited amount and removes itself. Runs on
/// real time, so it also flies while the game is paused.
/// </summary>
public class CollectCurrencyControl : MonoBehaviour
{
    public float flyTime = 0.8f;

    private Vector3 _v3From;
    private Vector3 _v3To;
    private float _fTime;
    private bool _bFlying = false;

    public void StartAnimation(Vector3 fromWorld, Vector3 toWorld)
    {
        _v3From = fromWorld;
        _v3To = toWorld;
        _fTime = 0.0f;
        _bFlying = true;
        transform.position = fromWorld;
    }

    void Update()
    {
        if (!_bFlying)
        {
            return;
        }

        _fTime += Time.unscaledDeltaTime;
        float progress = flyTime > 0.0f ? Mathf.Clamp01(_fTime / flyTime) : 1.0f;
        // Eases in and out: slow start, fast middle, slow arrival.
        transform.position = Vector3.Lerp(_v3From, _v3To, Mathf.SmoothStep(0.0f, 1.0f, progress));

        if (progress >= 1.0f)
        {
            _bFlying = false;
            Singleton.SoundManagerValvatix.PlaySFX(SoundManagerValvatix.TypeOfSFX.POP_LIKE, float.MaxValue);
            Singleton.ShopManager.CollectBufferedCurrency();
            Destroy(gameObject);
        }
    }
}
