/*
 * Reward popup that shows either an unlocked achievement's scaled title and level reward or a
 * plain currency reward with applause. UpdateCurrencies fills two currency slots. Tapping the
 * black overlay does nothing, so the player must close the popup on purpose.
 */
using IXBERO.Core;
using LanvoRix;
using UnityEngine;

public class ReceiveRewardPopupView : PopupBaseView
{
	public UILabel TitleLabel;

	public UISprite IconSprite;

	public UIToggleImages Currency1Toggle;

	public UILabel Reward1;

	public UIToggleImages Currency2Toggle;

	public UILabel Reward2;

	public override void OnBlackOverlayClicked()
	{
	}

	/// <summary>
	/// The first slot shows cash if there is any, else gold. The second slot shows gold and is
	/// visible only when both are present. For example, cash 50 and gold 5 fill both slots, while
	/// gold 5 alone shows 5 in the first slot and hides the second.
	/// </summary>
	private void UpdateCurrencies(Currencies currency)
	{
		bool flag = CIGUtilities.HasCash(currency);
		bool flag2 = CIGUtilities.HasGold(currency);
		Reward1.text = Formatter.Instance.GameCurrency(currency.GetValue((!flag) ? "Gold" : "Cash"));
		Currency1Toggle.Toggle(!flag);
		Reward2.text = Formatter.Instance.GameCurrency(currency.GetValue("Gold"));
		Currency2Toggle.Toggle(true);
		Reward2.enabled = (Currency2Toggle.enabled = (flag && flag2));
	}

	public void UpdateValues(CIGAchievementManager.UnlockedAchievement unlockedAchievement)
	{
		AchievementLevel level = unlockedAchievement.Definition.GetLevel(unlockedAchievement.Level);
		float num = unlockedAchievement.Definition.ScaledTarget(unlockedAchievement.Level);
		this.IconSprite.spriteName = unlockedAchievement.Definition.SpriteName;
		// The count picks the singular or plural title, then fills the localized pattern.
		string text = Localization.Get((!CIGUtilities.IsSingular(num)) ? unlockedAchievement.Definition.TitlePlural : unlockedAchievement.Definition.TitleSingular, true);
		this.TitleLabel.text = string.Format(text, num);
		Currencies currencies;
		if (level != null)
		{
			currencies = level.Reward;
		}
		else
		{
			// An achievement level with no definition shows a zero reward instead of failing.
			currencies = Currencies.Zero;
		}
		UpdateCurrencies(currencies);
	}

	public void SetCurrencyReward(Currencies currencies)
	{
		SingletonMonobehaviour<CIGAudioManager>.Instance.PlayAudioClip(CIGEnums.AudioClipType.Applause);
		this.IconSprite.spriteName = "reward_smiles";
		this.TitleLabel.text = Localization.Get("you_received", true);
		UpdateCurrencies(currencies);
	}
}
