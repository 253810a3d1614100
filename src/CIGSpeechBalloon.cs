/*
 * Two speech balloon variants that set their balloon type on Start and, when their icon is
 * clicked, grant a reward and show a pling at the vehicle before the base click handling runs. The
 * cash balloon pays random cash that grows with the player's level. The gift balloon is offered
 * only while the Christmas gift achievement is active, and it adds one gift per click.
 */
using System;
using UnityEngine;
using LanvoRix;
using System.Linq;
using IXBERO.Core;

[Serializable]
public class CIGCashBalloon : CIGSpeechBalloon
{
	public override void Start(CIGGameState state, CIGFeedbackManager feedbackManager)
	{
		base.Start(state, feedbackManager);
		type = CIGEnums.SpeechBaloonType.Cash;
	}

	public override void OnIconClicked(CIGFeedbackManager.VehicleWithMission vehicleWithMission) {
		int level = gameState.Level;
		// The multiplier is level / 10 with integer division, and it is never below 1. At level 25
		// the multiplier is 2, so the call is Range(40, 100), which gives 40 to 99 because Unity's
		// integer overload excludes the maximum. Any level below 20 uses Range(20, 50).
		int moneyEarned = UnityEngine.Random.Range(20 * Mathf.Max(1, level / 10), 50 * Mathf.Max(1, level / 10));
		Currencies v = new Currencies("Cash", moneyEarned);
		gameState.EarnCurrencies(v);
		// The shown amount is read back from the Currencies object, so the pling matches what was
		// credited.
		string text = Formatter.Instance.GameCurrency(v.GetValue("Cash"), 0);
		SingletonMonobehaviour<IconManager>.Instance.Show(CIGEnums.PlingType.Cash_Green, text, vehicleWithMission.Vehicle.transform.position);
		base.OnIconClicked(vehicleWithMission);
	}
}

[Serializable]
public class CIGChristmasGiftBalloon : CIGSpeechBalloon
{
	public override void Start(CIGGameState state, CIGFeedbackManager feedbackManager)
	{
		base.Start(state, feedbackManager);
		type = CIGEnums.SpeechBaloonType.Gift;
	}
	
	public override bool IsAvailable
	{
		get
		{
			return achievementManager.ChristmasGifts.IsActive;
		}
	}
	
	public override void OnIconClicked(CIGFeedbackManager.VehicleWithMission vehicleWithMission)
	{
		achievementManager.ChristmasGifts.Add(1);
		SingletonMonobehaviour<IconManager>.Instance.Show(CIGEnums.PlingType.Gift, "1", vehicleWithMission.Vehicle.transform.position);
		base.OnIconClicked(vehicleWithMission);
	}
}
