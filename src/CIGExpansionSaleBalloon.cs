/*
 * A balloon shown while the current sale covers expansions. Its popup's action closes the open
 * popups and offers a buyable land block, which FindBuyableBlock finds on the island's
 * CIGExpansions.
 */
using IXBERO.Core;
using LanvoRix;
using UnityEngine;

/// <summary>
/// Tells the player about a running expansions sale and offers the first land block that can be
/// bought.
/// </summary>
[System.Serializable]
public class CIGExpansionSaleBalloon : CIGSpeechBalloon
{
    public override void Start(CIGGameState state, CIGFeedbackManager feedbackManager)
    {
        base.Start(state, feedbackManager);
        type = CIGEnums.SpeechBaloonType.ExpansionSale;
    }

    public override bool IsAvailable
    {
        get
        {
            // The base conditions are checked first, so the sale manager is only asked when they
            // already allow a balloon.
            if (!base.IsAvailable)
            {
                return false;
            }

            return SingletonMonobehaviour<CIGSaleManager>.Instance.CurrentSale.Expansions;
        }
    }

    public override void OnIconClicked(CIGFeedbackManager.VehicleWithMission vehicleWithMission)
    {
        base.OnIconClicked(vehicleWithMission);
        feedbackManager.showFeedbackPopup(vehicleWithMission.Mission.SpriteName, "sale_expansions_description", delegate
        {
            // Closing every popup first leaves the expansion popup requested below as the first
            // one shown.
            SingletonMonobehaviour<PopupManager>.Instance.CloseRecursive();

            // The first locked block that can be unlocked now is offered; with none, nothing opens.
            CIGExpansions.ExpansionBlock block = FindBuyableBlock();
            if (block != null)
            {
                SingletonMonobehaviour<PopupManager>.Instance.RequestFirstPopup<BuyExpansionPopupState>(state =>
                {
                    (state as BuyExpansionPopupState).Block = block;
                });
            }
        });
    }

    private CIGExpansions.ExpansionBlock FindBuyableBlock()
    {
        CIGExpansions expansions = island.GetComponent<CIGExpansions>();
        // An island without a CIGExpansions component has no block to offer.
        if (expansions == null)
        {
            return null;
        }
        // Columns are scanned in the outer loop, so block (0, 1) is offered before block (1, 0).
        for (int u = 0; u < expansions.BlocksU; u++)
        {
            for (int v = 0; v < expansions.BlocksV; v++)
            {
                CIGExpansions.ExpansionBlock block = expansions.GetBlock(u, v);
                if (block != null && !block.Unlocked && block.CanUnlock)
                {
                    return block;
                }
            }
        }
        return null;
    }
}
