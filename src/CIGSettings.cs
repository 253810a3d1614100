/*
 * Serves player settings from a single shared instance, reading and writing them in the root
 * dictionary of the Player storage lifecycle under fixed string keys. When a key is absent,
 * boolean settings default to true and the language defaults to English's id. The music and
 * sound-effect setters also pass the value to the audio manager when it is available. The language
 * setter updates localization and the formatter's locale, and the Christmas setter raises
 * ChristmasSettingChanged. IsChristmas combines the stored switch with a calendar check on local
 * time.
 */
using UnityEngine;
using System;

using IXBERO.Storage;
using LanvoRix;
using IXBERO.Audio;
using IXBERO.Core;

#region Class CIGSettings
public class CIGSettings
{
    /// <summary>
    /// Created eagerly once; the private constructor keeps other code from making more instances.
    /// </summary>
    private static CIGSettings instance = new CIGSettings();

    public const string MusicEnabledKey = "MusicEnabled";
    public const string SoundEffectsEnabledKey = "SoundEffectsEnabled";
    public const string NotificationsEnabledKey = "NotificationsEnabled";
    public const string ChristmasEnabledKey = "ChristmasEnabled";
    public const string LanguageKey = "Language";

    public event EventHandler ChristmasSettingChanged;

    public static CIGSettings Instance
    {
        get
        {
            return instance;
        }
    }

    public bool MusicEnabled
    {
        get
        {
            return GetBool(MusicEnabledKey, true);
        }
        set
        {
            // Storage is written only when the value changes, but the audio manager is still told
            // on every assignment, so assigning the same value reapplies it.
            if (value != MusicEnabled)
            {
                SetBool(MusicEnabledKey, value);
            }

            if (CIGAudioManager.IsAvailable)
            {
                CIGAudioManager.Instance.EnableMusic(value);
            }
        }
    }

    public bool SoundEffectsEnabled
    {
        get
        {
            return GetBool(SoundEffectsEnabledKey, true);
        }
        set
        {
            if (value != SoundEffectsEnabled)
            {
                SetBool(SoundEffectsEnabledKey, value);
            }

            if (CIGAudioManager.IsAvailable)
            {
                CIGAudioManager.Instance.EnableSFX(value);
            }
        }
    }

    public bool NotificationsEnabled
    {
        get
        {
            return GetBool(NotificationsEnabledKey, true);
        }
        set
        {
            SetBool(NotificationsEnabledKey, value);
        }
    }

    public CIGEnums.Language Language
    {
        get
        {
            // The stored id is resolved through Language.Get; with no stored id, English's id is
            // used.
            return CIGEnums.Language.Get(GetString(LanguageKey, CIGEnums.Language.English.Id));
        }
        set
        {
            SetString(LanguageKey, value.Id);
            Localization.language = value.Name;
			Formatter.Instance.Reset(value.LocaleIdentifier);
        }
    }

    public bool ChristmasSettingEnabled
    {
        get
        {
            return GetBool(ChristmasEnabledKey, true);
        }
        set
        {
            // The event fires on every assignment, even when the value did not change.
            SetBool(ChristmasEnabledKey, value);
            if (ChristmasSettingChanged != null)
            {
                ChristmasSettingChanged(this, new EventArgs());
            }
        }
    }

    public bool IsChristmas
    {
        get
        {
            return ChristmasSettingEnabled && IsChristmasTime;
        }
    }

    // Check if it is christmas season
    // Between December and January (December -> Jan 04 00:00 local time)
    public bool IsChristmasTime
    {
        get
        {
            // Uses local time: true for all of December and for January 1 to 3, so January 4 gives
            // false.
            return System.DateTime.Now.Month == 12 || (System.DateTime.Now.Month == 1 && System.DateTime.Now.Day < 4);
        }
    }

    #region Private methodss
    private CIGSettings()
    {

    }

    private bool GetBool(string key, bool defaultValue)
    {
        object val;
        if (IXBERO.Storage.Storage.Get(StorageLifecycle.Player).Root.TryGetValue(key, out val))
        {
            // The default is used only when the key is absent; a stored value that is not a bool
            // makes this cast throw.
            return (bool)val;
        }
        return defaultValue;
    }

    private void SetBool(string key, bool value)
    {
        IXBERO.Storage.Storage.Get(StorageLifecycle.Player).Root[key] = value;
    }

    private string GetString(string key, string defaultValue)
    {
        object val;
        if (IXBERO.Storage.Storage.Get(StorageLifecycle.Player).Root.TryGetValue(key, out val))
        {
            return (string)val;
        }
        return defaultValue;
    }

    private void SetString(string key, string value)
    {
        IXBERO.Storage.Storage.Get(StorageLifecycle.Player).Root[key] = value;
    }
    #endregion
}
#endregion
