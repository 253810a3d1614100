using System;
using CIGEnums;
using IXBERO.Core;

/// <summary>
/// Plays the game's music and sound effects, as the settings allow.
/// </summary>
public class CIGAudioManager : SingletonMonobehaviour<CIGAudioManager>
{
    public void PlayAudioClip(AudioClipType clip)
    {
        throw new NotImplementedException();
    }

    public void EnableMusic(bool enable)
    {
        throw new NotImplementedException();
    }

    public void EnableSFX(bool enable)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Silences all sound, e.g. while an ad plays; Unmute brings back what the settings allow.
    /// </summary>
    public void Mute()
    {
        throw new NotImplementedException();
    }

    public void Unmute()
    {
        throw new NotImplementedException();
    }
}
