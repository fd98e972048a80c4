/*
 * Debug menu whose buttons toggle overlays, the pixelate effect, particles, god mode and
 * resolution scaling. Other buttons run actions such as unlocking items, deleting the saved
 * profile, winning the match or starting a benchmark. Buttons are recognised by GameObject name on
 * pointer up. Most toggles are followed by RefreshButtonsState, which rewrites the captions from
 * the current state, so each button needs a child named Text.
 */
using UnityEngine;
using System.IO;

public class DebugPopup : BasePopup {
    
    /// <summary>
    /// Optional; when left unassigned, their buttons do nothing and their captions are not
    /// rewritten.
    /// </summary>
    public GameObject FPScounterGO;
    public GameObject ParticlesCounterGO;


    protected override void Start()
    {
        base.Start();
	}

    protected override void Update()
    {
        base.Update();
	}

    public override void ShowPopup (float fadeTime = 0.2f)
    {
        base.ShowPopup(fadeTime);

        // Captions are rebuilt on every show, so they reflect the state when the menu opens.
        RefreshButtonsState();
    }

    public override void HidePopup(float fadeTime = 0.2f)
    {
        base.HidePopup(fadeTime);
    }
    private void RefreshButtonsState()
    {
        if (FPScounterGO != null)
        {
            if (FPScounterGO.activeSelf == true)
            {
                this.gameObject.GetChildByName("ButtonShowFPS").GetChildByName("Text").GetComponent<UnityEngine.UI.Text>().text = "FPS Counter (On)";
            }
            else
            {
                this.gameObject.GetChildByName("ButtonShowFPS").GetChildByName("Text").GetComponent<UnityEngine.UI.Text>().text = "FPS Counter (Off)";
            }
        }

        if(ParticlesCounterGO != null)
        {
            if( ParticlesCounterGO.activeSelf == true)
            {
                this.gameObject.GetChildByName("ButtonToggleParticles").GetChildByName("Text").GetComponent<UnityEngine.UI.Text>().text = "Particles Counter (On)";
            }
            else
            {
                this.gameObject.GetChildByName("ButtonToggleParticles").GetChildByName("Text").GetComponent<UnityEngine.UI.Text>().text = "Particles Counter (Off)";
            }
        }

        // Updated only when the game camera has PixelateEffect; the caption shows both the on or
        // off state and the current pixel size.
        if (Singleton.CameraManager.GameCamera.GetComponent<PixelateEffect>() != null)
        {
            int pixelsize = Singleton.CameraManager.GameCamera.GetComponent<PixelateEffect>().GetPixelSize();
            if (Singleton.CameraManager.GameCamera.GetComponent<PixelateEffect>().GetPixelate() == true)
            {
                this.gameObject.GetChildByName("ButtonPixelate").GetChildByName("Text").GetComponent<UnityEngine.UI.Text>().text = "Pixelate (On) Size: "+pixelsize;
            }
            else
            {
                this.gameObject.GetChildByName("ButtonPixelate").GetChildByName("Text").GetComponent<UnityEngine.UI.Text>().text = "Pixelate (Off) Size: " + pixelsize;
            }
        }
        // Particle disable and god mode captions read DebugManager's state each time.
        if (Singleton.DebugManager.DebugParticleCounter.IsParticlesDisable())
        {
            this.gameObject.GetChildByName("ButtonDisableParticles").GetChildByName("Text").GetComponent<UnityEngine.UI.Text>().text = "Particle Disable (On)";
        }
        else
        {
            this.gameObject.GetChildByName("ButtonDisableParticles").GetChildByName("Text").GetComponent<UnityEngine.UI.Text>().text = "Particle Disable (Off)";
        }
        if (Singleton.DebugManager.IsGodModeSet())
        {
            this.gameObject.GetChildByName("ButtonGodMode").GetChildByName("Text").GetComponent<UnityEngine.UI.Text>().text = "God Mode (On)";
        }
        else
        {
            this.gameObject.GetChildByName("ButtonGodMode").GetChildByName("Text").GetComponent<UnityEngine.UI.Text>().text = "God Mode (Off)";
        }

        // The caption pairs the auto scaling state with PerformanceManager's current resolution
        // divider.
        if (Singleton.PerformanceManager.IsAutoResolutionScale())
        {
            this.gameObject.GetChildByName("ButtonResolution").GetChildByName("Text").GetComponent<UnityEngine.UI.Text>().text = "Auto Res (On): " + Singleton.PerformanceManager.GetResolutionDivider();
        }
        else
        {
            this.gameObject.GetChildByName("ButtonResolution").GetChildByName("Text").GetComponent<UnityEngine.UI.Text>().text = "Auto Res (off): " + Singleton.PerformanceManager.GetResolutionDivider();
        }
    }

    protected override void OnButtonAction(ButtonTriggerControl.ButtonActionType actionType, GameObject buttonGO)
    {
        // The base reacts to ButtonClose, so this menu closes under the same canUserClose rule.
        base.OnButtonAction(actionType, buttonGO);

        if (actionType != ButtonTriggerControl.ButtonActionType.POINTER_UP)
            return;
            
        switch (buttonGO.name)
        {
            case "ButtonShowFPS":
                if (FPScounterGO != null)
                {
                    // Flips the overlay's active flag, then rebuilds the captions to match.
                    FPScounterGO.SetActive(!FPScounterGO.activeSelf);
                    RefreshButtonsState();
                }
                break;
            case "ButtonToggleParticles":
                if(ParticlesCounterGO != null)
                {
                    ParticlesCounterGO.SetActive(!ParticlesCounterGO.activeSelf);
                    RefreshButtonsState();
                }
                break;
            case "ButtonPixelate":
                if (Singleton.CameraManager.GameCamera.GetComponent<PixelateEffect>() != null)
                {
                    Singleton.CameraManager.GameCamera.GetComponent<PixelateEffect>().TogglePixelate();
                    RefreshButtonsState();
                }
                break;
            case "ButtonPixelateMinus":
                // Like ButtonPixelate, only when the camera has PixelateEffect.
                if (Singleton.CameraManager.GameCamera.GetComponent<PixelateEffect>() != null)
                {
                    Singleton.CameraManager.GameCamera.GetComponent<PixelateEffect>().DecressPixelsSize();
                    RefreshButtonsState();
                }
                break;
            case "ButtonPixelatePlus":
                if (Singleton.CameraManager.GameCamera.GetComponent<PixelateEffect>() != null)
                {
                    Singleton.CameraManager.GameCamera.GetComponent<PixelateEffect>().IncressPixelsSize();
                    RefreshButtonsState();
                }
                break;
            case "ButtonClaimAll":
                if( Singleton.IsValid)
                {
                    Singleton.DataManager.ProfileManager.Writer.DebugUnlockAllItems();
                }
                break;
            case "ButtonClear":
                // Deletes the profile folder with its contents; without the recursive flag,
                // Directory.Delete throws on a non-empty folder.
                if (Directory.Exists(DataManager.PathData.ProfilePath))
                {
                    Directory.Delete(DataManager.PathData.ProfilePath, true);
                }
                break;
            case "ButtonDisableParticles":
                if(Singleton.IsValid)
                {
                    // Flips the current disable state; the captions are refreshed even when
                    // Singleton is not valid.
                    Singleton.DebugManager.DebugParticleCounter.DisableParticles(!Singleton.DebugManager.DebugParticleCounter.IsParticlesDisable());
                }
                RefreshButtonsState();
                break;
            case "ButtonGodMode":
                if( Singleton.IsValid)
                {
                    Singleton.DebugManager.SetGodMode(!Singleton.DebugManager.IsGodModeSet());
                }
                RefreshButtonsState();
                break;
            case "ButtonPlayAllScenes":
                Singleton.DebugManager.LoadAllBattleScenes();
                break;
            case "GetDebugValue":
                // Writes Usefull.fDebugValue into this button's own caption instead of running an
                // action.
                buttonGO.GetChildByName("Text").GetComponent<UnityEngine.UI.Text>().text = "Debug Value: " + Usefull.fDebugValue.ToString();
                break;
            case "ButtonWinMatch":
                Singleton.GameManager.DebugWinMatch();
                break;
            case "ButtonMinusRes":
                Singleton.PerformanceManager.IncreaseResolution();
                RefreshButtonsState();
                break;
            case "ButtonPlusRes":
                Singleton.PerformanceManager.DecreaseResolution(true);
                RefreshButtonsState();
                break;
            case "ButtonResolution":
                Singleton.PerformanceManager.ToggleAutoResolutionScale();
                RefreshButtonsState();
                break;
            case "ButtonBenchmark":
                // Loads the Benchmark prefab from Resources, leaves the instance with no parent,
                // starts the benchmark and hides the menu.
                GameObject benchmarkTest = Instantiate(Resources.Load("Prefabs/Debug/Benchmark")) as GameObject;
                benchmarkTest.transform.parent = gameObject.transform.root;
                benchmarkTest.transform.parent = null;
                Singleton.DebugManager.StartBenchmark();
                HidePopup();
                break;
            case "RateUs":
                // Shows a fixed test text in yellow through GuiManager.
                Singleton.GuiManager.ShowSimpleMessageText("Testowa wiadomosc dla ciebie mendo", Color.yellow, true);
                break;
            case "TutorialScene":
                // Switches to the tutorial scene with an empty second argument.
                Singleton.ScenesManager.ChangeScene(ScenesManager.ESceneType.SCENE_TUTORIAL, string.Empty);
                break;

            default:
                // Any other name logs a warning, so a new button needs its own case here.
                if (buttonGO.name != "ButtonClose")
                {
                    DebugUtils.LogWarning("Button " + buttonGO.name + " is not added to list!");
                }
                break;
        }
    }
}
