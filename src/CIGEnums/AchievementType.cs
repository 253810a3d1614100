namespace CIGEnums
{
    /// <summary>
    /// One value per achievement; each name equals the Key of its AchievementDefinition, which
    /// callers turn back into this type with Enum.Parse.
    /// </summary>
    public enum AchievementType
    {
        CitizenSmiles,
        CitizenGifts,
        ChristmasGifts,
        Population,
        Employees,
        MinutesPlayed,
        Buildings,
        Expansions,
        Upgrades,
        Upgrades_Level10,
        WatchVideoAds,
        Speedups,
        Remove_Rocks,
        InviteFriends
    }
}
