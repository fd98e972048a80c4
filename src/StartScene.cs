/*
 * Runs the splash screen as a state machine driven by Update. After a wait it fades the splash
 * canvas in, loads initScene additively, then waits for the Singleton to exist and for the main
 * menu to begin loading. That event makes FixedUpdate slide the splash canvas up by its height.
 * When the canvas arrives, Update unloads startScene. The loading bar widens in FixedUpdate from
 * the end of the fade until the menu begins.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class StartScene : MonoBehaviour
{

    enum StartScenePhase
    {
        STATE_NONE = 0,
        STATE_WAIT_TO_SHOW = 1,
        STATE_LOAD_INIT_SCENE = 2,
        STATE_WAIT_FOR_SINGLETON = 3,
        STATE_WAIT_FOR_UNLOAD = 4,
        STATE_UNLOAD_SCENE = 5,
        STATE_UNLOADING_SCENE = 6

    }

    StartScenePhase _myState;

    /// <summary>
    /// Seconds before the init scene is loaded; the fade starts once this minus fFadeTime has
    /// elapsed, here 2.8 s.
    /// </summary>
    float fWaitTime = 3.3f;
    float fFadeTime = 0.5f;
    /// <summary>
    /// Seconds the splash takes to slide off screen.
    /// </summary>
    float fLerpTime = 0.7f;

    bool bStartMoveing = false;
    bool bLoadingInProgres = false;
    float fLerpTimeCounter = 0.0f;

    public GameObject Animation;

    public GameObject splashCanvas;
    public GameObject loadingBar;
    Vector3 destination = Vector3.zero;

    void Start()
    {
        splashCanvas.SetActive(false);
    }

    void OnDestroy()
    {
        if (Singleton.IsValid)
        {
            Singleton.ScenesManager.OnSceneLoad -= ScenesManager_OnSceneLoad;
        }
    }
    // Update is called once per frame
    void Update()
    {
        switch (_myState)
        {
            case StartScenePhase.STATE_NONE:
                _myState = StartScenePhase.STATE_WAIT_TO_SHOW;
                break;

            case StartScenePhase.STATE_WAIT_TO_SHOW:

                fWaitTime -= Time.deltaTime;

                // With 3.3 and 0.5, the fade begins after 2.8 s and lasts 0.5 s, finishing as the
                // wait runs out.
                if (fWaitTime <= fFadeTime)
                {
                    splashCanvas.GetComponent<CanvasFader>().OnShowComplete += StartScene_OnShowComplete; ;
                    splashCanvas.GetComponent<CanvasFader>().Show(fFadeTime);
                    // Setting fFadeTime to -1 keeps this branch from firing again before the state
                    // advances at zero.
                    fFadeTime = -1.0f;
                }

                if (fWaitTime <= 0)
                {
                    _myState = StartScenePhase.STATE_LOAD_INIT_SCENE;
                }
                break;
            case StartScenePhase.STATE_LOAD_INIT_SCENE:
                // Loaded additively, so this scene stays up until STATE_UNLOAD_SCENE removes it.
                SceneManager.LoadSceneAsync("initScene", LoadSceneMode.Additive);
                _myState = StartScenePhase.STATE_WAIT_FOR_SINGLETON;
                break;
            // Polled each frame because the singleton only becomes valid once initScene has set it
            // up.
            case StartScenePhase.STATE_WAIT_FOR_SINGLETON:
                if (Singleton.IsValid)
                {
                    Singleton.ScenesManager.OnSceneLoad += ScenesManager_OnSceneLoad;
                    _myState = StartScenePhase.STATE_WAIT_FOR_UNLOAD;
                }
                break;
            // Left only when FixedUpdate, after ScenesManager_OnSceneLoad starts the slide, sets
            // STATE_UNLOAD_SCENE.
            case StartScenePhase.STATE_WAIT_FOR_UNLOAD:
                break;
            case StartScenePhase.STATE_UNLOAD_SCENE:
                SceneManager.UnloadSceneAsync("startScene");
                _myState = StartScenePhase.STATE_UNLOADING_SCENE;
                break;
            case StartScenePhase.STATE_UNLOADING_SCENE:
                break;
            default:
                break;
        }

    }

    private void StartScene_OnShowComplete()
    {
        Animation.SetActive(false);
        bLoadingInProgres = true;
    }

    private void ScenesManager_OnSceneLoad(ScenesManager.ESceneType scene, ScenesManager.LevelStatePhase phase)
    {
        if (scene == ScenesManager.ESceneType.SCENE_MAIN_MENU && phase == ScenesManager.LevelStatePhase.BEGIN)
        {
            // Unsubscribes at once so later main-menu loads don't restart the slide.
            Singleton.ScenesManager.OnSceneLoad -= ScenesManager_OnSceneLoad;

            // The destination is the current local position raised by the height of the
            // RectTransform that GetComponentInParent returns, which checks the splash canvas
            // itself first.
            destination = new Vector3(splashCanvas.transform.localPosition.x, splashCanvas.transform.localPosition.y + splashCanvas.GetComponentInParent<RectTransform>().rect.height, splashCanvas.transform.localPosition.z);
            bStartMoveing = true;
            bLoadingInProgres = false;
            loadingBar.SetActive(false);
        }
    }

    void FixedUpdate()
    {
        if (bStartMoveing)
        {
            fLerpTimeCounter += Time.deltaTime;
            // Lerp starts at the local origin and clamps t at 1, so after 0.7 s the position
            // equals destination exactly and the equality check below succeeds.
            splashCanvas.transform.localPosition = Vector3.Lerp(Vector3.zero, destination, fLerpTimeCounter / fLerpTime);

            if (splashCanvas.transform.localPosition == destination)
            {
                bStartMoveing = false;
                _myState = StartScenePhase.STATE_UNLOAD_SCENE;
            }
        }

        //Scale loading bar
        if (bLoadingInProgres)
        {
            RectTransform loadingBarRect = loadingBar.GetComponent<RectTransform>();
            // Widens the bar by 700 units per second of frame time until loading stops.
            loadingBarRect.sizeDelta = new Vector2(loadingBarRect.sizeDelta.x + Time.deltaTime * 700, loadingBarRect.sizeDelta.y);
        }
    }
}
