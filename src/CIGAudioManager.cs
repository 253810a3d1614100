using CIGEnums;
using IXBERO.Core;
using UnityEngine;

/// <summary>
/// Plays the game's music and sound effects, as the settings allow: each AudioClipType plays its
/// clip (clips, indexed by the type) through the manager's AudioSource.
/// </summary>
public class CIGAudioManager : SingletonMonobehaviour<CIGAudioManager>
{
    /// <summary>
    /// One clip per AudioClipType, in the order of its values.
    /// </summary>
    public AudioClip[] clips = new AudioClip[0];

    /// <summary>
    /// The game's music, looped while music is on and sound is not muted.
    /// </summary>
    public AudioClip music;

    private AudioSource _source;
    private AudioSource _musicSource;

    public bool MusicEnabled { get; private set; }

    public bool SFXEnabled { get; private set; }

    /// <summary>
    /// True between Mute and Unmute.
    /// </summary>
    public bool Muted { get; private set; }

    /// <summary>
    /// Plays the clip once, unless effects are off or all sound is muted.
    /// </summary>
    public void PlayAudioClip(AudioClipType clip)
    {
        if (!SFXEnabled || Muted || (int)clip >= clips.Length)
        {
            return;
        }
        if (_source == null)
        {
            _source = gameObject.AddComponent<AudioSource>();
        }
        _source.PlayOneShot(clips[(int)clip]);
    }

    public void EnableMusic(bool enable)
    {
        MusicEnabled = enable;
        UpdateMusic();
    }

    public void EnableSFX(bool enable)
    {
        SFXEnabled = enable;
    }

    /// <summary>
    /// Silences all sound, e.g. while an ad plays; Unmute brings back what the settings allow.
    /// </summary>
    public void Mute()
    {
        Muted = true;
        UpdateMusic();
    }

    public void Unmute()
    {
        Muted = false;
        UpdateMusic();
    }

    private void UpdateMusic()
    {
        if (_musicSource == null)
        {
            _musicSource = gameObject.AddComponent<AudioSource>();
            _musicSource.clip = music;
            _musicSource.loop = true;
        }
        bool play = MusicEnabled && !Muted;
        if (play && !_musicSource.isPlaying)
        {
            _musicSource.Play();
        }
        else if (!play && _musicSource.isPlaying)
        {
            _musicSource.Stop();
        }
    }
}
