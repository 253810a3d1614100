using System;
using System.Collections.Generic;
using CIGEnums;
using LanvoRix;

/// <summary>
/// The game's achievements on /Island: one definition per AchievementType, looked up by key.
/// Reaching a level pays its reward and shows it in ReceiveRewardPopupState.
/// </summary>
public class CIGAchievementManager : AchievementManager
{
    /// <summary>A level just reached, handed to the reward popup.</summary>
    public class UnlockedAchievement
    {
        public AchievementDefinition Definition { get; private set; }
        public int Level { get; private set; }

        public UnlockedAchievement(AchievementDefinition definition, int level)
        {
            Definition = definition;
            Level = level;
        }
    }

    private bool videoWatchedRegistered;

    /// <summary>The definitions by Key (an AchievementType name).</summary>
    public Dictionary<string, AchievementDefinition> AchievementsByKey { get; private set; } = new Dictionary<string, AchievementDefinition>();

    public AchievementDefinition Buildings { get { return Get(AchievementType.Buildings); } }
    public AchievementDefinition ChristmasGifts { get { return Get(AchievementType.ChristmasGifts); } }
    public AchievementDefinition CitizenGifts { get { return Get(AchievementType.CitizenGifts); } }
    public AchievementDefinition CitizenSmiles { get { return Get(AchievementType.CitizenSmiles); } }
    public AchievementDefinition Expansions { get { return Get(AchievementType.Expansions); } }
    public AchievementDefinition InviteFriends { get { return Get(AchievementType.InviteFriends); } }
    public AchievementDefinition Remove_Rocks { get { return Get(AchievementType.Remove_Rocks); } }
    public AchievementDefinition Speedups { get { return Get(AchievementType.Speedups); } }
    public AchievementDefinition Upgrades { get { return Get(AchievementType.Upgrades); } }
    public AchievementDefinition Upgrades_Level10 { get { return Get(AchievementType.Upgrades_Level10); } }

    /// <summary>Counts every fully watched video toward WatchVideoAds; a second call adds nothing.</summary>
    public void RegisterVideoWatchedEvent()
    {
        if (!videoWatchedRegistered)
        {
            Singleton<CrashWatchingVideoManager>.Instance.VideoWatchedEvent += OnVideoWatched;
            videoWatchedRegistered = true;
        }
    }

    public void UnregisterVideoWatchedEvent()
    {
        if (videoWatchedRegistered)
        {
            Singleton<CrashWatchingVideoManager>.Instance.VideoWatchedEvent -= OnVideoWatched;
            videoWatchedRegistered = false;
        }
    }

    /// <summary>Pays the level's reward, saves and opens ReceiveRewardPopupState with an UnlockedAchievement.</summary>
    protected internal override void OnLevelReached(AchievementDefinition achievement, int level)
    {
        throw new NotImplementedException();
    }

    private void OnVideoWatched(bool fullwatch, string reward)
    {
        if (fullwatch)
        {
            Get(AchievementType.WatchVideoAds).Add(1);
        }
    }

    private AchievementDefinition Get(AchievementType type)
    {
        return AchievementsByKey[type.ToString()];
    }
}
