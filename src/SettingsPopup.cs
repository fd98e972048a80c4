/*
 * Shows the music and sound effect switches. Each time the popup opens, and after each button
 * press, the two labels are rewritten from SoundManagerValvatix's mute state. A press on either
 * button flips that state and sends the new label text as an analytics event.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Main menu settings: music and sound effects on or off. The choice goes through
/// SoundManagerValvatix, which also saves it in the profile.
/// </summary>
public class SettingsPopup : BasePopup
{
    /// <summary>
    /// Its text is both what the player sees and the State value sent with the analytics event.
    /// </summary>
    public Text musicToggle;
    public Text sfxToggle;

    public override void ShowPopup(float fadeTime = 0.2f)
    {
        base.ShowPopup(fadeTime);

        RefreshButtons();
    }

    private void RefreshButtons()
    {
        // The labels are always recomputed from the sound manager rather than stored, so they
        // follow the actual mute state.
        musicToggle.text = Singleton.SoundManagerValvatix.IsMusicMuted() ? "OFF" : "ON";
        sfxToggle.text = Singleton.SoundManagerValvatix.IsSFXMuted() ? "OFF" : "ON";
    }

    protected override void OnButtonAction(ButtonTriggerControl.ButtonActionType actionType, GameObject buttonGO)
    {
        base.OnButtonAction(actionType, buttonGO);
        // Only the pointer-up action is handled, so a press acts once, on release.
        if (actionType == ButtonTriggerControl.ButtonActionType.POINTER_UP)
        {
            // Buttons are told apart by their GameObject name, so a renamed button falls into the
            // default case.
            switch (buttonGO.name)
            {
                case "ButtonMusic":
                    if (Singleton.SoundManagerValvatix.IsMusicMuted())
                    {
                        Singleton.SoundManagerValvatix.UnmuteMusic();
                    }
                    else
                    {
                        Singleton.SoundManagerValvatix.MuteMusic();
                    }
                    // The refresh runs before logging so the event carries the new state; for
                    // example, unmuting logs "ON".
                    RefreshButtons();
                    Singleton.BIManager.LogEvent(BIManager.MENU_SETTINGS.SETTINGS_MUSIC, "State", musicToggle.text);
                    break;
                case "ButtonSFX":
                    if (Singleton.SoundManagerValvatix.IsSFXMuted())
                    {
                        Singleton.SoundManagerValvatix.UnmuteSFX();
                    }
                    else
                    {
                        Singleton.SoundManagerValvatix.MuteSFX();
                    }
                    RefreshButtons();
                    Singleton.BIManager.LogEvent(BIManager.MENU_SETTINGS.SETTINGS_SFX, "State", sfxToggle.text);
                    break;
                default:
                    // ButtonClose is excluded from the warning and gets no action from this
                    // method.
                    if (buttonGO.name != "ButtonClose")
                    {
                        DebugUtils.LogWarning("Button " + buttonGO.name + " is not added to list!");
                    }
                    break;
            }
        }
    }
}
