/*
 * The league tiers, Bronze through Champions, in declaration order.
 */
namespace DorsaLor.League
{
    public enum League
    {
        Bronze,
        Silver,
        Gold,
        Platinum,
        Champions
    }
}
