/*
 * XP balloon. It uses the base availability unchanged, and a click grants a random XP amount that
 * grows with every ten player levels, shows the amount as a pling above the vehicle, and then ends
 * the mission.
 */
using System;
using IXBERO.Core;
using LanvoRix;
using UnityEngine;
using Random = UnityEngine.Random;

[Serializable]
public class CIGXPBalloon : CIGSpeechBalloon
{
    public override void Start(CIGGameState state, CIGFeedbackManager feedbackManager)
    {
        base.Start(state, feedbackManager);
        type = CIGEnums.SpeechBaloonType.XP;
    }

    public override void OnIconClicked(CIGFeedbackManager.VehicleWithMission vehicleWithMission)
    {
        int level = gameState.Level;
        // Level 25 gives a factor of 25/10 = 2 and a range of 4 to 9, because the integer maximum
        // is exclusive. Below level 10 the factor is 1, which gives 2 to 4.
        int amountXP = Random.Range(2 * Mathf.Max(1, level / 10), 5 * Mathf.Max(1, level / 10));
        Currencies earn = new Currencies("XP", amountXP);
        gameState.EarnCurrencies(earn);

        string amount = Formatter.Instance.GameCurrency(earn.GetValue("XP"), 0);
        SingletonMonobehaviour<IconManager>.Instance.Show(CIGEnums.PlingType.XP, amount, vehicleWithMission.Vehicle.transform.position);

        base.OnIconClicked(vehicleWithMission);
    }
}
