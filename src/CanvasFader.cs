/*
 * Fades a UI object by scaling the alpha of its CanvasGroup, or of its CanvasRenderer when there
 * is no group, between zero and the alpha it had at Start. Show activates the object, and Hide
 * starts a countdown. Update advances a counter with unscaled time, so fades ignore
 * Time.timeScale. It raises the completion event when the counter reaches its end and deactivates
 * the object after a hide. With neither component present, Update returns at once and no fade or
 * event occurs.
 */
using UnityEngine;

public class CanvasFader : MonoBehaviour
{
    public const float STANDARD_FADE_TIME = 0.2f;
    public enum VisibilityState
    {
        SHOW,
        SHOW_IN_PROGRESS,
        HIDE,
        HIDE_IN_PROGRESS
    };
    /// <summary>
    /// Starting as SHOW means a visible object can be hidden without a Show call first.
    /// </summary>
    private VisibilityState _visibilityState = VisibilityState.SHOW;
    /// <summary>
    /// Alpha captured at Start; fades are fractions of it, so an object authored at 0.5 fades
    /// between 0 and 0.5.
    /// </summary>
    private float _fBaseAlpha;
    private float _fCurrentAlpha;
    private float _fFadeTime;
    private float _fFadeCounter;

    //do wykrywania czy canvas renderer czy group jest zaatachowany jest
    private CanvasGroup _canvasGroup;
    private CanvasRenderer _canvasRenderer;

    public delegate void ShowComplete();
    public event ShowComplete OnShowComplete = () => { };
    public delegate void HideComplete();
    public event HideComplete OnHideComplete = () => { };
    void Start()
    {
        _canvasGroup = GetComponent<CanvasGroup>();
        if (_canvasGroup != null)
        {
            _fBaseAlpha = _canvasGroup.alpha;
        }
        else
        {
            _canvasRenderer = GetComponent<CanvasRenderer>();
            if (_canvasRenderer != null)
            {
                _fBaseAlpha = _canvasRenderer.GetAlpha();
            }
            else
            {
                DebugUtils.LogWarning("Object " + gameObject.name + " doesn't have CanvasRenderer or CanvasGroup component - CanvasFader won't work whithout it");
            }
        }
        _fCurrentAlpha = _fBaseAlpha;
    }

    public void Show(float fadeTime)
    {
        gameObject.SetActive(true);
        
        // Alpha is set to zero before the first Update, so the object does not show at full alpha
        // for a frame.
        SetRelativeAlpha(0f);

        _fFadeTime = fadeTime;
        _fFadeCounter = 0f;

        _visibilityState = VisibilityState.SHOW_IN_PROGRESS;
    }

    public void Hide(float fadeTime)
    {
        _fFadeTime = fadeTime;
        // The counter counts down from fadeTime, so a hide always starts near base alpha, even
        // when it cuts into a show that was only half done.
        _fFadeCounter = _fFadeTime;
        _visibilityState = VisibilityState.HIDE_IN_PROGRESS;
    }

    void Update()
    {
        if (_canvasGroup == null && _canvasRenderer == null)
        {
            return;
        }
        switch (_visibilityState)
        {
            case VisibilityState.SHOW_IN_PROGRESS:
                _fFadeCounter += Time.unscaledDeltaTime;
                if (_fFadeCounter >= _fFadeTime)
                {
                    // Clamped so the last frame sets exactly the base alpha: with fadeTime 0.2 and
                    // the counter at 0.21, the ratio becomes 1, not 1.05.
                    _fFadeCounter = _fFadeTime;
                    _visibilityState = VisibilityState.SHOW;
                    OnShowComplete();
                }
                // A fadeTime of 0 shows at once, at the base alpha.
                float showAlphaMod = _fFadeTime > 0f ? _fFadeCounter / _fFadeTime : 1f;
                SetRelativeAlpha(showAlphaMod);
                break;
            case VisibilityState.HIDE_IN_PROGRESS:
                _fFadeCounter -= Time.unscaledDeltaTime;
                if (_fFadeCounter <= 0f)
                {
                    // Reset to fadeTime, so the ratio below is 1 and the object is deactivated at
                    // base alpha; the next Show sets it back to zero anyway.
                    _fFadeCounter = _fFadeTime;
                    _visibilityState = VisibilityState.HIDE;
                    OnHideComplete();
                }
                float hideAlphaMod = _fFadeTime > 0f ? _fFadeCounter / _fFadeTime : 1f;
                SetRelativeAlpha(hideAlphaMod);

                if (_visibilityState == VisibilityState.HIDE)
                {
                    gameObject.SetActive(false);
                }
                break;
        }
    }

    private void SetRelativeAlpha(float fAlpha)
    {
        _fCurrentAlpha = fAlpha * _fBaseAlpha;
        if (_canvasGroup != null)
        {
            _canvasGroup.alpha = _fCurrentAlpha;
        }
        else if (_canvasRenderer != null)
        {
            _canvasRenderer.SetAlpha(_fCurrentAlpha);
        }
    }
}
