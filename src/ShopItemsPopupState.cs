using System;
using System.Collections.Generic;
using CIGEnums;
using IXBERO.Core;
using UnityEngine;

/// <summary>
/// The item list of one shop category, opened from ShopPopupState or PopupManager: the
/// buildings of that category that may be built, in build menu order, or the store's currency
/// products. A tap on a building offers it in BuyBuildingPopupState; a tap on a product buys it.
/// </summary>
public class ShopItemsPopupState : PopupBaseState
{
    private ShopType _shopType;

    public void EnterShopType(ShopType shopType)
    {
        CityIsland island = GameObject.Find("/Island").GetComponent<CityIsland>();
        List<CIGBuilding> buildings = new List<CIGBuilding>();
        switch (shopType)
        {
            case ShopType.shop_residential:
                buildings.AddRange(island.residential);
                break;
            case ShopType.shop_commercial:
                buildings.AddRange(island.commercial);
                break;
            case ShopType.shop_community:
                buildings.AddRange(island.community);
                break;
            case ShopType.shop_decorations:
                buildings.AddRange(island.decoration);
                break;
            case ShopType.shop_power:
                buildings.AddRange(island.power);
                break;
        }
        buildings.RemoveAll(building => !building.IsBuildable());
        // Stable, so buildings of the same ordering keep the scene's order.
        buildings = new List<CIGBuilding>(System.Linq.Enumerable.OrderBy(buildings, building => building.buildMenuOrdering));
        EnterShopType(shopType, buildings.ToArray());
    }

    /// <summary>
    /// Shows the given buildings (ShopType.custom_list) instead of a category.
    /// </summary>
    public void EnterShopType(ShopType shopType, CIGBuilding[] buildings)
    {
        ShopItemsPopupView view = (ShopItemsPopupView)View;
        view.SaveScrollPosition(_shopType);
        _shopType = shopType;
        view.SetContent(shopType.ToString());
        CIGGameState gameState = CIGGameState.Instance;
        view.SetCurrency(LanvoRix.Formatter.Instance.GameCurrency(gameState.Balance.GetValue("Cash")), LanvoRix.Formatter.Instance.GameCurrency(gameState.Balance.GetValue("Gold")));
        object[] items = buildings;
        if (shopType == ShopType.shop_currencies)
        {
            CIGStoreManager store = SingletonMonobehaviour<CIGStoreManager>.InstanceIfAvailable;
            items = store != null && store.Store != null ? store.Store.Products.ToArray() : new object[0];
        }
        if (items.Length == 0 && shopType == ShopType.shop_currencies)
        {
            view.ShowLoading();
        }
        else
        {
            view.HideLoading();
        }
        view.WillUpdateScrollviewContent();
        view.RecyclerView.Initialize(items.Length, (row, index) => row.GetComponent<ShopItem>().Init(items[index], ItemClicked, items));
        view.RestoreScrollPosition(shopType);
    }

    public void SetCustomTitle(string localizationKey)
    {
        ((ShopItemsPopupView)View).SetContent(localizationKey);
    }

    /// <summary>
    /// The currency shop, in this popup.
    /// </summary>
    public void GoToBank()
    {
        EnterShopType(ShopType.shop_currencies);
    }

    private void ItemClicked(ShopItem item)
    {
        if (item.Item is CIGBuilding)
        {
            BuyBuildingPopupState.BuildingToBuy = (CIGBuilding)item.Item;
            _fsm.SwitchState<BuyBuildingPopupState>();
        }
        else if (item.Item is ShopItem.ShopItemInfo)
        {
            ((ShopItem.ShopItemInfo)item.Item).Action();
        }
        else if (item.Item is CIG.TROTOStoreProduct)
        {
            SingletonMonobehaviour<CIGStoreManager>.Instance.PurchaseHandler.Purchase((CIG.TROTOStoreProduct)item.Item, null);
        }
    }
}
