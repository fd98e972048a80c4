using UnityEngine;

/// <summary>
/// The curtain that covers scene changes: ShowCurtain fades the curtain's CanvasGroup in,
/// HideCurtain fades it out; ScenesManager waits for IsCurtainFadeComplete. Fades run on unscaled
/// time, so they also work while the game is paused. Lives in the shared scene, which is never
/// unloaded, and registers itself with the ScenesManager.
/// </summary>
public class BaseCurtainControl : MonoBehaviour
{
    public CanvasGroup curtain;
    public float fadeTime = 0.3f;

    private float _fTargetAlpha = 0.0f;
    private bool _bFadeComplete = true;

    void Awake()
    {
        Singleton.ScenesManager.SetCurtainScriptReference(this);
    }

    void Start()
    {
        curtain.alpha = 0.0f;
        curtain.gameObject.SetActive(false);
    }

    void Update()
    {
        if (_bFadeComplete)
        {
            return;
        }

        float step = fadeTime > 0.0f ? Time.unscaledDeltaTime / fadeTime : 1.0f;
        curtain.alpha = Mathf.MoveTowards(curtain.alpha, _fTargetAlpha, step);

        if (curtain.alpha == _fTargetAlpha)
        {
            _bFadeComplete = true;
            // A hidden curtain is switched off so it neither draws nor takes input.
            if (_fTargetAlpha == 0.0f)
            {
                curtain.gameObject.SetActive(false);
            }
        }
    }

    public void ShowCurtain()
    {
        curtain.gameObject.SetActive(true);
        _fTargetAlpha = 1.0f;
        _bFadeComplete = false;
    }

    public void HideCurtain()
    {
        _fTargetAlpha = 0.0f;
        // An additive load hides a curtain that was never shown: that is done at once.
        _bFadeComplete = curtain.alpha == 0.0f;
        if (_bFadeComplete)
        {
            curtain.gameObject.SetActive(false);
        }
    }

    public bool IsCurtainFadeComplete()
    {
        return _bFadeComplete;
    }
}
