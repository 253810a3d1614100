using System;
using System.Collections.Generic;
using CIGEnums;
using IXBERO.Storage;
using LanvoRix;

/// <summary>
/// The game's achievements on /Island: one definition per AchievementType, looked up by key.
/// Reaching a level pays its reward, marks the achievement not shown and shows it in
/// ReceiveRewardPopupState. Progress (value and shown) lives in the Game storage under
/// "Achievements" → key. Population, Employees and MinutesPlayed follow the game state's
/// Population, Employees and TotalMinutesPlayed (their highest value); every fully watched video
/// counts toward WatchVideoAds from the start. An achievement is active until its last level is
/// reached; CitizenGifts and ChristmasGifts only during Christmas (CIGSettings.IsChristmas).
/// SortedAchievements: active first, then by progress toward the next level (highest first),
/// then in the order of definitions.
/// </summary>
public class CIGAchievementManager : AchievementManager
{
    private const string StorageKey = "Achievements";

    /// <summary>
    /// The definitions, one per AchievementType (filled from Resources/Achievements.json).
    /// </summary>
    public AchievementDefinition[] definitions = new AchievementDefinition[0];

    private bool loading;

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

    /// <summary>
    /// Takes over the definitions with their saved progress, so they are ready before the HUD
    /// starts.
    /// </summary>
    private void Awake()
    {
        SetAchievements(new List<AchievementDefinition>(definitions));
        Dictionary<string, object> saved = Saved;
        loading = true;
        foreach (AchievementDefinition achievement in definitions)
        {
            AchievementsByKey[achievement.Key] = achievement;
            object stored;
            Dictionary<string, object> values = saved.TryGetValue(achievement.Key, out stored)
                ? (Dictionary<string, object>)stored
                : new Dictionary<string, object>();
            object value;
            achievement.Value = values.TryGetValue("value", out value) ? (float)value : 0f;
            object shown;
            achievement.Shown = values.TryGetValue("shown", out shown) && (bool)shown;
        }
        loading = false;
        UpdateActive();
        UpdateOrder();
    }

    private void Start()
    {
        CIGGameState gameState = CIGGameState.Instance;
        gameState.ValueChanged += GameStateValueChanged;
        CIGSettings.Instance.ChristmasSettingChanged += OnChristmasSettingChanged;
        RegisterVideoWatchedEvent();
        Follow(AchievementType.Population, gameState.Population);
        Follow(AchievementType.Employees, gameState.Employees);
        Follow(AchievementType.MinutesPlayed, gameState.TotalMinutesPlayed);
    }

    private void OnDestroy()
    {
        if (CIGGameState.IsAvailable)
        {
            CIGGameState.Instance.ValueChanged -= GameStateValueChanged;
        }
        CIGSettings.Instance.ChristmasSettingChanged -= OnChristmasSettingChanged;
        UnregisterVideoWatchedEvent();
    }

    /// <summary>Pays the level's reward, saves and opens ReceiveRewardPopupState with an UnlockedAchievement.</summary>
    protected internal override void OnLevelReached(AchievementDefinition achievement, int level)
    {
        CIGGameState.Instance.EarnCurrencies(achievement.GetLevel(level).Reward);
        achievement.Shown = false;
        Save(achievement);
        PopupManager popupManager = PopupManager.Instance;
        if (popupManager != null)
        {
            UnlockedAchievement unlocked = new UnlockedAchievement(achievement, level);
            popupManager.RequestPopup<ReceiveRewardPopupState>(state => ((ReceiveRewardPopupState)state).Achievement = unlocked);
        }
    }

    protected internal override void OnValueChanged(AchievementDefinition achievement)
    {
        Save(achievement);
        UpdateActive();
        UpdateOrder();
    }

    protected internal override void OnShownChanged(AchievementDefinition achievement)
    {
        base.OnShownChanged(achievement);
        Save(achievement);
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

    private static Dictionary<string, object> Saved
    {
        get { return Storage.Get(StorageLifecycle.Game).GetDictionary(StorageKey); }
    }

    private void Save(AchievementDefinition achievement)
    {
        if (loading)
        {
            return;
        }
        Dictionary<string, object> values = new Dictionary<string, object>();
        values["value"] = achievement.Value;
        values["shown"] = achievement.Shown;
        Saved[achievement.Key] = values;
    }

    private void GameStateValueChanged(string key, object oldValue, object newValue)
    {
        CIGGameState gameState = CIGGameState.Instance;
        if (key == "Population")
        {
            Follow(AchievementType.Population, gameState.Population);
        }
        else if (key == "Employees")
        {
            Follow(AchievementType.Employees, gameState.Employees);
        }
        else if (key == "TotalMinutesPlayed")
        {
            Follow(AchievementType.MinutesPlayed, gameState.TotalMinutesPlayed);
        }
    }

    /// <summary>
    /// Raises the achievement to a counter's value; a counter going down takes nothing back.
    /// </summary>
    private void Follow(AchievementType type, long value)
    {
        AchievementDefinition achievement = Get(type);
        if (value > achievement.Value)
        {
            achievement.Add((int)(value - (long)achievement.Value));
        }
    }

    private void OnChristmasSettingChanged(object sender, EventArgs args)
    {
        UpdateActive();
        UpdateOrder();
    }

    private bool ShouldBeActive(AchievementDefinition achievement)
    {
        if (achievement.Completed)
        {
            return false;
        }
        if (achievement.Key == AchievementType.ChristmasGifts.ToString() || achievement.Key == AchievementType.CitizenGifts.ToString())
        {
            return CIGSettings.Instance.IsChristmas;
        }
        return true;
    }

    private void UpdateActive()
    {
        List<AchievementDefinition> changed = new List<AchievementDefinition>();
        foreach (AchievementDefinition achievement in Achievements)
        {
            bool active = ShouldBeActive(achievement);
            if (achievement.IsActive != active)
            {
                achievement.IsActive = active;
                changed.Add(achievement);
            }
        }
        if (changed.Count > 0)
        {
            RaiseAchievementsActiveChanged(changed);
        }
    }

    private void UpdateOrder()
    {
        List<AchievementDefinition> sorted = new List<AchievementDefinition>(Achievements);
        // List.Sort is not stable, so equal entries keep the definitions' order through the index.
        sorted.Sort((a, b) =>
        {
            if (a.IsActive != b.IsActive)
            {
                return a.IsActive ? -1 : 1;
            }
            int byProgress = Progress(b).CompareTo(Progress(a));
            return byProgress != 0 ? byProgress : Achievements.IndexOf(a).CompareTo(Achievements.IndexOf(b));
        });
        for (int i = 0; i < sorted.Count; i++)
        {
            if (i >= SortedAchievements.Count || SortedAchievements[i] != sorted[i])
            {
                SortedAchievements = sorted;
                RaiseAchievementOrderChanged();
                return;
            }
        }
    }

    /// <summary>
    /// How far the value has come toward the next level's target, 0 to 1 (1 when completed).
    /// </summary>
    private static float Progress(AchievementDefinition achievement)
    {
        if (achievement.Completed)
        {
            return 1f;
        }
        float target = achievement.Levels[achievement.Level].Target;
        return target > 0f ? achievement.Value / target : 1f;
    }
}
