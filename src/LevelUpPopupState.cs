/*
 * Level-up popup state. UpdateElements records the level and scans all buildings for buildable
 * ones unlocked at exactly that level. If any match, the view shows up to two of them with the
 * localized reward; otherwise it shows the reward as a gold or cash amount. On leaving, the
 * recorded level is reported to the interstitial manager, so UpdateElements should run before the
 * popup is left.
 */
using IXBERO.Core;
using LanvoRix;
using UnityEngine;

public class LevelUpPopupState : PopupBaseState
{
    public const int MAX_VISIBLE_NEWLY_UNLOCKED_BUILDINGS = 2;

    private int _level;

    public LevelUpPopupState()
    {
    }

    public override void Init()
    {
        base.Init();
    }

    public override void Leave(State newState)
    {
        base.Leave(newState);
        // Reports the level stored by the last UpdateElements call, or 0 if it was never called.
        Singleton<CrashWatchingInterstitialManager>.Instance.OnLevelUp(_level);
    }

    public void UpdateElements(int level, Currencies reward)
    {
        _level = level;

        CIGBuilding firstBuilding = null;
        CIGBuilding secondBuilding = null;
        bool moreThanTwoVisibleBuilings = false;
        // The loop stops once a second match is found, so at most two buildings are taken, in list
        // order.
        for (int buildingCounter = 0; buildingCounter < CIGGameStats.Instance.AllBuildings.Count && !moreThanTwoVisibleBuilings; ++buildingCounter)
        {
            if(CIGGameStats.Instance.AllBuildings[buildingCounter].IsBuildable() == false)
            {
                continue;
            }

            if (CIGGameStats.Instance.AllBuildings[buildingCounter].unlockLevel == level)
            {
                if (firstBuilding == null)
                {
                    firstBuilding = CIGGameStats.Instance.AllBuildings[buildingCounter];
                }
                else if (secondBuilding == null)
                {
                    secondBuilding = CIGGameStats.Instance.AllBuildings[buildingCounter];
                    moreThanTwoVisibleBuilings = true;
                }
            }
        }

        // secondBuilding is set only after firstBuilding, so this means no building matched. In
        // that case a reward with any gold is shown as gold alone; otherwise its cash amount is
        // shown, even if that is zero.
        if (firstBuilding == null && secondBuilding == null)
        {
            // currency reward
            if(reward.GetValue("Gold") > 0)
                ((LevelUpPopupView)View).ShowCurrency(string.Format(Localization.Get("you_have_reached_level"), level), Formatter.Instance.GameCurrency(reward.GetValue("Gold")) + " " + Localization.Get("gold") + "!","gold");
            else
                ((LevelUpPopupView)View).ShowCurrency(string.Format(Localization.Get("you_have_reached_level"), level), Formatter.Instance.GameCurrency(reward.GetValue("Cash")) + " " + Localization.Get("cash") + "!","cash");
        }
        else {
            // building
            ((LevelUpPopupView)View).ShowBuildings(string.Format(Localization.Get("you_have_reached_level"), level), string.Format(Localization.Get("you_have_received"),CIGUtilities.LocalizedString(reward)), firstBuilding.GetComponent<SpriteRenderer>().sprite, firstBuilding.LocalName, secondBuilding != null? secondBuilding.GetComponent<SpriteRenderer>().sprite:null, secondBuilding != null? secondBuilding.LocalName:null);
        }
    }
}
