/*
 * Plays named sound effects and background music through the SoundManager library, and keeps the
 * mute settings in line with the player's profile. Callers pass a TypeOfSFX key to PlaySFX. It is
 * mapped to a clip name by GetSoundString and, for capped sounds, to a category name by
 * GetCategoryString, which goes through GetSFX_Category. A per-scene flag, set by EnableSFX on
 * every scene load and cleared by DisableSFX, decides whether effects play. A short list of
 * unmutable keys bypasses that flag. InitInternal must run before PlaySFX is called with the flag
 * off, because it builds that list and applies the starting volumes.
 */
using UnityEngine;
using System.Collections.Generic;


public class SoundManagerValvatix : BaseSingletonObject
{


    /// <summary>
    /// Keys that callers use to request an effect. GetSoundString turns each one except NO_SOUND
    /// into a clip name, and PlaySFX uses it to choose how that clip is played.
    /// </summary>
    public enum TypeOfSFX
    {
        LASER_CHARGE_UP,
        LASER_SHOOT,
        BASIC_SHOOT,
        BATARANG_SHOOT,
        HIT_CHARACTER,
        APPLAUSE,
        FLYING,
        FLYING_FAST,
        FT_METAL_RATLING,
        FT_BIG_BURST,
        FT_SMALL_BURST,
        CLICK_SOUND,
        CLICK_PAUSE,
        PAUSE_CLOSE,
        TRAIN_HORN,
        TRAIN_RAILS,
        COLLECT_SOUND,
        DEATH,
        MELE_HIT_WEAPON,
        ELECTRIC_SHOCK,
        SAW_CUT,
        SPIKE_HIT,
        HIT_BASIC_BACKGROUND,
        GLOW_STUN_MACE,
        CHANGE_WEAPON,
        LIGHTSABER_LIGHTMOVE,
        LIGHTSABER_QUICKMOVE,
        LIGHTSABER_STEDY,
        SWORD_MOVE,
        SWING,
        PICKAXE_IN,
        PICKAXE_OUT,
        DROPPING_THINGS,
        BOW_SHOT,
        CATCH,
        RELOAD_QUICK,
        RELOAD_SLOW,
        HEAVY_THROW,
        HEAVY_CATCH,
        SWORD_IN,
        SWORD_OUT,
        IGNI,
        FLIPPING_PIZZA_IN,
        FLIPPING_PIZZA_OUT,
        REVOLVER,
        LOTTERY,
        ITEM_COLLECT,
        RARE_ITEM_COLLECT,
        LEGENDARY_ITEM_COLLECT,
        POP_LIKE,
        SHINE,
        CASH_PURCHASE,
        COLLECT_BOOSTER,
        WHITE_NOISE,
        PAUSE_SOUND,
        MINIGUN_SHOOT,
        UZI_SHOOT,
        NO_SOUND
    }

    /// <summary>
    /// Groups of effect keys. GetCategoryString turns a category into the string that PlayCappedSFX
    /// receives, so sounds in the same category share one cap.
    /// </summary>
    public enum SFX_Category
    {
        GUI,
        PLAYER_DEATH,
        WEAPON_SOUNDS,
        BACKGROUND,
        FLAMETHROWERS,
        APPLAUSE,
        MOVEMENT_EFFECTS,
        PUNCH_EFFECTS,
        MELE_WEAPON_HIT,
        ANIMATIONS_SOUNDS,
        NO_MATCH
    }


    /// <summary>
    /// Increased by the frame time in Update and never reset in this class, so it holds the seconds
    /// elapsed since the object started updating.
    /// </summary>
    private float backGroundCD = 0f;
    /// <summary>
    /// Keys that PlaySFX still plays while ifPlaySFX is false. It is filled in InitInternal with
    /// POP_LIKE and WHITE_NOISE and is read only when the flag is off.
    /// </summary>
    private List<TypeOfSFX> unmutableSFX;
    /// <summary>
    /// Starting volumes, pushed to SoundManager once in InitInternal. SetVolumeSFX and
    /// SetVolumeMusic do not update these fields.
    /// </summary>
    float sfxVolume = 0.2f;
    float musicVolume = 0.1f;

    /// <summary>
    /// Set to true by EnableSFX on every scene load and to false by DisableSFX. While it is false,
    /// only keys in unmutableSFX pass the gate in PlaySFX.
    /// </summary>
    bool ifPlaySFX = true;

    /// <summary>
    /// Maps an effect key to its category. Several keys share a category, for example MINIGUN_SHOOT
    /// and IGNI both give WEAPON_SOUNDS. Keys with no case, namely SWING and NO_SOUND, fall to
    /// NO_MATCH.
    /// </summary>
    public SoundManagerValvatix.SFX_Category GetSFX_Category(SoundManagerValvatix.TypeOfSFX type)
    {
        SoundManagerValvatix.SFX_Category result;

        switch (type)
        {
            case SoundManagerValvatix.TypeOfSFX.LASER_CHARGE_UP:
            case SoundManagerValvatix.TypeOfSFX.LASER_SHOOT:
            case SoundManagerValvatix.TypeOfSFX.BASIC_SHOOT:
            case SoundManagerValvatix.TypeOfSFX.BATARANG_SHOOT:
            case SoundManagerValvatix.TypeOfSFX.ELECTRIC_SHOCK:
            case SoundManagerValvatix.TypeOfSFX.GLOW_STUN_MACE:
            case SoundManagerValvatix.TypeOfSFX.LIGHTSABER_LIGHTMOVE:
            case SoundManagerValvatix.TypeOfSFX.LIGHTSABER_QUICKMOVE:
            case SoundManagerValvatix.TypeOfSFX.LIGHTSABER_STEDY:
            case SoundManagerValvatix.TypeOfSFX.SWORD_MOVE:
            case SoundManagerValvatix.TypeOfSFX.BOW_SHOT:
            case SoundManagerValvatix.TypeOfSFX.IGNI:
            case SoundManagerValvatix.TypeOfSFX.MINIGUN_SHOOT:
            case SoundManagerValvatix.TypeOfSFX.UZI_SHOOT:
                result = SoundManagerValvatix.SFX_Category.WEAPON_SOUNDS;
                break;
            case SoundManagerValvatix.TypeOfSFX.HIT_CHARACTER:
                result = SoundManagerValvatix.SFX_Category.PUNCH_EFFECTS;
                break;
            case SoundManagerValvatix.TypeOfSFX.APPLAUSE:
                result = SoundManagerValvatix.SFX_Category.APPLAUSE;
                break;
            case SoundManagerValvatix.TypeOfSFX.FLYING:
            case SoundManagerValvatix.TypeOfSFX.FLYING_FAST:
                result = SoundManagerValvatix.SFX_Category.MOVEMENT_EFFECTS;
                break;
            case SoundManagerValvatix.TypeOfSFX.FT_METAL_RATLING:
            case SoundManagerValvatix.TypeOfSFX.FT_BIG_BURST:
            case SoundManagerValvatix.TypeOfSFX.FT_SMALL_BURST:
                result = SoundManagerValvatix.SFX_Category.FLAMETHROWERS;
                break;
            case SoundManagerValvatix.TypeOfSFX.CLICK_SOUND:
            case SoundManagerValvatix.TypeOfSFX.CLICK_PAUSE:
            case SoundManagerValvatix.TypeOfSFX.PAUSE_CLOSE:
            case SoundManagerValvatix.TypeOfSFX.LOTTERY:
            case SoundManagerValvatix.TypeOfSFX.ITEM_COLLECT:
            case SoundManagerValvatix.TypeOfSFX.RARE_ITEM_COLLECT:
            case SoundManagerValvatix.TypeOfSFX.LEGENDARY_ITEM_COLLECT:
            case SoundManagerValvatix.TypeOfSFX.POP_LIKE:
            case SoundManagerValvatix.TypeOfSFX.SHINE:
            case SoundManagerValvatix.TypeOfSFX.CASH_PURCHASE:
            case SoundManagerValvatix.TypeOfSFX.WHITE_NOISE:
            case SoundManagerValvatix.TypeOfSFX.PAUSE_SOUND:
                result = SoundManagerValvatix.SFX_Category.GUI;
                break;
            case SoundManagerValvatix.TypeOfSFX.TRAIN_HORN:
            case SoundManagerValvatix.TypeOfSFX.TRAIN_RAILS:
            case SoundManagerValvatix.TypeOfSFX.COLLECT_SOUND:
            case SoundManagerValvatix.TypeOfSFX.SAW_CUT:
            case SoundManagerValvatix.TypeOfSFX.SPIKE_HIT:
            case SoundManagerValvatix.TypeOfSFX.HIT_BASIC_BACKGROUND:
            case SoundManagerValvatix.TypeOfSFX.CHANGE_WEAPON:
            case SoundManagerValvatix.TypeOfSFX.COLLECT_BOOSTER:
                result = SoundManagerValvatix.SFX_Category.BACKGROUND;
                break;
            case SoundManagerValvatix.TypeOfSFX.DEATH:
                result = SoundManagerValvatix.SFX_Category.PLAYER_DEATH;
                break;
            case SoundManagerValvatix.TypeOfSFX.MELE_HIT_WEAPON:
                result = SoundManagerValvatix.SFX_Category.MELE_WEAPON_HIT;
                break;
            case SoundManagerValvatix.TypeOfSFX.PICKAXE_IN:
            case SoundManagerValvatix.TypeOfSFX.PICKAXE_OUT:
            case SoundManagerValvatix.TypeOfSFX.DROPPING_THINGS:
            case SoundManagerValvatix.TypeOfSFX.CATCH:
            case SoundManagerValvatix.TypeOfSFX.RELOAD_QUICK:
            case SoundManagerValvatix.TypeOfSFX.RELOAD_SLOW:
            case SoundManagerValvatix.TypeOfSFX.HEAVY_THROW:
            case SoundManagerValvatix.TypeOfSFX.HEAVY_CATCH:
            case SoundManagerValvatix.TypeOfSFX.SWORD_IN:
            case SoundManagerValvatix.TypeOfSFX.SWORD_OUT:
            case SoundManagerValvatix.TypeOfSFX.FLIPPING_PIZZA_IN:
            case SoundManagerValvatix.TypeOfSFX.FLIPPING_PIZZA_OUT:
            case SoundManagerValvatix.TypeOfSFX.REVOLVER:
                result = SoundManagerValvatix.SFX_Category.ANIMATIONS_SOUNDS;
                break;
            // SWING is not listed above, so it gets NO_MATCH here, just like NO_SOUND.
            default:
                result = SoundManagerValvatix.SFX_Category.NO_MATCH;
                break;
        }
        return result;
    }

    /// <summary>
    /// Returns the clip or group name that is handed to SoundManager for each key. The names must
    /// match the sound assets exactly, including spaces and case, as in "Spike Trap" or "item
    /// collect".
    /// </summary>
    private string GetSoundString(SoundManagerValvatix.TypeOfSFX _type)
    {
        switch (_type)
        {
            case SoundManagerValvatix.TypeOfSFX.LASER_CHARGE_UP:
                return "ChargeUpEffect";
            case SoundManagerValvatix.TypeOfSFX.LASER_SHOOT:
                return "LaserFast";
            case SoundManagerValvatix.TypeOfSFX.BASIC_SHOOT:
                return "shootSingleSilencer";
            case SoundManagerValvatix.TypeOfSFX.HIT_CHARACTER:
                return "PunchEffects";
            case SoundManagerValvatix.TypeOfSFX.APPLAUSE:
                return "Applause";
            case SoundManagerValvatix.TypeOfSFX.FLYING:
                return "MovementEffects";
            case SoundManagerValvatix.TypeOfSFX.FLYING_FAST:
                return "pack1";
            case SoundManagerValvatix.TypeOfSFX.FT_METAL_RATLING:
                return "MetalRattling";
            case SoundManagerValvatix.TypeOfSFX.FT_BIG_BURST:
                return "flameThrower";
            case SoundManagerValvatix.TypeOfSFX.FT_SMALL_BURST:
                return "fireBlast1";
            case SoundManagerValvatix.TypeOfSFX.CLICK_SOUND:
                return "key_light";
            // CLICK_PAUSE reuses the same clip name as CLICK_SOUND, so the two keys sound alike.
            case SoundManagerValvatix.TypeOfSFX.CLICK_PAUSE:
                return "key_light";
            case SoundManagerValvatix.TypeOfSFX.TRAIN_HORN:
                return "trainHornShort";
            case SoundManagerValvatix.TypeOfSFX.TRAIN_RAILS:
                return "trainRailsShort";
            case SoundManagerValvatix.TypeOfSFX.COLLECT_SOUND:
                return "CollectEffect";
            case SoundManagerValvatix.TypeOfSFX.DEATH:
                return "pixelDeath";
            case SoundManagerValvatix.TypeOfSFX.MELE_HIT_WEAPON:
                return "MeleHit";
            case SoundManagerValvatix.TypeOfSFX.ELECTRIC_SHOCK:
                return "ElectricShock";
            case SoundManagerValvatix.TypeOfSFX.SAW_CUT:
                return "sawCut";
            case SoundManagerValvatix.TypeOfSFX.SPIKE_HIT:
                return "Spike Trap";
            case SoundManagerValvatix.TypeOfSFX.HIT_BASIC_BACKGROUND:
                return "HitEffect";
            case SoundManagerValvatix.TypeOfSFX.GLOW_STUN_MACE:
                return "GlowEffect";
            case SoundManagerValvatix.TypeOfSFX.CHANGE_WEAPON:
                return "changeWeapon";
            case SoundManagerValvatix.TypeOfSFX.LIGHTSABER_LIGHTMOVE:
                return "LightSaberLightMove";
            case SoundManagerValvatix.TypeOfSFX.LIGHTSABER_QUICKMOVE:
                return "LightSaberQuickMove";
            case SoundManagerValvatix.TypeOfSFX.LIGHTSABER_STEDY:
                return "LightSaberStedy";
            case SoundManagerValvatix.TypeOfSFX.SWORD_MOVE:
                return "SwordMove";
            case SoundManagerValvatix.TypeOfSFX.SWING:
                return "swing";
            case SoundManagerValvatix.TypeOfSFX.PICKAXE_IN:
                return "pickaxeIn";
            case SoundManagerValvatix.TypeOfSFX.PICKAXE_OUT:
                return "pickaxeOut";
            case SoundManagerValvatix.TypeOfSFX.DROPPING_THINGS:
                return "droppingThings";
            case SoundManagerValvatix.TypeOfSFX.BOW_SHOT:
                return "bowShot";
            case SoundManagerValvatix.TypeOfSFX.CATCH:
                return "catch";
            case SoundManagerValvatix.TypeOfSFX.RELOAD_QUICK:
                return "reloadQuick";
            case SoundManagerValvatix.TypeOfSFX.RELOAD_SLOW:
                return "reloadSlow";
            case SoundManagerValvatix.TypeOfSFX.HEAVY_THROW:
                return "heavyThrow";
            case SoundManagerValvatix.TypeOfSFX.HEAVY_CATCH:
                return "heavyCatch";
            case SoundManagerValvatix.TypeOfSFX.SWORD_IN:
                return "swordIn";
            case SoundManagerValvatix.TypeOfSFX.SWORD_OUT:
                return "swordOut";
            case SoundManagerValvatix.TypeOfSFX.IGNI:
                return "igni";
            case SoundManagerValvatix.TypeOfSFX.FLIPPING_PIZZA_IN:
                return "FlippingPizzaIn";
            case SoundManagerValvatix.TypeOfSFX.FLIPPING_PIZZA_OUT:
                return "FlippingPizzaOut";
            case SoundManagerValvatix.TypeOfSFX.REVOLVER:
                return "revolver";
            case SoundManagerValvatix.TypeOfSFX.LOTTERY:
                return "lottery";
            case SoundManagerValvatix.TypeOfSFX.ITEM_COLLECT:
                return "item collect";
            case SoundManagerValvatix.TypeOfSFX.RARE_ITEM_COLLECT:
                return "rare_collect";
            case SoundManagerValvatix.TypeOfSFX.LEGENDARY_ITEM_COLLECT:
                return "legendary item collect";
            case SoundManagerValvatix.TypeOfSFX.POP_LIKE:
                return "pop like";
            case SoundManagerValvatix.TypeOfSFX.SHINE:
                return "shine";
            case SoundManagerValvatix.TypeOfSFX.CASH_PURCHASE:
                return "cash purchase";
            case SoundManagerValvatix.TypeOfSFX.COLLECT_BOOSTER:
                return "collectBooster";
            case SoundManagerValvatix.TypeOfSFX.WHITE_NOISE:
                return "whiteNoise";
            case SoundManagerValvatix.TypeOfSFX.PAUSE_SOUND:
                return "pauseSound";
            case SoundManagerValvatix.TypeOfSFX.PAUSE_CLOSE:
                return "pauseBackSound";
            case SoundManagerValvatix.TypeOfSFX.BATARANG_SHOOT:
                return "batarangShoot";
            case SoundManagerValvatix.TypeOfSFX.MINIGUN_SHOOT:
                return "minigunSingleShoot";
            case SoundManagerValvatix.TypeOfSFX.UZI_SHOOT:
                return "uziShoot";
            // Every key except NO_SOUND has its own case, so only NO_SOUND, or a cast integer
            // outside the enum, returns this string.
            default:
                return "no such type";
        }
    }

    /// <summary>
    /// Turns a key's category into the cap name used by PlayCappedSFX. For example, DEATH maps to
    /// PLAYER_DEATH and then to "PlayerDeath", and FLYING maps to MOVEMENT_EFFECTS and then to
    /// "MovementEffects".
    /// </summary>
    private string GetCategoryString(SoundManagerValvatix.TypeOfSFX _type)
    {
        switch (GetSFX_Category(_type))
        {
            case SoundManagerValvatix.SFX_Category.GUI:
                return "GUI";
            case SoundManagerValvatix.SFX_Category.PLAYER_DEATH:
                return "PlayerDeath";
            case SoundManagerValvatix.SFX_Category.WEAPON_SOUNDS:
                return "Weapons";
            case SoundManagerValvatix.SFX_Category.BACKGROUND:
                return "Background";
            case SoundManagerValvatix.SFX_Category.FLAMETHROWERS:
                return "FlameThrowers";
            case SoundManagerValvatix.SFX_Category.APPLAUSE:
                return "Applause";
            case SoundManagerValvatix.SFX_Category.MOVEMENT_EFFECTS:
                return "MovementEffects";
            case SoundManagerValvatix.SFX_Category.PUNCH_EFFECTS:
                return "PunchEffects";
            case SoundManagerValvatix.SFX_Category.MELE_WEAPON_HIT:
                return "MeleHit";
            case SoundManagerValvatix.SFX_Category.ANIMATIONS_SOUNDS:
                return "AnimationSounds";
            case SoundManagerValvatix.SFX_Category.NO_MATCH:
                return "no such weapon";
            // Every category has a case above, so this is reached only by an integer cast outside
            // the SFX_Category values.
            default:
                return "no match";
        }
    }

    /// <summary>
    /// Plays the effect for a key and returns the AudioSource from SoundManager, or null when it is
    /// blocked or has no sound. The volume, float.MaxValue when omitted, is passed through
    /// unchanged to whichever SoundManager call handles the key.
    /// </summary>
    public AudioSource PlaySFX(SoundManagerValvatix.TypeOfSFX type, float volume = float.MaxValue)
    {
        // In the main menu only CLICK_SOUND and WHITE_NOISE can play. This check comes before the
        // mute gate, so POP_LIKE stays silent there even though it is in unmutableSFX.
        if (Singleton.ScenesManager.GetSceneType() == ScenesManager.ESceneType.SCENE_MAIN_MENU
            && type != TypeOfSFX.CLICK_SOUND
            && type != TypeOfSFX.WHITE_NOISE)
        {
            return null;
        }

        // When effects are disabled, a key plays only if it is in unmutableSFX. For example, after
        // DisableSFX, WHITE_NOISE still plays while LASER_SHOOT returns null until the next scene
        // load calls EnableSFX.
        if (ifPlaySFX || unmutableSFX.Contains(type))
        {
            switch (type)
            {
                case TypeOfSFX.LASER_CHARGE_UP:
                case TypeOfSFX.LASER_SHOOT:
                case TypeOfSFX.BASIC_SHOOT:
                case TypeOfSFX.BATARANG_SHOOT:
                case TypeOfSFX.FT_METAL_RATLING:
                case TypeOfSFX.FT_BIG_BURST:
                case TypeOfSFX.FT_SMALL_BURST:
                case TypeOfSFX.CLICK_SOUND:
                case TypeOfSFX.CLICK_PAUSE:
                case TypeOfSFX.PAUSE_CLOSE:
                case TypeOfSFX.TRAIN_HORN:
                case TypeOfSFX.TRAIN_RAILS:
                case TypeOfSFX.COLLECT_SOUND:
                case TypeOfSFX.ELECTRIC_SHOCK:
                case TypeOfSFX.SAW_CUT:
                case TypeOfSFX.SPIKE_HIT:
                case TypeOfSFX.CHANGE_WEAPON:
                case TypeOfSFX.LIGHTSABER_LIGHTMOVE:
                case TypeOfSFX.LIGHTSABER_QUICKMOVE:
                case TypeOfSFX.LIGHTSABER_STEDY:
                case TypeOfSFX.SWORD_MOVE:
                case TypeOfSFX.SWING:
                case TypeOfSFX.PICKAXE_IN:
                case TypeOfSFX.PICKAXE_OUT:
                case TypeOfSFX.DROPPING_THINGS:
                case TypeOfSFX.BOW_SHOT:
                case TypeOfSFX.CATCH:
                case TypeOfSFX.RELOAD_QUICK:
                case TypeOfSFX.RELOAD_SLOW:
                case TypeOfSFX.HEAVY_THROW:
                case TypeOfSFX.HEAVY_CATCH:
                case TypeOfSFX.SWORD_IN:
                case TypeOfSFX.SWORD_OUT:
                case TypeOfSFX.IGNI:
                case TypeOfSFX.FLIPPING_PIZZA_IN:
                case TypeOfSFX.FLIPPING_PIZZA_OUT:
                case TypeOfSFX.REVOLVER:
                case TypeOfSFX.LOTTERY:
                case TypeOfSFX.ITEM_COLLECT:
                case TypeOfSFX.RARE_ITEM_COLLECT:
                case TypeOfSFX.LEGENDARY_ITEM_COLLECT:
                case TypeOfSFX.POP_LIKE:
                case TypeOfSFX.SHINE:
                case TypeOfSFX.CASH_PURCHASE:
                case TypeOfSFX.COLLECT_BOOSTER:
                case TypeOfSFX.WHITE_NOISE:
                case TypeOfSFX.PAUSE_SOUND:
                case TypeOfSFX.MINIGUN_SHOOT:
                case TypeOfSFX.UZI_SHOOT:
                    // Plain one-shot playback by clip name, with the fixed false and 0f arguments
                    // that are shared by every key in this list.
                    return SoundManager.PlaySFX(GetSoundString(type), false, 0f, volume);

                // These keys are played through the capped call, with the category string as the
                // cap key. FLYING_FAST, for example, is capped under "MovementEffects".
                case TypeOfSFX.FLYING_FAST:
                case TypeOfSFX.DEATH:
                case TypeOfSFX.HIT_BASIC_BACKGROUND:
                    return SoundManager.PlayCappedSFX(GetSoundString(type), GetCategoryString(type), volume);
                
                // For these keys the name is first passed to SoundManager.LoadFromGroup, and its
                // result, not the name, goes to the capped call. HIT_CHARACTER, for example, loads
                // from "PunchEffects" and is capped under "PunchEffects".
                case TypeOfSFX.HIT_CHARACTER:
                case TypeOfSFX.APPLAUSE:
                case TypeOfSFX.FLYING:
                case TypeOfSFX.MELE_HIT_WEAPON:
                    return SoundManager.PlayCappedSFX(SoundManager.LoadFromGroup(GetSoundString(type)), GetCategoryString(type), volume);

                // This is the only key played with true as the second argument, unlike the plain
                // branch above.
                case TypeOfSFX.GLOW_STUN_MACE:
                    return SoundManager.PlaySFX(GetSoundString(type), true, 0f, volume);

                // This key never produces sound and returns null like a blocked key, so callers
                // must accept a null AudioSource.
                case TypeOfSFX.NO_SOUND:
                    return null;

                default:
                    return null;
            }
        }

        return null;
    }


    /// <summary>
    /// Runs each frame and adds the frame's elapsed time to backGroundCD.
    /// </summary>
    public void Update()
    {
          backGroundCD += Time.deltaTime;
    }


    /// <summary>
    /// Sets up the manager once. It subscribes to scene loads so that effects are re-enabled on
    /// each scene, applies the default volumes, builds the unmutable list and listens for profile
    /// refreshes.
    /// </summary>
    protected override void InitInternal()
    {
        base.InitInternal();
        Singleton.ScenesManager.OnSceneLoad += EnableSFX;
        SoundManager.SetVolumeMusic(musicVolume);
        SoundManager.SetVolumeSFX(sfxVolume);
        // The list is created here and nowhere else, so a PlaySFX call with ifPlaySFX false before
        // this line would reach a null list.
        unmutableSFX = new List<TypeOfSFX>();
        unmutableSFX.Add(TypeOfSFX.POP_LIKE);
        unmutableSFX.Add(TypeOfSFX.WHITE_NOISE);
        // From now on, every profile refresh re-applies the stored mute flags to SoundManager.
        Singleton.DataManager.ProfileManager.OnProfileDataRefresh += OnProfileDataRefresh;
    }

    /// <summary>
    /// Removes both handlers that InitInternal added before the base teardown runs, so neither
    /// event keeps calling into this object.
    /// </summary>
    protected override void DeinitInternal()
    {
        Singleton.ScenesManager.OnSceneLoad -= EnableSFX;
        Singleton.DataManager.ProfileManager.OnProfileDataRefresh -= OnProfileDataRefresh;
        base.DeinitInternal();
    }

    /// <summary>
    /// Ignores its argument and reads the mute flags from the profile viewer instead, then mirrors
    /// them onto SoundManager's music and effect channels.
    /// </summary>
    private void OnProfileDataRefresh(DataManager.ProfileDataManager.ProfileData profileData)
    {
        SoundManager.MuteMusic(Singleton.DataManager.ProfileManager.Viewer.IsMusicMuted());
        SoundManager.MuteSFX(Singleton.DataManager.ProfileManager.Viewer.IsSFXMuted());
    }

    /// <summary>
    /// Both parameters are ignored. Any scene load turns effects back on.
    /// </summary>
    public void EnableSFX(ScenesManager.ESceneType scene, 
                          ScenesManager.LevelStatePhase phase)
    {
        ifPlaySFX = true;
    }

    /// <summary>
    /// Turns off effects until the next scene load. Keys in unmutableSFX are not affected.
    /// </summary>
    public void DisableSFX()
    {
        ifPlaySFX = false;
    }

    /// <summary>
    /// Starts the menu music through the singleton instance instead of calling it on this object
    /// directly.
    /// </summary>
    void OnBattleSceneExit()
    {
        Singleton.SoundManagerValvatix.PlayMenuMusic();
    }

    /// <summary>
    /// Temporary mute that does not write to the profile. It touches only the channels that the
    /// profile has left unmuted.
    /// </summary>
    public void Mute()
    {
        if (Singleton.DataManager.ProfileManager.Viewer.IsMusicMuted() == false)
            SoundManager.MuteMusic(true);

        if (Singleton.DataManager.ProfileManager.Viewer.IsSFXMuted() == false)
            SoundManager.MuteSFX(true);
    }

    /// <summary>
    /// Undoes Mute under the same profile checks, so a channel the player muted in the profile
    /// stays muted. If music is muted in the profile and effects are not, only effects are unmuted.
    /// </summary>
    public void UnMute()
    {
        if (Singleton.DataManager.ProfileManager.Viewer.IsMusicMuted() == false)
            SoundManager.MuteMusic(false);

        if (Singleton.DataManager.ProfileManager.Viewer.IsSFXMuted() == false)
            SoundManager.MuteSFX(false);
    }

    /// <summary>
    /// Mutes music and saves the choice to the profile, which Mute, UnMute and OnProfileDataRefresh
    /// then read.
    /// </summary>
    public void MuteMusic()
    {
        SoundManager.MuteMusic();
        Singleton.DataManager.ProfileManager.Writer.SetMusicMuted(true);
    }

    /// <summary>
    /// Mutes effects and saves the choice to the profile. The saved flag makes Mute and UnMute
    /// leave the effects channel alone.
    /// </summary>
    public void MuteSFX()
    {
        SoundManager.MuteSFX();
        Singleton.DataManager.ProfileManager.Writer.SetSFXMuted(true);
    }

    /// <summary>
    /// Unmutes music in SoundManager and clears the saved flag, so Mute and UnMute control music
    /// again.
    /// </summary>
    public void UnmuteMusic()
    {
        SoundManager.MuteMusic(false);
        Singleton.DataManager.ProfileManager.Writer.SetMusicMuted(false);
    }

    /// <summary>
    /// Unmutes effects and clears the saved flag, so Mute and UnMute control the effects channel
    /// again.
    /// </summary>
    public void UnmuteSFX()
    {
        SoundManager.MuteSFX(false);
        Singleton.DataManager.ProfileManager.Writer.SetSFXMuted(false);
    }

    /// <summary>
    /// Forwards the value straight to SoundManager. The sfxVolume field keeps its starting value.
    /// </summary>
    public void SetVolumeSFX(float _volume)
    {
        SoundManager.SetVolumeSFX(_volume);
    }

    /// <summary>
    /// Forwards the value straight to SoundManager. The musicVolume field is not updated.
    /// </summary>
    public void SetVolumeMusic(float _volume)
    {
        SoundManager.SetVolumeMusic(_volume);
    }

    public void StopMusic()
    {
        SoundManager.StopMusic();       
    }
    public void StopSFX()
    {
        SoundManager.StopSFX();
    }

    public void Pause()
    {
        SoundManager.Pause();
    }

    /// <summary>
    /// Starts the music connection named "menuScene". PlayBattleMusic does the same with
    /// "battleGUIScene".
    /// </summary>
    public void PlayMenuMusic()
    {
        SoundManager.PlayConnection("menuScene", false, 0);
    }

    public void PlayBattleMusic()
    {
        SoundManager.PlayConnection("battleGUIScene", false, 0);
    }

    /// <summary>
    /// Reports SoundManager's current state, which after Mute can differ from the flag stored in
    /// the profile.
    /// </summary>
    public bool IsMusicMuted()
    {
        return SoundManager.IsMusicMuted();
    }

    public bool IsSFXMuted()
    {
        return SoundManager.IsSFXMuted();
    }
}
