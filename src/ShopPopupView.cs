/// <summary>
/// Category menu of the shop. Each button asks ShopPopupState to open the item list for one
/// ShopType, and SetSaleIcon shows or hides the sale marker.
/// </summary>
public class ShopPopupView : PopupBaseView
{
    public void SetSaleIcon(bool state)
    {
        this.SaleIcon.enabled = state;
    }

    public void OnCurrenciesClicked()
    {
        ((ShopPopupState)this.State).OpenShop(CIGEnums.ShopType.shop_currencies);
    }

    public void OnResidentialClicked()
    {
        ((ShopPopupState)this.State).OpenShop(CIGEnums.ShopType.shop_residential);
    }

    public void OnCommercialClicked()
    {
        ((ShopPopupState)this.State).OpenShop(CIGEnums.ShopType.shop_commercial);
    }

    public void OnCommunityClicked()
    {
        ((ShopPopupState)this.State).OpenShop(CIGEnums.ShopType.shop_community);
    }

    public void OnDecorationsClicked()
    {
        ((ShopPopupState)this.State).OpenShop(CIGEnums.ShopType.shop_decorations);
    }

    public void OnPowerClicked()
    {
        ((ShopPopupState)this.State).OpenShop(CIGEnums.ShopType.shop_power);
    }

    public UISprite SaleIcon;
}
