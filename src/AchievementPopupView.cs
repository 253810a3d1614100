/*
 * Fills one achievement popup from an AchievementDefinition and sends its extra button back to the
 * popup state. UpdateValues picks between a maxed-out layout and an in-progress layout. The
 * in-progress layout shows progress and the next level's reward, and for two achievement types it
 * adds a taller background with a video button. It also stores the achievement type, which
 * OnVideoClicked later reads to choose between inviting friends and playing a video.
 */
using UnityEngine;
using LanvoRix;

public class AchievementPopupView : PopupBaseView 
{
	public UILabel TitleLabel;
	public UISprite IconSprite;
	public UIProgressBar ProgressBar;
	public UILabel ProgressAmountLabel;
	public UIToggleImages Currency1Toggle;
	public UILabel Reward1;
	public UIToggleImages Currency2Toggle;
	public UILabel Reward2;
	public UILabel ReceiveLabel;
	public UISprite Background;
	public GameObject VideoButton;

	private CIGEnums.AchievementType aType;

	public void UpdateValues(AchievementDefinition achievement)
	{
		IconSprite.spriteName = achievement.SpriteName;
		
		// Level counts completed levels, so Level equal to Levels.Count means no further target
		// exists; e.g. with 3 levels, Level 3 takes this branch.
		if(achievement.Level >= achievement.Levels.Count) {
			// Achievement is at maximum level
			TitleLabel.text = string.Format(Localization.Get(achievement.TitlePlural), string.Empty);
			ProgressBar.value = 1f;
			ProgressAmountLabel.text = Localization.Get("maxed_out");
			Reward1.text = Reward2.text = string.Empty;
			ReceiveLabel.enabled = Currency1Toggle.enabled = Currency2Toggle.enabled = false;
			Background.height = 350;
            VideoButton.SetActive(false);
        }
		else
		{
			// These are turned back on because the maxed-out branch disables them, and the same
			// view can be updated again.
			ReceiveLabel.enabled = Currency1Toggle.enabled = true;
			
			float value = achievement.ScaledValue;
			float target = achievement.ScaledTarget(achievement.Level);
			
			string title = Localization.Get(CIGUtilities.IsSingular(target) ? achievement.TitleSingular : achievement.TitlePlural);
			TitleLabel.text = string.Format(title, target);
			// Worked example: value 7.5 and target 10 give a bar of 0.75 and the text "7/10",
			// since both numbers are floored.
			ProgressBar.value = value / target;
			ProgressAmountLabel.text = Mathf.Floor(value) + "/" + Mathf.Floor(target);

			// Get level reward
			Currencies reward;
			if(achievement.Level >= achievement.Levels.Count) {
				reward = Currencies.Zero; // Done; don't receive any more
			} else {
				reward = achievement.Levels[achievement.Level].Reward;
			}
			
			// Currency 1
			bool currency1HasCash = CIGUtilities.HasCash(reward);
			bool currency1HasGold = CIGUtilities.HasGold(reward);
			// Reward1 shows cash when the reward has any, otherwise gold, and the toggle image
			// follows; a gold-only reward therefore shows gold with Toggle(true).
			Reward1.text = Formatter.Instance.GameCurrency(reward.GetValue(currency1HasCash ? "Cash" : "Gold"));
			Currency1Toggle.Toggle(!currency1HasCash);
			
			// Currency 2
			Reward2.text = Formatter.Instance.GameCurrency(reward.GetValue("Gold"));
			Currency2Toggle.Toggle(true);
			// The second slot always shows gold, and it is visible only when the reward holds both
			// cash and gold.
			Reward2.enabled = Currency2Toggle.enabled = currency1HasCash && currency1HasGold;

			// Enum.Parse throws if the key is not an AchievementType name.
			aType = (CIGEnums.AchievementType)System.Enum.Parse(typeof(CIGEnums.AchievementType), achievement.Key);

			if(aType != CIGEnums.AchievementType.WatchVideoAds && aType != CIGEnums.AchievementType.InviteFriends)
			{
				Background.height = 350;
				VideoButton.SetActive(false);
            }
			else
			{
				Background.height = 460;
				VideoButton.SetActive(true);

				// Localization setting
                string localizationKey = (aType == CIGEnums.AchievementType.InviteFriends ? "click_here_to_earn_gold" : "click_to_watch_video");
                UILocalize l = VideoButton.GetComponentInChildren<UILocalize>();
                if(l != null)
                {
                    l.key = localizationKey;
                }
                else
                {
                    VideoButton.GetComponentInChildren<UILabel>().text = Localization.Get(localizationKey);
                }
            }
        }
    }

	public void OnVideoClicked()
	{
		if(aType == CIGEnums.AchievementType.InviteFriends)
		{
			((AchievementPopupState)State).InviteFriends();
		}
		else
		{
			((AchievementPopupState)State).PlayVideo();
		}
	}
}
