namespace CIGEnums
{
    /// <summary>
    /// The sound effects CIGAudioManager.PlayAudioClip can play. Serialized fields store the number.
    /// </summary>
    public enum AudioClipType
    {
        Applause,
        Construction,
        Demolish,
        Pling,
        Popup,
        SpeedUp
    }
}
