namespace CIGEnums
{
    /// <summary>
    /// The reward icon that floats up from the island (IconManager.Show); IconManager.Plings maps
    /// each value to a sprite name.
    /// </summary>
    public enum PlingType
    {
        Cash_Green,
        Gold,
        XP,
        Smiley,
        Gift
    }
}
