/*
 * Uses redeemed promo codes as progress: each redeem event signals progress, and the count comes
 * from statistics, or 0 without them.
 */
using DorsaLor.Info;

public sealed class RedeemPromocodeAchievement : AchievementProgressBase
{
	public RedeemPromocodeAchievement(SimpleJSONExt.JSONClass json): base(json)
	{
		EventManager.m_PlayerRedeemedPromocode += PlayerHasProgress;
	}

	public override void PrepareToDestroy()
	{
		base.PrepareToDestroy();
		EventManager.m_PlayerRedeemedPromocode -= PlayerHasProgress;
	}

	public override int GetProgress(PlayerInfo player)
	{
		if (player.PlayerStatistics != null)
		{
			return player.PlayerStatistics.GetPromocodeRedeemCount();
		}
		return 0;
	}
}
