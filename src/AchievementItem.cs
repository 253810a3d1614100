/*
 * Fills one achievement row from its definition: title, icon, progress bar, progress text and the
 * reward for the current level. Once every level is done it shows a maxed-out state instead.
 */
using CIG;
using IXBERO.Core;
using LanvoRix;
using UnityEngine;

public class AchievementItem : MonoBehaviour
{
    public UILabel Title;
    public UISprite Icon;
    public UIProgressBar Progressbar;
    public UILabel Progress;
    public UIToggleImages Currency1Toggle;
    public UILabel Reward1;
    public UICenteredContainer CurrencyContainer;

    public void UpdateValues(AchievementDefinition achievement)
    {
        Icon.spriteName = achievement.SpriteName;
        // Level counts the levels already reached, so Level equal to Levels.Count means there is
        // no next level to index.
        if (achievement.Level >= achievement.Levels.Count)
        {
            // In case all levels are reached
            Title.text = string.Format(Localization.Get(achievement.TitlePlural), string.Empty);
            Progressbar.value = 1f;
            Progress.text = string.Empty;
            Reward1.text = Localization.Get("maxed_out");
            Currency1Toggle.enabled = false;
            return;
        }

        float scaledValue = achievement.ScaledValue;
        float scaledTarget = achievement.ScaledTarget(achievement.Level);

        string title = Localization.Get(CIGUtilities.IsSingular(scaledTarget) ? achievement.TitleSingular : achievement.TitlePlural);
        Title.text = string.Format(title, scaledTarget);
        // The bar never drops below 0.1, so some fill is always visible. For 3 of 50 the ratio
        // 0.06 becomes 0.1, while the text reads "3 / 50".
        Progressbar.value = Mathf.Clamp(scaledValue / scaledTarget, 0.1f, 1f);
        Progress.text = Mathf.FloorToInt(scaledValue) + " / " + scaledTarget;

        Currencies displayedReward = achievement.Levels[achievement.Level].Reward.Round(Currencies.RoundingMethod.Floor);

        // Cash is shown when the floored reward holds any, otherwise gold, and the currency toggle
        // follows that choice.
        bool useCash = CIGUtilities.HasCash(displayedReward);
        Reward1.text = Formatter.Instance.GameCurrency(displayedReward.GetValue(useCash ? "Cash" : "Gold"));

        Currency1Toggle.enabled = true;
        Currency1Toggle.Toggle(!useCash);

        CurrencyContainer.enabled = true;
        CurrencyContainer.Reposition();
    }
}
