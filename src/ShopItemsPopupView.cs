/*
 * Shop item list popup. It keeps its clipping panel above the popup panel, shows cash and gold and
 * a loading marker, and remembers the scroll offset for each shop type. A tap on the overlay goes
 * back one level, while the close button closes recursively through PopupManager.
 */
using System.Collections.Generic;
using IXBERO.Core;
using LanvoRix;
using UnityEngine;

public class ShopItemsPopupView : PopupBaseView
{
    public override void Open()
    {
        base.Open();
        // This runs after base.Open has set the stacked depth, so the list is clipped and drawn
        // above its own popup.
        this.ClippingPanel.depth = this.popupPanel.depth + 1;
    }

    public override void OnBlackOverlayClicked()
    {
        // An overlay tap counts as back rather than close, unlike the base class.
        this.OnBackClicked();
    }

    public override void OnCloseClicked()
    {
        SingletonMonobehaviour<PopupManager>.Instance.CloseRecursive();
    }

    public void SetContent(string titleLocaKey)
    {
        this.TitleLabel.text = Localization.Get(titleLocaKey, true);
    }

    public void SetCurrency(string cashAmount, string goldAmount)
    {
        this.CashLabel.text = cashAmount;
        this.GoldLabel.text = goldAmount;
    }

    public void OnAddCurrencyClicked()
    {
        ((ShopItemsPopupState)this.State).GoToBank();
    }

    public void ShowLoading()
    {
        this.LoadingLabel.SetActive(true);
    }

    public void HideLoading()
    {
        this.LoadingLabel.SetActive(false);
    }

    public void SaveScrollPosition(CIGEnums.ShopType type)
    {
        // One offset per shop type; saving again overwrites it.
        this._storedPositions[type] = this.RecyclerView.ScrollPosition;
    }

    public void RestoreScrollPosition(CIGEnums.ShopType type)
    {
        if (this._storedPositions.ContainsKey(type))
        {
            this.RecyclerView.ScrollPosition = this._storedPositions[type];
        }
        // This runs after the restore, so the power shop always opens at the top even when an
        // offset was saved.
        if (type == CIGEnums.ShopType.shop_power)
        {
            this.RecyclerView.ScrollPosition = 0f;
        }
    }

    public void WillUpdateScrollviewContent()
    {
        this.RecyclerView.scrollView.ResetPosition();
    }

    public UnityRecyclerView RecyclerView;

    public UILabel TitleLabel;

    public UILabel GoldLabel;

    public UILabel CashLabel;

    public GameObject LoadingLabel;

    [SerializeField]
    private UIPanel ClippingPanel;

    private Transform cachedTableTransform;

    private Dictionary<CIGEnums.ShopType, float> _storedPositions = new Dictionary<CIGEnums.ShopType, float>();
}
