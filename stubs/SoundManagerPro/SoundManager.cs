// Stand-in for SoundManagerPro's SoundManager: keeps volumes, mute and pause flags, plays the connection (a level's
// music) and each effect on its own AudioSource with a placeholder clip named after it, and prints what it does.
using System.Collections.Generic;
using UnityEngine;

public static class SoundManager
{
    private const float SfxClipLength = 1f;

    private static float _volumeMusic = 1f;
    private static float _volumeSFX = 1f;
    private static bool _muted;
    private static bool _musicMuted;
    private static bool _sfxMuted;
    private static readonly HashSet<AudioSource> _paused = new HashSet<AudioSource>();
    private static AudioSource _music;
    private static Host _host;
    private static readonly List<AudioSource> _sfx = new List<AudioSource>();
    private static readonly Dictionary<string, AudioSource> _capped = new Dictionary<string, AudioSource>();

    // Returns the effect's AudioSource, or null when nothing plays.
    public static AudioSource PlaySFX(string clipName, bool looping, float delay, float volume)
    {
        // delay is ignored in this stub and the effect starts at once, whereas SoundManagerPro
        // waits that many seconds before playing it.
        return Play(new AudioClip(clipName, SfxClipLength), looping, volume);
    }

    // Plays only when no effect of the same cap id is still playing; otherwise returns null.
    public static AudioSource PlayCappedSFX(string clipName, string cappedID, float volume)
    {
        return PlayCappedSFX(new AudioClip(clipName, SfxClipLength), cappedID, volume);
    }

    public static AudioSource PlayCappedSFX(AudioClip clip, string cappedID, float volume)
    {
        AudioSource playing;
        if (_capped.TryGetValue(cappedID, out playing) && playing != null && playing.isPlaying)
        {
            return null;
        }
        AudioSource source = Play(clip, false, volume);
        _capped[cappedID] = source;
        return source;
    }

    // A clip of the group (the group's placeholder).
    public static AudioClip LoadFromGroup(string group)
    {
        // This stub always returns a new one-second clip named after the group, whereas
        // SoundManagerPro returns one of the clips loaded into that group.
        return new AudioClip(group, SfxClipLength);
    }

    public static void PlayConnection(string levelName, bool immediately, int trackIndex)
    {
        Debug.Log("[SoundManager] PlayConnection " + levelName);
        if (_music == null)
        {
            GameObject go = new GameObject("Music");
            go.transform.SetParent(GetHost().transform);
            _music = go.AddComponent<AudioSource>();
            _music.loop = true;
        }
        _music.clip = new AudioClip(levelName, SfxClipLength);
        ApplyMusic();
        _music.Play();
        _paused.Remove(_music);
    }

    public static void StopMusic()
    {
        Debug.Log("[SoundManager] StopMusic");
        if (_music != null)
        {
            _music.Stop();
        }
    }

    public static void StopSFX()
    {
        Debug.Log("[SoundManager] StopSFX");
        foreach (AudioSource source in _sfx)
        {
            if (source != null)
            {
                source.Stop();
                Object.Destroy(source.gameObject);
            }
        }
        _sfx.Clear();
        _capped.Clear();
    }

    // Pauses every sound playing now.
    public static void Pause()
    {
        Debug.Log("[SoundManager] Pause");
        foreach (AudioSource source in AllSources())
        {
            if (source.isPlaying)
            {
                source.Pause();
                _paused.Add(source);
            }
        }
    }

    public static void SetVolumeMusic(float volume)
    {
        Debug.Log("[SoundManager] SetVolumeMusic " + volume);
        _volumeMusic = Mathf.Clamp01(volume);
        ApplyMusic();
    }

    public static void SetVolumeSFX(float volume)
    {
        Debug.Log("[SoundManager] SetVolumeSFX " + volume);
        _volumeSFX = Mathf.Clamp01(volume);
    }

    // Without an argument each of these toggles; every form returns the new state.
    public static bool Mute()
    {
        return Mute(!_muted);
    }

    public static bool Mute(bool toggle)
    {
        Debug.Log("[SoundManager] Mute " + toggle);
        _muted = toggle;
        ApplyMute();
        return _muted;
    }

    public static bool MuteMusic()
    {
        return MuteMusic(!_musicMuted);
    }

    public static bool MuteMusic(bool toggle)
    {
        Debug.Log("[SoundManager] MuteMusic " + toggle);
        _musicMuted = toggle;
        ApplyMute();
        return _musicMuted;
    }

    public static bool MuteSFX()
    {
        return MuteSFX(!_sfxMuted);
    }

    public static bool MuteSFX(bool toggle)
    {
        Debug.Log("[SoundManager] MuteSFX " + toggle);
        _sfxMuted = toggle;
        ApplyMute();
        return _sfxMuted;
    }

    public static bool IsMuted()
    {
        return _muted;
    }

    public static bool IsMusicMuted()
    {
        return _musicMuted;
    }

    public static bool IsSFXMuted()
    {
        return _sfxMuted;
    }

    public static void ResetStub()
    {
        _volumeMusic = 1f;
        _volumeSFX = 1f;
        _muted = false;
        _musicMuted = false;
        _sfxMuted = false;
        _paused.Clear();
        _music = null;
        _host = null;
        _sfx.Clear();
        _capped.Clear();
    }

    // float.MaxValue as volume means the effect's own full volume.
    private static AudioSource Play(AudioClip clip, bool looping, float volume)
    {
        Debug.Log("[SoundManager] PlaySFX " + clip.name + (looping ? " (loop)" : string.Empty));
        GameObject go = new GameObject("SFX " + clip.name);
        go.transform.SetParent(GetHost().transform);
        AudioSource source = go.AddComponent<AudioSource>();
        source.clip = clip;
        source.loop = looping;
        source.volume = (volume == float.MaxValue ? 1f : volume) * _volumeSFX;
        source.mute = _muted || _sfxMuted;
        source.Play();
        _sfx.Add(source);
        return source;
    }

    private static void ApplyMusic()
    {
        if (_music != null)
        {
            _music.volume = _volumeMusic;
            _music.mute = _muted || _musicMuted;
        }
    }

    private static void ApplyMute()
    {
        ApplyMusic();
        foreach (AudioSource source in _sfx)
        {
            if (source != null)
            {
                source.mute = _muted || _sfxMuted;
            }
        }
    }

    private static List<AudioSource> AllSources()
    {
        List<AudioSource> result = _sfx.FindAll(s => s != null);
        if (_music != null)
        {
            result.Add(_music);
        }
        return result;
    }

    private static GameObject GetHost()
    {
        if (_host == null)
        {
            GameObject go = new GameObject("SoundManager");
            Object.DontDestroyOnLoad(go);
            _host = go.AddComponent<Host>();
        }
        return _host.gameObject;
    }

    // The manager's object: effects that have ended or were stopped are removed, as the pool recycles them.
    private class Host : MonoBehaviour
    {
        private void Update()
        {
            for (int i = _sfx.Count - 1; i >= 0; --i)
            {
                AudioSource source = _sfx[i];
                if (source == null)
                {
                    _sfx.RemoveAt(i);
                }
                else if (!source.isPlaying && !_paused.Contains(source))
                {
                    _sfx.RemoveAt(i);
                    Object.Destroy(source.gameObject);
                }
            }
        }
    }
}
