/*
 * Holds the achievement whose reward popup is showing and passes it, or a currency reward, to the
 * view. Setting Achievement always stores the value, but only a non-null value updates the view;
 * null just logs a warning.
 */
using UnityEngine;
using LanvoRix;

public class ReceiveRewardPopupState : PopupBaseState
{
    private CIGAchievementManager.UnlockedAchievement achievement;

    //------------------------------------------------------------------
    public CIGAchievementManager.UnlockedAchievement Achievement
    {
        get { return achievement; }
        set
        {
            achievement = value;

            if (value != null)
            {
                ((ReceiveRewardPopupView)View).UpdateValues(value);
            }
            else
            {
                Debug.LogWarning("AchievementDefinition is null");
            }
        }
    }

    //------------------------------------------------------------------
    public void SetCurrencyReward(Currencies currencies)
    {
        ((ReceiveRewardPopupView)View).SetCurrencyReward(currencies);
    }
}
