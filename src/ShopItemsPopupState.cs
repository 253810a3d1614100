using System;
using CIGEnums;

/// <summary>
/// The item list of one shop category, opened from ShopPopupState or PopupManager.
/// </summary>
public class ShopItemsPopupState : PopupBaseState
{
    public void EnterShopType(ShopType shopType)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Shows the given buildings (ShopType.custom_list) instead of a category.
    /// </summary>
    public void EnterShopType(ShopType shopType, CIGBuilding[] buildings)
    {
        throw new NotImplementedException();
    }

    public void SetCustomTitle(string localizationKey)
    {
        throw new NotImplementedException();
    }

    public void GoToBank()
    {
        throw new NotImplementedException();
    }
}
