/*
 * Popup state for buying an island expansion block. Setting Block calculates its price and shows
 * it in the view. BuyWith then spends that price in one chosen currency through the game state. On
 * success it unlocks the block, counts the expansion for achievements and tracks any gold spent.
 * Block must be set before BuyWith, and Init must have run so the expansions component has been
 * found.
 */
using IXBERO.Core;
using LanvoRix;
using System;
using UnityEngine;

public class BuyExpansionPopupState : PopupBaseState
{
    private CIGExpansions.ExpansionBlock _block;
    private Currencies _price;
    private CIGExpansions expansions;

    public CIGExpansions.ExpansionBlock Block
    {
        get { return this._block; }

        set
        {
            // The field is assigned even when null, so a null Block keeps the old price but makes
            // BuyWith refuse.
            _block = value;
            if(value != null)
            {
                this._price = value.CalculatePrice();
                ((BuyExpansionPopupView)View).SetPrice(this._price);
            }
            else
            {
                Debug.LogWarning("ExpansionBlock is null");
            }
        }
    }

    private Currencies Price
    {
        get { return this._price; }
    }

    public override void Init()
    {
        base.Init();
        this.expansions = GameObject.Find ("/Island").GetComponent<CIGExpansions> ();
    }

    public bool BuyWith(string currency)
    {
        string cancel = ", buying will be cancelled";
        if (Block == null)
        {
            Debug.LogWarning("Buying unknown block" + cancel);
            return false;
        }
        IsometricIsland island = IsometricIsland.Current(this);
        if (island == null)
        {
            Debug.LogError("Cannot find island object" + cancel);
            return false;
        }
        CIGGameState gameState = CIGGameState.Instance;
        if (gameState == null)
        {
            Debug.LogError("Game state is not known" + cancel);
            return false;
        }
        // Only the chosen currency's part of the price is charged, not the full multi-currency
        // price.
        decimal price = Price.GetValue(currency);
        Currencies currenciesToSpend = new Currencies(currency, price);
        // Returns the result of SpendCurrencies; the callback closes the popup whether or not
        // spending succeeded.
        return gameState.SpendCurrencies(currenciesToSpend, false, delegate(bool succes, Currencies spent)
        {
            if (succes)
            {
                this.expansions.UnlockBlock(this.Block, currenciesToSpend);

                CityIsland.Current(this).gameObject.GetComponent<CIGAchievementManager>().Expansions.Add(1);

                if (spent.GetValue("Gold") > 0)
                {
                    // The tracking label uses the expansion count after the increment above,
                    // formatted like "#3".
                    string gaState = String.Format("#{0}", CityIsland.Current(this).gameObject.GetComponent<CIGAchievementManager>().Expansions.Value);
                    Singleton<LanvoRix.Tracking.Trackers>.Instance.Track(new LanvoRix.Tracking.MinGold("Expansion", (int)spent.GetValue("Gold"), gaState));
                }
                this.ClosePopup();
            }
            else
            {
                this.ClosePopup();
            }
        });
    }
}
