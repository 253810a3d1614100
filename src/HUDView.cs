/*
 * Main in-game HUD that shows level, currencies, happiness, population, jobs and power as labels
 * with progress bars, and manages the achievement button row, the sale icon and the tutorial
 * arrow. Every click handler forwards to the HUDState held in State; the currency and sale
 * handlers first send a tracking event. The Update methods are given values from outside and only
 * write widgets. UpdateAchievements picks which regular achievement buttons show and orders all of
 * them by renaming their objects before repositioning Grid, using GetButtonFor as the shared
 * lookup by achievement type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using IXBERO.Core;
using LanvoRix;

public class HUDView : GUIView
{
    /// <summary>
    /// Upper bound on shown achievement buttons in UpdateAchievements; one slot is given up for
    /// each of the video, invite and Christmas buttons when they are present.
    /// </summary>
    public const int MAX_VISIBLE_ACHIEVEMENTS = 6;

    public UILabel LevelLabel;
    public UILabel LevelProgressLabel;
    public UILabel MoneyLabel;
    public UILabel GoldLabel;
    public UILabel HappynessLabel;
    public UILabel PopulationLabel;
    public UILabel JobsLabel;
    public UILabel PowerLabel;

    public UIProgressBar LevelProgressbar;
    public UIProgressBar MoneyProgressbar;
    public UIProgressBar GoldProgressbar;
    public UIProgressBar HappynessProgressbar;
    public UIProgressBar PopulationProgressbar;
    public UIProgressBar JobsProgressbar;
    public UIProgressBar PowerProgressbar;
    public UISprite HappynessSprite;
    public UISprite PowerSprite;

    public UIGridPivot Grid;
    /// <summary>
    /// Searched in order by GetButtonFor, where the first button with a matching Achievement wins.
    /// </summary>
    public AchievementButton[] AchievementButtons;
    /// <summary>
    /// Anchors for the attention arrow, indexed by ShowArrowAboveButtonIndex.
    /// </summary>
    public UIWidget[] TutorialButtons;
    public GameObject QuitTutorialButton;
    public UIWidget AttentionArrow;

    /***Deals***/
    public UIButton SaleIcon;
    public UILabel SaleLabel;

    [SerializeField] private GameObject facebookButton;
    [SerializeField] private GameObject timewarpButton;
    [SerializeField] private GameObject sspButton;
    [SerializeField] private GameObject leaderboardsButton;

    public override bool ShouldPlayOpenPopupSfx
    {
        // Returning false means opening the HUD plays no popup sound.
        get { return false; }
    }

    public override void Open()
    {
        base.Open();
        // The Christmas achievement button is toggled on every open so it follows the current
        // IsChristmas setting.
        this.SetChristmasButton();
    }

    public void OnAddCurrencyClicked()
    {
        // Both currency bars open the same popup; only the tracked click label differs.
        LanvoRix.Singleton<LanvoRix.Tracking.Trackers>.Instance.Track(new LanvoRix.Tracking.TimedClick("Currency menu", "Cash currency bar"));
        (this.State as HUDState).OpenCurrencyPopup();
    }

    public void OnAddGoldClicked()
    {
        LanvoRix.Singleton<LanvoRix.Tracking.Trackers>.Instance.Track(new LanvoRix.Tracking.TimedClick("Currency menu", "Gold currency bar"));
        (this.State as HUDState).OpenCurrencyPopup();
    }

    public void OnSettingsClicked()
    {
        (this.State as HUDState).OpenSettingsPopup();
    }

    public void OnEyeClicked()
    {
        (this.State as HUDState).ToggleBuildingsHidden();
    }

    public void OnShowUpgradesClicked()
    {
        (this.State as HUDState).ToggleUpgradeLevelView();
    }

    public void OnSpeedUpTimeClicked()
    {
        (this.State as HUDState).SpeedUpTime();
    }

    public void OnFacebookClicked()
    {
        (this.State as HUDState).OpenFacebook();
    }

    public void OnShopClicked()
    {
        (this.State as HUDState).OpenShopPopup();
    }

    public void OnRoadsClicked()
    {
        (this.State as HUDState).OpenRoadSelectionPopup();
    }

    public void OnDemolishClicked()
    {
        (this.State as HUDState).StartDestroying();
    }

    public void OnRewardsClicked()
    {
        (this.State as HUDState).OpenRewardsPopup();
    }

    public void OnCityAdvisorClicked()
    {
        (this.State as HUDState).OpenCityAdvisorPopup();
    }

    public void OnSocialClicked()
    {
        (this.State as HUDState).OpenSocialPopup();
    }

    public void OnLeaderboardsClicked()
    {
        (this.State as HUDState).OpenLeaderboardsPopup();
    }

    public void OnProgressHappinessClicked()
    {
        (this.State as HUDState).OpenAchievementPopup(CIGEnums.AchievementType.CitizenSmiles);
    }

    public void OnProgressGiftsClicked()
    {
        (this.State as HUDState).OpenAchievementPopup(CIGEnums.AchievementType.CitizenGifts);
    }

	public void OnProgressChristmasGiftsClicked()
    {
        (this.State as HUDState).OpenAchievementPopup(CIGEnums.AchievementType.ChristmasGifts);
    }

    public void OnProgressCitizensClicked()
    {
        (this.State as HUDState).OpenAchievementPopup(CIGEnums.AchievementType.Population);
    }

    public void OnProgressEmployeesClicked()
    {
        (this.State as HUDState).OpenAchievementPopup(CIGEnums.AchievementType.Employees);
    }

    public void OnProgressHoursPlayedClicked()
    {
        (this.State as HUDState).OpenAchievementPopup(CIGEnums.AchievementType.MinutesPlayed);
    }

    public void OnProgressBuildingsClicked()
    {
        (this.State as HUDState).OpenAchievementPopup(CIGEnums.AchievementType.Buildings);
    }

    public void OnProgressExpansionsClicked()
    {
        (this.State as HUDState).OpenAchievementPopup(CIGEnums.AchievementType.Expansions);
    }

    public void OnProgressUpgradesClicked()
    {
        (this.State as HUDState).OpenAchievementPopup(CIGEnums.AchievementType.Upgrades);
    }

    public void OnProgressVideosClicked()
    {
        (this.State as HUDState).OpenAchievementPopup(CIGEnums.AchievementType.WatchVideoAds);
    }

    public void OnProgressSpeedupsClicked()
    {
        (this.State as HUDState).OpenAchievementPopup(CIGEnums.AchievementType.Speedups);
    }

    public void OnProgressRemoveRocksClicked()
    {
        (this.State as HUDState).OpenAchievementPopup(CIGEnums.AchievementType.Remove_Rocks);
    }

    public void OnProgressInviteFriendsClicked()
    {
        (this.State as HUDState).OpenAchievementPopup(CIGEnums.AchievementType.InviteFriends);
    }

    public void OnSaleClicked()
    {
        // The tracked label records whether a sale was running; the popup opened is the same
        // either way.
        if (CIGSaleManager.Instance.CurrentSale.HasSale)
        {
            LanvoRix.Singleton<LanvoRix.Tracking.Trackers>.Instance.Track(new LanvoRix.Tracking.TimedClick("Currency menu", "Market icon (sale)"));
        }
        else
        {
            LanvoRix.Singleton<LanvoRix.Tracking.Trackers>.Instance.Track(new LanvoRix.Tracking.TimedClick("Currency menu", "Market icon"));
        }

        (this.State as HUDState).OpenSalePopup();
    }

    public void OnQuitTutorialClicked()
    {
        (this.State as HUDState).QuitTutorial();
    }

    public void UpdateLevel(CIGGameState state)
    {
        this.LevelLabel.text = Formatter.Instance.Integer(state.Level);
        // A level change is followed by a progress refresh.
        UpdateLevelProgress(state);
    }

    public void UpdateLevelProgress(CIGGameState state)
    {
        this.LevelProgressLabel.text = Formatter.Instance.Percentage(state.LevelProgress);
        // One value feeds both the percentage label and the bar.
        this.LevelProgressbar.value = state.LevelProgress;
    }

    public void UpdateBalance(CIGGameState state)
    {
        this.MoneyLabel.text = Formatter.Instance.GameCurrency(state.Balance.GetValue("Cash"));
        this.GoldLabel.text = Formatter.Instance.GameCurrency(state.Balance.GetValue("Gold"));

        // Level progress is redrawn with every balance update.
        UpdateLevelProgress(state);
    }

    public void UpdateHappiness(float progress, int happiness, int housing)
    {
        string sprite;

        // With no housing there is no ratio, so the bar is emptied and a neutral face shown; this
        // also keeps the division below from dividing by zero.
        if (housing == 0)
        {
            progress = 0;
            sprite = "smiley_ok";
        }
        else
        {
            // The incoming progress is replaced by happiness per housing, floored at 0. Example:
            // 60/100 = 0.6 gives smiley_sad, 90/100 = 0.9 gives smiley_ok, 110/100 = 1.1 gives
            // smiley_happy; exactly 0.75 and exactly 1 both give smiley_ok.
            progress = Mathf.Max(0, (float)happiness / (float)housing);

            if (progress < 0.75f)
            {
                sprite = "smiley_sad";
            }
            else
            {
                if (progress > 1)
                {
                    sprite = "smiley_happy";
                }
                else
                {
                    sprite = "smiley_ok";
                }
            }
        }

        this.HappynessLabel.text = Formatter.Instance.Percentage(progress);
        this.HappynessSprite.spriteName = sprite;
        this.HappynessProgressbar.value = progress;
    }

    public void UpdatePopulation(float progress, int population, int housing)
    {
        // The label shows raw counts as current/capacity, while the bar uses the caller's
        // progress, which this method does not check against those counts.
        this.PopulationLabel.text = string.Format("{0}/{1}", population, housing);
        this.PopulationProgressbar.value = progress;
    }

    public void UpdateEmployees(float progress, int employees, int jobs)
    {
        this.JobsLabel.text = string.Format("{0}/{1}", employees, jobs);
        this.JobsProgressbar.value = progress;
    }

    public void UpdatePower(float progress, string percentage)
    {
        this.PowerLabel.text = percentage;
        this.PowerProgressbar.value = progress;
		// Any power short of full (progress below 1) shows the needed-power icon.
		this.PowerSprite.spriteName = (progress < 1) ? "icon_power_needed" : "power";
    }

    public void UpdateAchievements(System.Collections.Generic.List<LanvoRix.AchievementDefinition> sortedAchievements)
    {
        int count = 0;
        bool hasVideoAchievement = false;
        bool hasInviteAchievement = false;

        // Reads whether the video and invite buttons are visible right now; if a button is missing
        // the access throws, the exception is logged and any flag not yet read stays false.
        try
        {
            hasVideoAchievement = GetButtonFor(CIGEnums.AchievementType.WatchVideoAds).LocalGO.activeSelf;
            hasInviteAchievement = GetButtonFor(CIGEnums.AchievementType.InviteFriends).LocalGO.activeSelf;
        }
        catch (System.Exception e)
        {
            Debug.LogError(e);
        }
        
        // Example: with video and invite shown during Christmas, 6 - 1 - 1 - 1 = 3 regular
        // achievement buttons may be active.
        int maxActiveAchievements = (hasVideoAchievement ? MAX_VISIBLE_ACHIEVEMENTS - 1 : MAX_VISIBLE_ACHIEVEMENTS);
        maxActiveAchievements = (hasInviteAchievement ? maxActiveAchievements - 1 : maxActiveAchievements);
		maxActiveAchievements = (CIGSettings.Instance.IsChristmas ? maxActiveAchievements - 1 : maxActiveAchievements);
		
        for (int i = 0; i < sortedAchievements.Count; i++)
        {
            // Each definition's Key must name an achievement type exactly, or Enum.Parse throws.
            CIGEnums.AchievementType achievementType = (CIGEnums.AchievementType)Enum.Parse(typeof(CIGEnums.AchievementType), sortedAchievements[i].Key);
            AchievementButton achievement = GetButtonFor(achievementType);
            
            if (achievement == null)
            {
                // Definitions without a matching button are skipped and use no slot.
                continue;
            }

            
            // Gifts will sit at the beginning of the hud
            if (achievementType == CIGEnums.AchievementType.ChristmasGifts)
            {
                achievement.LocalGO.name = "0" + achievement.Achievement.ToString();
            }
            else if (achievementType == CIGEnums.AchievementType.InviteFriends)
            {
                achievement.LocalGO.name = "1" + achievement.Achievement.ToString();
            }
            else if (achievementType == CIGEnums.AchievementType.WatchVideoAds)
            {
                achievement.LocalGO.name = "2" + achievement.Achievement.ToString();
            }
            else
            {
                // Regular buttons get their sorted index plus 3 as a prefix, after the 0, 1 and 2
                // of the special buttons. Only regular buttons change visibility here; the special
                // ones are shown or hidden by SetVideoButton, SetInviteButton and
                // SetChristmasButton.
                achievement.LocalGO.name = (i + 3) + achievement.Achievement.ToString();
                // A button shows only if its definition is active and a slot remains; count grows
                // only for shown buttons, so once the limit is reached later active ones stay
                // hidden.
                bool activeAchievement = sortedAchievements[i].IsActive && (count < maxActiveAchievements);
                achievement.LocalGO.SetActive(activeAchievement);
                if (activeAchievement)
                {
                    count++;
                }
            }
        }
        
        // The HUD object is activated for the reposition and then set back, so a HUD hidden before
        // the call stays hidden.
        bool isGOActive = this.gameObject.activeSelf;
        if (!isGOActive) {
            this.gameObject.SetActive(true);
        }
        this.Grid.repositionNow = true;
        this.Grid.Reposition();
        this.gameObject.SetActive(isGOActive);
    }

    public void SetSale(string type)
    {
        // Null, empty or market give the plain market icon, offerwall reuses the gold sale sprite,
        // expansions clears the sprite, and any other value leaves the current sprite as it was.
        if (string.IsNullOrEmpty(type) || type == "market")
            this.SaleIcon.normalSprite = "market";
        else if (type == "private")
            this.SaleIcon.normalSprite = "sale";
        else if (type == "cash")
            this.SaleIcon.normalSprite = "sale_cash";
        else if (type == "gold")
            this.SaleIcon.normalSprite = "sale_gold";
        else if (type == "offerwall")
            this.SaleIcon.normalSprite = "sale_gold";
        else if (type == "expansions")
            this.SaleIcon.normalSprite = string.Empty;
    }

    public void UpdateSaleExpiration(string timeleft)
    {
        // SetActive is called only when the label's state actually changes: hidden for empty time
        // text, shown otherwise.
        if (string.IsNullOrEmpty(timeleft))
        {
            if (SaleLabel.cachedGameObject.activeSelf)
                SaleLabel.cachedGameObject.SetActive(false);
        }
        else
        {
            if (!SaleLabel.cachedGameObject.activeSelf)
                SaleLabel.cachedGameObject.SetActive(true);

            SaleLabel.text = timeleft;
        }
    }

    public void ShowArrowAboveButtonIndex(int index)
    {
        // Out-of-range indices log a warning and hide the arrow instead of throwing.
        if (index < 0 || index >= TutorialButtons.Length)
        {
            Debug.LogWarning(string.Format("ShowArrowAboveButtonIndex: incorrect index {0}", index));
            this.HideArrow();
            return;
        }

        AttentionArrow.cachedGameObject.SetActive(true);
        // The arrow is moved to the button's world position.
        AttentionArrow.cachedTransform.position = TutorialButtons[index].cachedTransform.position;
    }

    public void HideArrow()
    {
        this.AttentionArrow.cachedGameObject.SetActive(false);
    }

    public void SetTutorialButton(bool state)
    {
        QuitTutorialButton.SetActive(state);
    }

    public void AchievementShown(LanvoRix.AchievementDefinition achievement, bool animated)
    {
        AchievementButton button = this.GetButtonFor((CIGEnums.AchievementType)System.Enum.Parse(typeof(CIGEnums.AchievementType), achievement.Key));
        // The mark is shown while the achievement is not yet flagged as shown.
        button.SetMark(!achievement.Shown, animated);
    }

    /// <summary>
    /// Linear search returning the first button of this type, or null when there is none.
    /// </summary>
    private AchievementButton GetButtonFor(CIGEnums.AchievementType achievement)
    {
        for (int i = 0; i < this.AchievementButtons.Length; i++)
        {
            if (this.AchievementButtons[i].Achievement == achievement)
            {
                return this.AchievementButtons[i];
            }
        }
        return null;
    }

    public void SetVideoButton(bool state)
    {
        // The visibility set here is what UpdateAchievements later reads to reserve a slot.
        AchievementButton achievement = this.GetButtonFor(CIGEnums.AchievementType.WatchVideoAds);
        achievement.LocalGO.SetActive(state);
    }

    public void SetInviteButton(bool state)
    {
        // SetMark(true) runs only on a change from hidden to shown, so repeated calls with true
        // leave the mark as it is.
        AchievementButton achievement = this.GetButtonFor(CIGEnums.AchievementType.InviteFriends);
        // Update the mark if the button is shown with a red exclamation mark
        if (!achievement.LocalGO.activeSelf && state)
            achievement.SetMark(true, false);
        achievement.LocalGO.SetActive(state);
    }

	public void SetChristmasButton()
	{
		AchievementButton achievement = this.GetButtonFor(CIGEnums.AchievementType.ChristmasGifts);
        // Unlike the video and invite setters, a missing Christmas button is tolerated.
        if (achievement != null)
		{
            achievement.gameObject.SetActive(CIGSettings.Instance.IsChristmas);
		}
	}
}
