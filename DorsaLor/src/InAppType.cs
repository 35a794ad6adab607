/// <summary>
/// The in-app kinds the shop tiles tell apart: a resource in-app sells an amount of a resource
/// (crystals) and shows it; bundles show none.
/// </summary>
public static class InAppType
{
    public const ShopParameters.InAppPurchase.InAppType c_Resource = ShopParameters.InAppPurchase.InAppType.Crystals;
}
