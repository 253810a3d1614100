using CIGEnums;
using IXBERO.Core;

/// <summary>
/// Plays the game's music and sound effects, as the settings allow. Sound is a blank placeholder
/// here: it keeps what the settings and the ads switch on and off, and a played clip makes no
/// sound.
/// </summary>
public class CIGAudioManager : SingletonMonobehaviour<CIGAudioManager>
{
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
    }

    public void EnableMusic(bool enable)
    {
        MusicEnabled = enable;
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
    }

    public void Unmute()
    {
        Muted = false;
    }
}
