namespace CIGEnums
{
    /// <summary>
    /// Shop categories; custom_list is a list of buildings passed in by the caller.
    /// </summary>
    public enum ShopType
    {
        shop_currencies,
        shop_residential,
        shop_commercial,
        shop_community,
        shop_decorations,
        shop_power,
        custom_list
    }
}
